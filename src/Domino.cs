/*
 * One tile's two pip numbers and flags; DominoesCreator.take fills top, bottom and isDouble.
 */
using UnityEngine;

public class Domino : MonoBehaviour
{
    public int top, bottom;
    public bool isDouble, isUsed, isSpinner;
}
