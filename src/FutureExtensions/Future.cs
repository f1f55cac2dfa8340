using System;

namespace FutureExtensions {
/// <summary>
/// An action to run once, at or after a given time.
/// </summary>
public class Future {
	private readonly float time;
	private readonly Action action;
	private bool executed = false;

	public Future(float time, Action action) {
		this.time = time;
		this.action = action;
	}

	public bool HasBeenExecuted {
		get {
			return executed;
		}
	}

	/// <summary>
	/// Runs the action the first time now reaches the future's time; later calls do nothing.
	/// </summary>
	public void Execute(float now) {
		if (executed || now < time) return;
		executed = true;
		action ();
	}

	/// <summary>
	/// Runs the action after delay seconds of game time, through the scene's FutureScheduler.
	/// </summary>
	public static void Schedule(Action action, float delay) {
		FutureScheduler.Default.Schedule (action, delay);
	}
}
}
