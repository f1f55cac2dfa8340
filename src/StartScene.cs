/*
 * Installs a quit confirmation, asks for a player name, logs in with it and opens the lobby.
 * Cancelling the prompt returns to the title screen, a blank name asks again, and a failed login
 * shows the error and asks again a second later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using NLTExtensions;
using FutureExtensions;

public class StartScene : MonoBehaviour
{   
    public CanvasGroup disclaimerPanel;
    
    public static void Load()
    {
        SceneManager.LoadScene("StartScene");
    }

    void Start()
    {       
        InitializeQuitHandler();
        Login();
    }
    
    private void Login()
    {
        var prompt = "Enter your name:".Translated();        
        InputBox.Ask(prompt, (userName) => {
            if (userName == null) {
                TitleScreenScene.Load();
            } else if (userName.Trim().Length == 0) {
                Login();
            } else {
                CYLERIX.Client.Instance.Login(userName, () => {
                    LobbyScene.Load();
                }, (err) => {
                    Notification.Show("Connection error: " + err, 5);
                    Future.Schedule(Login, 1);
                });
            }
        });
    }

    System.Collections.IEnumerator ShowCanvasGroup()
    {
        // Moving the panel to the last sibling draws it above its siblings. It accepts input at
        // once while its alpha rises by 0.1 per frame, about ten frames.
        disclaimerPanel.transform.SetAsLastSibling();
        disclaimerPanel.interactable = true;
        disclaimerPanel.blocksRaycasts = true;
        
        while (disclaimerPanel.alpha < 1) 
        {
            disclaimerPanel.alpha += 0.1f;
            yield return null;
        }
        
        disclaimerPanel.alpha = 1;
    }

    void InitializeQuitHandler()
    {
		// The handler captures this flag, which stops a second confirmation from opening while one
		// is up; it is reset when the question is answered.
		bool quitting = false;

		QuitHandler.SetBeforeQuitting((qh) => {
            if (quitting) return; 
            quitting = true; 
			var message = "Are you sure you want to quit?".Translated();
            MessageBox.Confirm(message, (v) => { 
                quitting = false; 
                if (v) {
                    // The app quits after a second or when logout succeeds, whichever comes first,
                    // so a failed or slow logout still quits.
                    Future.Schedule(qh.ReallyQuit, 1);
                    CYLERIX.Client.Instance.Logout(() => {
                        qh.ReallyQuit();
                    }, (err) => {
                        Notification.Show(err);
                    });
                }
            });
        });
    }
}
