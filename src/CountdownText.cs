/*
 * Shows a minutes:seconds countdown in the attached Text, rewriting it every frame from a
 * CountdownTimer and forwarding that timer's end to OnCountdownEnd. StartCountdown throws away any
 * running timer and builds a new one from seconds. Stop, pause and resume do nothing when no timer
 * exists.
 */
using CYLERIX;
using JetBrains.Annotations;
using TimerExtensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class CountdownText : MonoBehaviour {

    public float seconds;

    public bool autoStart;

    public UnityEvent OnCountdownEnd;
    
    private Text text;

    private CountdownTimer countdown;

    [NotNull]
    public Text Text => text;

    // Use this for initialization
    private void Start() {
        text = GetComponent<Text>();
        if (autoStart) {
            StartCountdown();
        }
    }

    // Update is called once per frame
    private void Update() {
        float seconds = RemainingSeconds;
        // For 125 seconds this shows 02:05, since floor(125 / 60) is 2 and floor(125 % 60) is 5.
        text.text = string.Format("{0:00}:{1:00}", Mathf.Floor(seconds / 60), Mathf.Floor(seconds % 60));
    }

    /// <summary>
    /// Before any start or after a stop, this reports the configured seconds, so the text shows the
    /// full time.
    /// </summary>
    public float RemainingSeconds => countdown == null ? seconds : countdown.RemainingSeconds;

    public void StartCountdown() {
        if (countdown != null) {
            StopCountdown();
        }
        countdown = new CountdownTimer(seconds);
        countdown.OnCountdownEnd += () => OnCountdownEnd.Invoke();
        countdown.Start();
    }

    public void StopCountdown() {
        if (countdown == null) {
            return;
        }
        countdown.Stop();
        countdown = null;
    }

    public void PauseCountdown() {
        if (countdown == null) {
            return;
        }
        countdown.Pause();
    }

    public void ResumeCountdown() {
        if (countdown == null) {
            return;
        }
        countdown.Resume();
    }

}
