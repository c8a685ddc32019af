/*
 * Serializable shapes that JsonUtility fills from a localization JSON file.
 */
using UnityEngine;

[System.Serializable]
public class LocalizationData
{

	public LocalizationItem[] items;
}

[System.Serializable]
public class LocalizationItem
{

	public string key;
	public string value;
}
