/*
 * Tracks a challenge the user sends. ShowChallenge sends it, shows the waiting text and a
 * ten-second countdown, and fades in. Update polls the returned promise and the challenge it
 * yields, swaps the countdown for a cancel button after ten seconds and reports the outcome once
 * the challenge resolves. Hide fades out and clears the user and the promise, which lets
 * ShowChallenge run again.
 */
using UnityEngine;
using UnityEngine.UI;
using NLTExtensions;
using CYLERIX;
using Promises;
using System.Collections;

public class ChallengeSentDialog : MonoBehaviour
{
    public CanvasGroup canvasGroup;
	public Text messageText;
    public Text secondsText;
    public Button cancelButton;
    public AudioClip soundEffect;
    
    public bool IsShowing { get { return user != null; } }
    
	private User user;
    /// <summary>
    /// The result of the send request; both Update and the cancel button reach the challenge
    /// through it.
    /// </summary>
    private Promise<Challenge> pendingChallenge;
    private float challengeSentTime;
    private bool updateFlag;
    
    public void ShowChallenge(User challenger, User challenged)
    {
        if (IsShowing)
            return;
        
        this.user = challenger;
        pendingChallenge = challenger.Challenge(challenged);
        
        messageText.text = "Sending challenge...".Translated();

        pendingChallenge.Then((challenge) => {
            // A null result hides the dialog instead of showing the waiting text.
            if (challenge == null) {
                Hide();
            } else {
                var message = "\nYou have challenged '{0}'.\nWaiting for a response...\n";
                messageText.text = string.Format(message.Translated(), challenged.Name);
            }
        });
        
        secondsText.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(false);
        
        challengeSentTime = Time.time;
        updateFlag = true;
        StartCoroutine(ShowStep());

        AudioManager.Current.FX.PlayOneShot(soundEffect);
    }
    
    public void CancelButton_Click()
    {
        messageText.text = "Cancelling challenge...".Translated();
        
        // Cancelling waits for the send to resolve, so an early click still targets the challenge
        // the promise yields.
        pendingChallenge.Then((c) => {
            user.Cancel(c).Then((valid) => {
                if (!valid) {
                    string message = "An error occurred.\nThe challenge could not be canceled.";
                    MessageBox.Inform(message.Translated(), () => Hide(), ModalDialog.Icon.ERROR);
                }
            });
        });
    }
    
    public void Hide()
    {
        StartCoroutine(HideStep());
    }
    
    private IEnumerator ShowStep()
    {   
        while (canvasGroup.alpha < 1) {
            canvasGroup.alpha += 0.05f;
            yield return null;
        }
        
        canvasGroup.interactable = canvasGroup.blocksRaycasts = true;
        canvasGroup.alpha = 1;
    }
    
    private IEnumerator HideStep()
    {   
        while (canvasGroup.alpha > 0) {
          canvasGroup.alpha -= 0.05f;
          yield return null;
        }
        
        canvasGroup.interactable = canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0;
        updateFlag = false;
        pendingChallenge = null;
		user = null;
	}
    
    void Update()
    {
        // HideStep clears updateFlag together with the promise, so this guard keeps Update from
        // reading a cleared promise.
        if (!updateFlag)
            return;
        
        var challenge = pendingChallenge.IsResolved ? pendingChallenge.Value : null;

        if (challenge != null && challenge.IsResolved) {
            var verb = challenge.IsAccepted ? "accepted" :
                       challenge.IsRejected ? "rejected" : "canceled";
            var message = string.Format("The challenge has been {0}", verb);
            updateFlag = false;
            
            MessageBox.Inform(message.Translated(), () => {
                // When the challenge is accepted, only the alpha drops. Hide does not run, so user
                // and the promise remain and IsShowing stays true.
                if (challenge.IsAccepted) {
                    canvasGroup.alpha = 0;
                } else {
                    Hide();
                }
            });
        } else {
            var seconds = Time.time - challengeSentTime;
            // Example: at 3.6 seconds the rounded value is 4 and the text shows 6; past 10 seconds
            // the cancel button replaces the countdown.
            if (seconds > 10) {
                secondsText.gameObject.SetActive(false);
                cancelButton.gameObject.SetActive(true);
            } else {
                secondsText.text = (10 - Mathf.RoundToInt(seconds)).ToString();
            }
        }
    }
}
