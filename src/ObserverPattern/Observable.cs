using System;
using System.Collections.Generic;

namespace ObserverPattern {
public class Observable<T> {
	private List<T> observers = new List<T> ();

	public void AddObserver(T observer) {
		observers.Add (observer);
	}

	public void RemoveObserver(T observer) {
		observers.Remove (observer);
	}

	/// <summary>
	/// Iterates over a copy, so an observer may add or remove observers while being notified.
	/// </summary>
	protected void ObserversDo(Action<T> action) {
		foreach (T observer in observers.ToArray ()) {
			action (observer);
		}
	}
}
}
