/*
 * Fades the credits panel's CanvasGroup in and out, and sets its title to the application's
 * product name at start. It also offers URL opening and cursor swapping for UI events to call.
 * Show and Hide each stop any running fade first, so a show fade and a hide fade do not run at
 * once.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class CreditsDialog : MonoBehaviour {

    public Text titleText;
    
    private CanvasGroup canvasGroup;

    // Use this for initialization
    private void Start() {
        canvasGroup = GetComponent<CanvasGroup>();
        titleText.text = Application.productName;
    }

    public void OpenURL([NotNull] string url) {
        Application.OpenURL(url);
    }

    public void SetCursor([NotNull] Texture2D cursor) {
        Cursor.SetCursor(cursor, Vector2.zero, CursorMode.Auto);
    }

    public void SetDefaultCursor() {
        // Passing null restores the platform's default cursor.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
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
        canvasGroup.transform.SetAsLastSibling();
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        // Alpha rises by 0.1 per frame, so a fade from 0 takes about ten frames before the final
        // line pins it at exactly 1.
        while (canvasGroup.alpha < 1.0f) {
            canvasGroup.alpha += 0.1f;
            yield return null;
        }
        canvasGroup.alpha = 1.0f;
    }

    private IEnumerator HideCanvasGroup() {
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        while (canvasGroup.alpha > 0.0f) {
            canvasGroup.alpha -= 0.1f;
            yield return null;
        }
        canvasGroup.alpha = 0.0f;
    }

}
