/*
 * Shows one page object at a time with a "~ n ~" counter, and fades its CanvasGroup in and out.
 * All navigation goes through the CurrentPage setter, which ignores out-of-range values. Because
 * of this, Previous on the first page and Next on the last do nothing.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class InstructionsManual : MonoBehaviour {

    public Text currentPageText;
    
    public Button first;
    
    public Button previous;
    
    public Button next;
    
    public Button last;
    
    public CanvasGroup canvasGroup;

    public GameObject[] pages;

    private int currentPage;

    public int CurrentPage {
        get => currentPage;
        set {
            // With 5 pages the valid values are 0 to 4, and 5 is ignored. With no pages even 0 is
            // rejected, so Start leaves everything untouched.
            if (value >= 0 && value < pages.Length) {
                currentPage = value;
                UpdatePages();
                UpdatePageCounter();
            }
        }
    }
    
    // Use this for initialization
    [UsedImplicitly]
    private void Start() {
        CurrentPage = 0;
    }

    private void UpdatePages() {
        foreach (GameObject page in pages) {
            page.SetActive(false);
        }
        // Every page is hidden first, so only the current one remains active.
        pages[currentPage].SetActive(true);
    }

    private void UpdatePageCounter() {
        // The index is zero-based but shown one-based, so page 0 reads "~ 1 ~".
        currentPageText.text = $"~ {currentPage + 1} ~";
    }

    public void First() {
        CurrentPage = 0;
    }

    public void Previous() {
        CurrentPage--;
    }

    public void Next() {
        CurrentPage++;
    }

    public void Last() {
        CurrentPage = pages.Length - 1;
    }

    public void Close() {
        // Stopping running fades first keeps a pending Show fade from fighting the hide.
        StopAllCoroutines();
        StartCoroutine(HideCanvasGroup());
    }

    public void Show() {
        StopAllCoroutines();
        StartCoroutine(ShowCanvasGroup());
    }
    
    private IEnumerator ShowCanvasGroup() {
        canvasGroup.transform.SetAsLastSibling();
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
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
