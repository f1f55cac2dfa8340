/*
 * Binds a UI Toggle to an integer PlayerPrefs key named by pref, storing 1 for on and 0 for off;
 * at start it restores the stored value, or defaultValue when the key is absent.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class PlayerPrefsToggle : MonoBehaviour {

	public string pref;
	public bool defaultValue;

	private Toggle toggle;

	private void Start () {
		toggle = GetComponent <Toggle> ();
		// Registered before isOn is restored, so a restore that flips the toggle fires this
		// listener and writes the value back.
		toggle.onValueChanged.AddListener (v => {
			PlayerPrefs.SetInt (pref, v ? 1 : 0);
		});
		if (PlayerPrefs.HasKey (pref)) {
			toggle.isOn = PlayerPrefs.GetInt (pref) != 0;
		} else {
			toggle.isOn = defaultValue;
		}
	}

}
