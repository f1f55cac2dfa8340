/*
 * Relays the back button and both toggles as events, and fades its canvas group in or out. Each
 * event starts with an empty handler, so raising it with no subscriber does nothing. Show and Hide
 * stop any running fade first, so the most recent call decides the end state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// Passes its back button and its two toggles on as events.
/// </summary>
public class OptionsMenu : MonoBehaviour {

	public Button backButton;
	public Toggle showMinimapToggle;
	public Toggle showHintsToggle;
	public CanvasGroup canvasGroup;

	public event Action OnBackButtonClicked = () => {};
	public event Action<bool> OnShowMinimapValueChanged = value => {};
	public event Action<bool> OnShowHintsValueChanged = value => {};

	void Awake() {
		// The lambdas raise the event as it is when clicked, so handlers added after Awake are
		// still called.
		backButton.onClick.AddListener(() => OnBackButtonClicked());
		showMinimapToggle.onValueChanged.AddListener(value => OnShowMinimapValueChanged(value));
		showHintsToggle.onValueChanged.AddListener(value => OnShowHintsValueChanged(value));
	}

	public void Show() {
		StopAllCoroutines();
		StartCoroutine(ShowCanvasGroup());
	}

	public void Hide() {
		StopAllCoroutines();
		StartCoroutine(HideCanvasGroup());
	}

	private IEnumerator ShowCanvasGroup() {
		// Making it the last sibling draws the menu above its siblings.
		canvasGroup.transform.SetAsLastSibling();
		canvasGroup.interactable = true;
		canvasGroup.blocksRaycasts = true;
		// Alpha rises by 0.1 each frame, so a full fade from 0 takes about ten frames, and the
		// assignment after the loop clamps any overshoot.
		while (canvasGroup.alpha < 1.0f) {
			canvasGroup.alpha += 0.1f;
			yield return null;
		}
		canvasGroup.alpha = 1.0f;
	}

	private IEnumerator HideCanvasGroup() {
		// Input is blocked at once, before the fade ends.
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
		while (canvasGroup.alpha > 0.0f) {
			canvasGroup.alpha -= 0.1f;
			yield return null;
		}
		canvasGroup.alpha = 0.0f;
	}
}
