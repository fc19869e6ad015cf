// Stand-in for the localization plug-in's LanguageManager (the game's src/LanguageManager.cs keeps
// only its delegate and enum): a component on the object named "LanguageManager", made on first use
// and kept across scenes. Each language is a key/text table in resources/languages/CODE.txt, one
// "KEY=text" a line; the codes of the tables there are the available languages.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
	static LanguageManager instance;
	readonly Dictionary<string, string> texts = new Dictionary<string, string>();

	public event ChangeLanguageEventHandler OnChangeLanguage;
	public string language { get; private set; } = "";

	public static LanguageManager Instance
	{
		get
		{
			if (instance == null)
			{
				var go = GameObject.Find("LanguageManager") ?? new GameObject("LanguageManager");
				instance = go.GetComponent<LanguageManager>() ?? go.AddComponent<LanguageManager>();
				DontDestroyOnLoad(go);
				if (instance.language == "") instance.Load("en");
			}
			return instance;
		}
	}

	static string Folder { get { return Path.Combine(Engine.ResourcesPath, "languages"); } }

	public List<string> AvailableLanguages
	{
		get
		{
			if (!Directory.Exists(Folder)) return new List<string>();
			return Directory.GetFiles(Folder, "*.txt").Select(Path.GetFileNameWithoutExtension).OrderBy(c => c, System.StringComparer.Ordinal).ToList();
		}
	}

	bool Load(string code)
	{
		string file = Path.Combine(Folder, code + ".txt");
		if (!File.Exists(file)) return false;
		texts.Clear();
		foreach (var line in File.ReadAllLines(file))
		{
			int eq = line.IndexOf('=');
			if (eq > 0) texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1);
		}
		language = code;
		return true;
	}

	/// <summary>Loads that language's table and tells the listeners; an unknown code changes nothing.</summary>
	public void ChangeLanguage(string code)
	{
		if (!Load(code)) { Debug.LogError("LanguageManager: language '" + code + "' is not available"); return; }
		if (OnChangeLanguage != null) OnChangeLanguage(this);
	}

	/// <summary>The text of a key in the current language, or null when the table has no such key.</summary>
	public string GetTextValue(string key)
	{
		string value;
		return key != null && texts.TryGetValue(key, out value) ? value : null;
	}

	public bool HasKey(string key) { return key != null && texts.ContainsKey(key); }
}
