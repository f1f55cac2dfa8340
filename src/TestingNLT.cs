/*
 * Test hooks for translation: Start switches to Spanish and sets a formatted translatable text,
 * and button handlers switch between English, Spanish and Italian or set a translatable 'Cancel'
 * label.
 */
using UnityEngine;
using NLTExtensions;
using UnityEngine.UI;

public class TestingNLT : MonoBehaviour {

	public Text tuvieja;
	public Text button3;

	void Start () {
		NLT.Default.CurrentLanguage = "es";
		tuvieja.TranslatableText ("The challenge has been canceled by {0}", "TU VIEJA");
	}
	
	public void TranslateEnglish () {
		NLT.Default.CurrentLanguage = "en";
	}

	public void TranslateSpanish () {
		NLT.Default.CurrentLanguage = "es";
	}

	public void TranslateItalian () {
		NLT.Default.CurrentLanguage = "it";
	}

	public void TranslatableText () {
		button3.TranslatableText ("Cancel");
	}

}
