using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

namespace NLTExtensions {
/// <summary>
/// The translation service. English is the source text; another language reads its table, a flat
/// JSON object from English to that language, from the file named after its code in the program's
/// folder (es.json for Spanish). A language without a table, or a text missing from it, shows the
/// source text.
/// </summary>
public class NLT {
	private const string LANGUAGE_KEY = "language";

	private static NLT defaultInstance = null;

	/// <summary>
	/// Created on first use, with the language saved by SavePlayerPrefs or else the system's.
	/// </summary>
	public static NLT Default {
		get {
			if (defaultInstance == null)
				defaultInstance = new NLT ();
			return defaultInstance;
		}
	}

	private class Entry {
		public string template;
		public object[] args;
		public string shown;
	}

	private string currentLanguage;
	private Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>> ();
	// Texts set with TranslatableText, by reference (a destroyed text still finds its entry).
	private Dictionary<Text, Entry> texts = new Dictionary<Text, Entry> (ReferenceEqualityComparer.Instance);

	private NLT() {
		currentLanguage = PlayerPrefs.HasKey (LANGUAGE_KEY)
			? PlayerPrefs.GetString (LANGUAGE_KEY)
			: CodeOf (Application.systemLanguage);
	}

	/// <summary>
	/// "en", "es" or "it". Setting it translates again every live text set with TranslatableText.
	/// </summary>
	public string CurrentLanguage {
		get {
			return currentLanguage;
		}
		set {
			currentLanguage = value;
			foreach (Text text in new List<Text> (texts.Keys)) {
				Retranslate (text);
			}
		}
	}

	/// <summary>
	/// English, Spanish or Italian; any other language counts as English.
	/// </summary>
	public SystemLanguage CurrentSystemLanguage {
		get {
			switch (currentLanguage) {
				case "es": return SystemLanguage.Spanish;
				case "it": return SystemLanguage.Italian;
				default: return SystemLanguage.English;
			}
		}
		set {
			CurrentLanguage = CodeOf (value);
		}
	}

	public void SavePlayerPrefs() {
		PlayerPrefs.SetString (LANGUAGE_KEY, currentLanguage);
	}

	/// <summary>
	/// Translates again the texts set with TranslatableText on the component's object and below it.
	/// </summary>
	public void UpdateObject(Component component) {
		UpdateTransform (component.transform);
	}

	private void UpdateTransform(Transform transform) {
		Text text = transform.GetComponent<Text> ();
		if (text != null && texts.ContainsKey (text)) {
			Retranslate (text);
		}
		for (int i = 0; i < transform.childCount; i++) {
			UpdateTransform (transform.GetChild (i));
		}
	}

	internal string Translate(string source) {
		string translation;
		if (Table (currentLanguage).TryGetValue (source, out translation)) {
			return translation;
		}
		return source;
	}

	/// <summary>
	/// Translates the template and fills in the args (with no args the template is not formatted),
	/// then remembers the text so it follows later language changes.
	/// </summary>
	internal void SetText(Text text, string template, object[] args) {
		var entry = new Entry { template = template, args = args };
		texts [text] = entry;
		Show (text, entry);
	}

	private void Show(Text text, Entry entry) {
		string translated = Translate (entry.template);
		entry.shown = entry.args.Length == 0 ? translated : string.Format (translated, entry.args);
		text.text = entry.shown;
	}

	/// <summary>
	/// A destroyed text, or one whose text was since set by other code, is forgotten.
	/// </summary>
	private void Retranslate(Text text) {
		Entry entry = texts [text];
		if (text == null || text.text != entry.shown) {
			texts.Remove (text);
			return;
		}
		Show (text, entry);
	}

	private Dictionary<string, string> Table(string language) {
		Dictionary<string, string> table;
		if (!tables.TryGetValue (language, out table)) {
			string path = Path.Combine (AppContext.BaseDirectory, language + ".json");
			table = File.Exists (path)
				? JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (path))
				: new Dictionary<string, string> ();
			tables [language] = table;
		}
		return table;
	}

	private static string CodeOf(SystemLanguage language) {
		switch (language) {
			case SystemLanguage.Spanish: return "es";
			case SystemLanguage.Italian: return "it";
			default: return "en";
		}
	}
}
}
