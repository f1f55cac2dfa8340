using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// A short message that hides itself. Hidden means alpha 0: the object stays active so its timer
/// can run.
/// </summary>
public class Notification : MonoBehaviour {
	private static Notification singleInstance = null;

	public Text text;
	public CanvasGroup canvasGroup;

	/// <summary>
	/// Counts the notifications shown; only the timer of the latest one hides it.
	/// </summary>
	private int shown;

	public static void Show(string text) {
		Show(text, 3);
	}

	public static void Show(string text, float seconds) {
		Debug.Log("Notification: " + text);
		if (FindSingleInstance()) {
			singleInstance.ShowText(text, seconds);
		}
	}

	private static bool FindSingleInstance() {
		if (singleInstance != null) return singleInstance;

		singleInstance = FindObjectOfType<Notification>();
		if (singleInstance == null) {
			Debug.LogError("You must have one active Notification in the scene");
			return false;
		}
		return true;
	}

	private void ShowText(string message, float seconds) {
		text.text = message;
		canvasGroup.alpha = 1.0f;
		transform.SetAsLastSibling();
		StartCoroutine(HideAfter(++shown, seconds));
	}

	private IEnumerator HideAfter(int number, float seconds) {
		yield return new WaitForSeconds(seconds);
		if (number == shown) {
			canvasGroup.alpha = 0.0f;
		}
	}
}
