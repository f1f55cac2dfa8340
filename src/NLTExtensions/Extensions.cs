using UnityEngine.UI;

namespace NLTExtensions {
public static class Extensions {
	/// <summary>
	/// The text in the current language.
	/// </summary>
	public static string Translated(this string text) {
		return NLT.Default.Translate (text);
	}

	/// <summary>
	/// Shows the translated template filled with args on the text, and keeps it translated when the
	/// language changes.
	/// </summary>
	public static void TranslatableText(this Text text, string template, params object[] args) {
		NLT.Default.SetText (text, template, args);
	}
}
}
