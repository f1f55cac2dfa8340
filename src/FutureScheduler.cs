using UnityEngine;
using System;
using System.Collections.Generic;
using FutureExtensions;

public class FutureScheduler : MonoBehaviour {
	private static FutureScheduler singleInstance = null;

	public static FutureScheduler Default {
		get {
			return singleInstance;
		}
	}

	private List<Future> futures = new List<Future>();

	public virtual void Awake() {
		if (singleInstance != null) {
			Destroy (gameObject);
			return;
		}

		singleInstance = this;

		DontDestroyOnLoad (gameObject);
	}

	void Update() {
		if (futures.Count == 0) return;

		float now = Time.time;

		// Every due future runs before the sweep below; a copy is walked, so an action scheduled
		// from inside a future waits for a later frame.
		new List<Future> (futures).ForEach (f => f.Execute (now));
		futures.RemoveAll (f => f.HasBeenExecuted);
	}

	public void Schedule(Action action, float delay) {
		futures.Add (new Future (Time.time + delay, action));
	}
}
