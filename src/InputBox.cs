/*
 * Shows a modal text prompt with a title, an icon and an input field, and passes the typed text,
 * or null on cancel, to a callback. Ask finds the single scene instance, and Push gives the modal
 * dialog a setup closure. That closure restores the defaults captured in Initialize and sets the
 * title, callback and icon. Show then activates the panel, brings it to the front and focuses the
 * input once the dialog is shown. While the prompt is active, Return accepts and Escape cancels,
 * and Hide deactivates the panel and lets the modal dialog run the reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using NLTExtensions;

public class InputBox : MonoBehaviour {
	private static InputBox singleInstance = null;

	public ModalDialog modalDialog;
	public Image icon;
	public Text title;
	public InputField input;
	public Button accept;
	public Button cancel;
	Action<string> response;

	private Text acceptText, cancelText;

	private Sprite defaultIcon;
	private string defaultTitle, defaultInputText;
	private string defaultAcceptLabel, defaultCancelLabel;

	public static void Ask(string text, Action<string> response) {
		Ask (text, response, ModalDialog.Icon.DEFAULT);
	}

	public static void Ask(string text, Action<string> response, ModalDialog.Icon icon) {
		if (FindSingleInstance ()) {
			singleInstance.Push (text, response, icon);
		}
	}

	private static bool FindSingleInstance() {
		// Unity's object-to-bool conversion makes a destroyed cached instance count as absent.
		if (singleInstance != null) return singleInstance;

		singleInstance = FindObjectOfType<InputBox> ();
		if (singleInstance == null) {
			Debug.LogError ("You must have one active InputBox in the scene");
			return false;
		}
		return true;
	}

	public void Awake() {
		if (singleInstance != null) {
			// Only the older component is destroyed, not its game object, and this instance
			// becomes the one that Ask uses.
			Destroy (singleInstance);
		}

		singleInstance = this;

		Initialize ();
	}

	private void Initialize() {
		acceptText = accept.GetComponentInChildren<Text> ();
		cancelText = cancel.GetComponentInChildren<Text> ();

		// Defaults are read from the scene before the panel is deactivated, so each later prompt
		// starts from the designed look rather than from the last prompt's state.
		defaultIcon = icon.sprite;
		defaultTitle = title.text;
		defaultInputText = input.text;
		// A button without a child Text gets a fallback label, which DefaultConfig never writes
		// because it skips missing labels.
		defaultAcceptLabel = acceptText == null ? "Accept" : acceptText.text;
		defaultCancelLabel = cancelText == null ? "Cancel" : cancelText.text;

		gameObject.SetActive (false);
	}

	public void Update() {
		if (Input.GetKeyDown (KeyCode.Return)) {
			Accept ();
		} else if (Input.GetKeyDown (KeyCode.Escape)) {
			Cancel ();
		}
	}

	public void Accept() {
		Hide (() => {
			// The input text is read when this closure runs, not when the key is pressed.
			response(input.text);
		});
	}

	public void Cancel() {
		Hide (() => {
			response(null);
		});
	}

	private void DefaultConfig() {
		icon.sprite = defaultIcon;
		title.text = defaultTitle;
		// A null default becomes an empty string, so text typed into one prompt does not carry
		// over to the next.
		input.text = defaultInputText == null ? string.Empty : defaultInputText;

		if (acceptText != null) {
			acceptText.text = defaultAcceptLabel;
		}

		if (cancelText != null) {
			cancelText.text = defaultCancelLabel;
		}
		icon.gameObject.SetActive (true);
	}

	private void Show() {
		gameObject.SetActive (true);
		transform.SetAsLastSibling ();
		// The input is focused in the callback given to Show, so typing can start without a click.
		modalDialog.Show (SelectInputField);
		NLT.Default.UpdateObject (this);
	}

	private void Hide(Action after) {
		gameObject.SetActive (false);
		modalDialog.Hide(after);
	}

	private void SelectInputField() {
		input.Select ();
		input.ActivateInputField ();
	}

	private void SetIcon(ModalDialog.Icon option) {
		modalDialog.SetIconOn (option, icon);
	}

	/// <summary>
	/// The call returns at once, and the response arrives later through the stored callback.
	/// </summary>
	private void Push(string text, Action<string> response, ModalDialog.Icon icon) {
		modalDialog.Push (() => {
			DefaultConfig ();
			title.text = text;

			this.response = response;
			SetIcon(icon);
			Show ();
		});
	}

}
