using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts shown to the player, by key, from the strings file Localization/strings: one "key=text"
/// a line, "\n" standing for a line break. A key the file lacks gives the key itself.
/// </summary>
public static class Localer
{
	private const string STRINGS_FILE = "Localization/strings";

	private static Dictionary<string, string> _texts;

	public static string GetText(string key)
	{
		if (_texts == null)
		{
			Load();
		}
		string text;
		return _texts.TryGetValue(key, out text) ? text : key;
	}

	private static void Load()
	{
		_texts = new Dictionary<string, string>();
		TextAsset file = Resources.Load<TextAsset>(STRINGS_FILE);
		if (file == null)
		{
			Debug.LogWarning("Localer: no strings file " + STRINGS_FILE);
			return;
		}
		foreach (string line in file.text.Split('\n'))
		{
			int split = line.IndexOf('=');
			if (split <= 0)
			{
				continue;
			}
			_texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r').Replace("\\n", "\n");
		}
	}
}
