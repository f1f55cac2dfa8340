using System;
using UnityEngine;

namespace TimerExtensions {
/// <summary>
/// Counts down on scaled game time (Time.time). The end is noticed, and OnCountdownEnd raised
/// once, when RemainingSeconds is read while running and the time is up.
/// </summary>
public class CountdownTimer {
	public event Action OnCountdownEnd = () => {};

	private readonly float seconds;
	private float remaining;
	private float endTime;
	private bool running = false;
	private bool paused = false;

	public CountdownTimer(float seconds) {
		this.seconds = seconds;
		remaining = seconds;
	}

	public float RemainingSeconds {
		get {
			if (running) {
				remaining = Math.Max (0f, endTime - Time.time);
				if (remaining <= 0) {
					running = false;
					OnCountdownEnd ();
				}
			}
			return remaining;
		}
	}

	/// <summary>
	/// Starts from the full seconds.
	/// </summary>
	public void Start() {
		remaining = seconds;
		endTime = Time.time + seconds;
		running = true;
		paused = false;
	}

	/// <summary>
	/// Ends the countdown without raising OnCountdownEnd.
	/// </summary>
	public void Stop() {
		if (running) {
			remaining = Math.Max (0f, endTime - Time.time);
		}
		running = false;
		paused = false;
	}

	/// <summary>
	/// Keeps the remaining time for Resume.
	/// </summary>
	public void Pause() {
		if (!running) return;
		// Reading the time first notices an end that is already due.
		if (RemainingSeconds > 0) {
			running = false;
			paused = true;
		}
	}

	public void Resume() {
		if (!paused) return;
		endTime = Time.time + remaining;
		running = true;
		paused = false;
	}
}
}
