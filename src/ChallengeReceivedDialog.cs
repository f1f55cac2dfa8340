/*
 * Shows the challenges a user has received, one at a time. Show picks the first pending challenge
 * and fades the panel in. Update watches that challenge, and when it resolves it reports the
 * outcome and, once the message is dismissed, moves to the next pending one or hides. The Accept
 * and Reject buttons only send the request; the outcome reaches the screen through Update.
 */
using UnityEngine;
using UnityEngine.UI;
using NLTExtensions;
using CYLERIX;
using Promises;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ChallengeReceivedDialog : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public Text messageText;
    public AudioClip soundEffect;
    
    /// <summary>
    /// Stays true until the hide fade has finished and cleared user.
    /// </summary>
    public bool IsShowing { get { return user != null; } }
    
    private User user;
    private Challenge challenge;
    /// <summary>
    /// Set while a challenge is being watched, and cleared before reporting so the message box
    /// opens only once per challenge.
    /// </summary>
    private bool updateFlag;
    
    public void Show(User user)
    {        
        this.user = user;
        
        UpdateChallenge();
        
        StartCoroutine(ShowStep());
        AudioManager.Current.FX.PlayOneShot(soundEffect);
    }
    
    private void UpdateChallenge()
    {
        challenge = user.ChallengesReceived
            .FirstOrDefault((c) => c.IsPending);

        if (challenge == null) {
            Hide();
            return;
        }

        updateFlag = true;
        // The format string itself is translated, then the sender's name fills the placeholder.
        messageText.text = string.Format("'{0}' has challenged you."
            .Translated(), challenge.Sender.Name);
    }
    
    void Update()
    {
        if (!updateFlag)
            return;
            
        if (challenge != null && challenge.IsResolved) {
        
            // Any resolved state that is neither accepted nor rejected is reported as canceled;
            // here the sentence is translated after the verb is inserted.
            var verb = challenge.IsAccepted ? "accepted" : 
                       challenge.IsRejected ? "rejected" : "canceled";
            var message = string.Format("The challenge has been {0}", verb);
            
            updateFlag = false;
            MessageBox.Inform(message.Translated(), () => {
                UpdateChallenge();
            });
        }
    }
        
    public void Hide()
    {
        StartCoroutine(HideStep());
    }
    
    private IEnumerator ShowStep()
    {   
        // Alpha rises by 0.05 per frame, about 20 frames from 0, and the group takes input only at
        // full opacity.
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
        user = null;
    }
    
    public void AcceptButton_Click()
    {
        messageText.text = "Accepting challenge...".Translated();

        // Success needs no handling here, because Update sees the challenge resolve.
        user.Accept(challenge).Then((valid) => {
            if (!valid) {
                string message = "An error occurred.\nThe challenge could not be accepted.";
                MessageBox.Inform(message.Translated(), () => Hide(), ModalDialog.Icon.ERROR);
            }
        });
        
        // Every other pending challenge is rejected right after accepting.
        user.ChallengesReceived.FindAll(c => c != challenge && c.IsPending).ForEach(c =>
            user.Reject(c));
    }
    
    public void RejectButton_Click()
    {
        messageText.text = "Rejecting challenge...".Translated();

        user.Reject(challenge).Then((valid) => {
            if (!valid) {
                string message = "An error occurred.\nThe challenge could not be rejected.";
                MessageBox.Inform(message.Translated(), () => Hide(), ModalDialog.Icon.ERROR);            
            }
        });
    }
}
