/*
 * Chains dialogs in English: an info box, then a confirm, then an info box showing the chosen
 * bool.
 */
using UnityEngine;
using NLTExtensions;

public class TestingModalDialogs : MonoBehaviour {

	// Use this for initialization
	void Start () {
		NLT.Default.CurrentSystemLanguage = SystemLanguage.English;
		MessageBox.Inform ("Prueba", () => {
			MessageBox.Confirm ("Prueba?", (v) => {
				MessageBox.Inform (v.ToString ());
			});
		});
	}
}
