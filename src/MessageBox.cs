/*
 * Shows a modal message box and maps the answer to a callback in three forms. Inform shows only an
 * Ok button, Confirm shows Yes and No and reports a bool, and ConfirmOrCancel shows all three
 * buttons and reports true, false or null. Each public entry finds the single scene instance and
 * gives the modal dialog a setup closure. That closure resets the labels, buttons and icon to the
 * defaults from Initialize, adapts them, and wraps the caller's callback into the shared bool?
 * response. Yes, No and Cancel hide the panel and let the modal dialog run that response, with
 * Return acting as Yes and Escape as Cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using NLTExtensions;

public class MessageBox : MonoBehaviour {
	private static MessageBox singleInstance = null;

	public ModalDialog modalDialog;
	public Image icon;
	public Text title;
	public Button yes;
	public Button no;
	public Button cancel;

	Action<bool?> response;

	private Text yesText, noText, cancelText;

	private Sprite defaultIcon;
	private string defaultTitle;
	private string defaultYesLabel, defaultNoLabel, defaultCancelLabel;

	public static void Inform(string text) {
		// The empty action lets the box close without a caller callback.
		Inform (text, () => {});
	}

	public static void Inform(string text, Action response) {
		Inform (text, response, ModalDialog.Icon.DEFAULT);
	}

	public static void Inform(string text, ModalDialog.Icon icon) {
		Inform (text, () => {}, icon);
	}

	public static void Inform(string text, Action response, ModalDialog.Icon icon) {
		if (FindSingleInstance ()) {
			singleInstance.PushInform (text, response, icon);
		}
	}

	public static void Confirm(string text, Action<bool> response) {
		Confirm (text, response, ModalDialog.Icon.DEFAULT);
	}

	public static void Confirm(string text, Action<bool> response, ModalDialog.Icon icon) {
		if (FindSingleInstance ()) {
			singleInstance.PushConfirm (text, response, icon);
		}
	}

	public static void ConfirmOrCancel(string text, Action<bool?> response) {
		ConfirmOrCancel (text, response, ModalDialog.Icon.DEFAULT);
	}

	public static void ConfirmOrCancel(string text, Action<bool?> response, ModalDialog.Icon icon) {
		if (FindSingleInstance ()) {
			singleInstance.PushConfirmOrCancel (text, response, icon);
		}
	}

	private static bool FindSingleInstance() {
		// Caches the first instance found, and Unity's object-to-bool conversion treats a
		// destroyed cached one as absent.
		if (singleInstance != null) return singleInstance;

		singleInstance = FindObjectOfType<MessageBox> ();
		if (singleInstance == null) {
			Debug.LogError ("You must have one active MessageBox in the scene");
			return false;
		}
		return true;
	}

	public void Awake() {
		if (singleInstance != null) {
			// Only the older component is destroyed, not its game object.
			Destroy (singleInstance);
		}

		singleInstance = this;

		Initialize ();
	}

	private void Initialize() {
		yesText = yes.GetComponentInChildren<Text> ();
		noText = no.GetComponentInChildren<Text> ();
		cancelText = cancel.GetComponentInChildren<Text> ();

		// Defaults are captured before deactivation so that DefaultConfig can undo each prompt's
		// changes.
		defaultIcon = icon.sprite;
		defaultTitle = title.text;
		// A button without a child Text gets a fallback label, which is never written because
		// DefaultConfig skips missing labels.
		defaultYesLabel = yesText == null ? "Yes" : yesText.text;
		defaultNoLabel = noText == null ? "No" : noText.text;
		defaultCancelLabel = cancelText == null ? "Cancel" : cancelText.text;

		gameObject.SetActive (false);
	}

	public void Update() {
		if (Input.GetKeyDown (KeyCode.Return)) {
			Yes ();
		} else if (Input.GetKeyDown (KeyCode.Escape)) {
			// Escape calls Cancel even when the Cancel button is hidden. An Inform box then simply
			// closes, and a Confirm box reports false through its wrapper.
			Cancel ();
		}
	}

	public void Yes() {
		Hide (() => {
			response (true);
		});
	}

	public void No() {
		Hide (() => {
				response (false);
		});
	}

	public void Cancel() {
		Hide (() => {
			response (null);
		});
	}

	private void DefaultConfig() {
		icon.sprite = defaultIcon;
		title.text = defaultTitle;

		if (yesText != null) {
			yesText.text = defaultYesLabel;
		}

		if (noText != null) {
			noText.text = defaultNoLabel;
		}

		if (cancelText != null) {
			cancelText.text = defaultCancelLabel;
		}

		// All three buttons are re-enabled because Inform and Confirm hide some of them, and the
		// next prompt may need them.
		yes.gameObject.SetActive (true);
		no.gameObject.SetActive (true);
		cancel.gameObject.SetActive (true);

		icon.gameObject.SetActive (true);
	}

	private void Show() {
		gameObject.SetActive (true);
		transform.SetAsLastSibling ();
		// Yes is selected before the dialog shows, so keyboard navigation starts on it.
		yes.Select ();
		modalDialog.Show ();
		NLT.Default.UpdateObject (this);
	}

	private void Hide(Action after) {
		gameObject.SetActive (false);
		modalDialog.Hide(after);
	}

	private void SetIcon(ModalDialog.Icon option) {
		modalDialog.SetIconOn (option, icon);
	}

	private void PushInform(string text, Action response, ModalDialog.Icon icon) {
		modalDialog.Push (() => {
			DefaultConfig ();
			title.text = text;
			// The bool? from the closing button is ignored, so Inform's action runs for Yes, No or
			// Cancel alike.
			this.response = v => {
				response ();
			};

			cancel.gameObject.SetActive (false);
			no.gameObject.SetActive (false);
			// Inform reuses the Yes button as its only button, relabelled through TranslatableText
			// with "Ok".
			Extensions.TranslatableText (yesText, "Ok");
			SetIcon (icon);
			Show ();
		});
	}

	private void PushConfirm(string text, Action<bool> response, ModalDialog.Icon icon) {
		modalDialog.Push (() => {
			DefaultConfig ();
			title.text = text;
			this.response = v => {
				// A null from Cancel or Escape counts as false.
				response(v == true);
			};

			cancel.gameObject.SetActive (false);
			Extensions.TranslatableText (yesText, "Yes");
			SetIcon (icon);
			Show ();
		});
	}

	private void PushConfirmOrCancel(string text, Action<bool?> response, ModalDialog.Icon icon) {
		modalDialog.Push (() => {
			DefaultConfig ();
			title.text = text;
			// The caller's callback receives the raw value: true for Yes, false for No and null
			// for Cancel.
			this.response = response;
			Extensions.TranslatableText (yesText, "Yes");
			SetIcon (icon);
			Show ();
		});
	}

}
