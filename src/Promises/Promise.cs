using System;
using System.Collections.Generic;

namespace Promises {
/// <summary>
/// A value that arrives later. Then runs its callback when the value arrives (at once when it
/// already has) and gives a promise of the same value, so calls can be chained.
/// </summary>
public class Promise<T> {
	private bool resolved = false;
	private T value;
	private List<Action<T>> callbacks = new List<Action<T>> ();

	public bool IsResolved {
		get {
			return resolved;
		}
	}

	public T Value {
		get {
			return value;
		}
	}

	public void Resolve(T value) {
		this.value = value;
		resolved = true;

		var pending = callbacks;
		callbacks = new List<Action<T>> ();
		foreach (var callback in pending) {
			callback (value);
		}
	}

	public Promise<T> Then(Action<T> action) {
		var next = new Promise<T> ();
		Action<T> callback = v => {
			action (v);
			next.Resolve (v);
		};

		if (resolved) {
			callback (value);
		} else {
			callbacks.Add (callback);
		}
		return next;
	}
}
}
