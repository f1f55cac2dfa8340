/*
 * Lets the player choose English or Spanish with two toggles, and fades its CanvasGroup in and
 * out. Turning a toggle on writes the language to NLT.Default and calls SavePlayerPrefs straight
 * away. Start copies the current language onto the toggles, treating every language other than
 * Spanish as English. Cancel only hides the panel, so a language already picked stays applied.
 */
using System.Collections;
using CYLERIX;
using UnityEngine;
using UnityEngine.UI;

public class ChangeLanguageMenu : MonoBehaviour {

    public Toggle englishToggle;
    
    public Toggle spanishToggle;

    public CanvasGroup canvasGroup;
    
    private void Start() {
        if (SystemLanguage.Spanish.Equals(NLTExtensions.NLT.Default.CurrentSystemLanguage)) {
            englishToggle.isOn = false;
            spanishToggle.isOn = true;
        } else {
            englishToggle.isOn = true;
            spanishToggle.isOn = false;
        }
    }

    private void ChangeLanguage(SystemLanguage lang) {
        NLTExtensions.NLT.Default.CurrentSystemLanguage = lang;
        NLTExtensions.NLT.Default.SavePlayerPrefs();
    }
    
    /// <summary>
    /// Acts only on true, so the call raised when this toggle switches off does not change the
    /// language.
    /// </summary>
    public void EnglishRadioButton_ValueChanged(bool value) {
        if (value) {
            ChangeLanguage(SystemLanguage.English);
        }
    }

    public void SpanishRadioButton_ValueChanged(bool value) {
        if (value) {
            ChangeLanguage(SystemLanguage.Spanish);
        }
    }

    public void CancelButton_Click() {
        Hide();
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
        // Alpha rises by 0.1 per frame, so a fade from 0 takes about ten frames before alpha is
        // pinned at exactly 1.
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
