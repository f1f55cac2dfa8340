using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The backdrop behind MessageBox, InputBox and FileChooser. One dialog is open at a time; the
/// others wait in the order they were pushed. Hidden means alpha 0: the object stays active so
/// its fades can run.
/// </summary>
public class ModalDialog : MonoBehaviour {

	public enum Icon { DEFAULT, ERROR }

	public CanvasGroup canvasGroup;
	public Sprite defaultIcon;
	public Sprite errorIcon;

	private bool open;
	private Queue<Action> pending = new Queue<Action>();

	/// <summary>
	/// Counts the fades started; a fade that is no longer the latest stops without running its
	/// callback, so a dialog closed while still fading in is not stuck between the two.
	/// </summary>
	private int fades;

	public void Push(Action action) {
		if (open) {
			pending.Enqueue(action);
			return;
		}
		open = true;
		action();
	}

	public void Show() {
		Show(() => {});
	}

	public void Show(Action after) {
		StartCoroutine(ShowCanvasGroup(after));
	}

	public void Hide(Action after) {
		StartCoroutine(HideCanvasGroup(after));
	}

	public void SetIconOn(Icon icon, Image image) {
		image.sprite = icon == Icon.ERROR ? errorIcon : defaultIcon;
	}

	private IEnumerator ShowCanvasGroup(Action after) {
		int fade = ++fades;
		canvasGroup.interactable = true;
		canvasGroup.blocksRaycasts = true;
		while (canvasGroup.alpha < 1.0f) {
			canvasGroup.alpha += 0.1f;
			yield return null;
			if (fade != fades) yield break;
		}
		canvasGroup.alpha = 1.0f;
		after();
	}

	/// <summary>
	/// The dialog counts as closed before after runs, so after may open another dialog at once;
	/// the next pushed one runs only when after opened none.
	/// </summary>
	private IEnumerator HideCanvasGroup(Action after) {
		int fade = ++fades;
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
		while (canvasGroup.alpha > 0.0f) {
			canvasGroup.alpha -= 0.1f;
			yield return null;
			if (fade != fades) yield break;
		}
		canvasGroup.alpha = 0.0f;
		open = false;
		after();
		if (!open && pending.Count > 0) {
			Push(pending.Dequeue());
		}
	}
}
