// Stand-in for TextMeshPro (TMPro): a text component that holds its text; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }
}
