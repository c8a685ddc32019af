/*
 * Loads key-to-text tables from JSON files under the streaming assets folder and returns entries
 * with optional case changes. The static constructor picks a language code from the system
 * language and loads it. LoadLocalizedText chooses the menu or game file by the active scene's
 * name and sets the culture used for casing. LoadDict fills the shared dictionary, and
 * GetLocalizedText reads from it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class LocalizationManager
{

	private static Dictionary<string, string> localizedText;
	private static string missingTextString = "NoTxt";

	private static TextInfo currentTextInfo;

	static LocalizationManager()
	{
		changeSceneLoad();
	}

	public static void changeSceneLoad()
	{
		string lang = "en-US";

		if (Application.systemLanguage == SystemLanguage.Portuguese)
		{
			lang = "pt-BR";
		}
		else if (Application.systemLanguage == SystemLanguage.Turkish)
		{
			lang = "tr";
		}

		LoadLocalizedText(lang);

	}

	public static void LoadLocalizedText(string lang)
	{
		if (SceneManager.GetActiveScene().name == "menu")
			localizedText = LoadDict("Localization/" + lang + "/menu.json");
		else
			localizedText = LoadDict("Localization/" + lang + "/game.json");

		currentTextInfo = new CultureInfo(lang).TextInfo;
	}

	private static Dictionary<string, string> LoadDict(string name)
	{
		localizedText = new Dictionary<string, string>();
		string filePath = Path.Combine(Application.streamingAssetsPath, name);

		try
		{
			using WWW webRequest = new WWW(filePath);
			// Waits here until the request finishes, so the text can be parsed on the next line.
			while (!webRequest.isDone) { }

			LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(webRequest.text);
			for (int i = 0; i < loadedData.items.Length; i++)
			{
				// Add throws on a repeated key; the catch logs the exception and keeps the entries
				// added before it.
				localizedText.Add(loadedData.items[i].key, loadedData.items[i].value);
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}

		return localizedText;
	}

	public static string GetLocalizedText(string key, int mode = 0)
	{
		// Unknown keys return this placeholder with no case change.
		string result = missingTextString;
		if (localizedText.ContainsKey(key))
		{
			result = localizedText[key];

			switch (mode)
			{
				case 0:
					break;
				case 1:
					result = currentTextInfo.ToUpper(result);
					break;
				case 2:
					result = currentTextInfo.ToLower(result);
					break;
				case 3:
					result = currentTextInfo.ToTitleCase(result);
					break;
			}
		}

		return result;
	}
}
