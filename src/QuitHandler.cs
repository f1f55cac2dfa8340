using UnityEngine;
using System;

/// <summary>
/// Kept across scenes. A quit request runs the hook set by SetBeforeQuitting and is held back;
/// only ReallyQuit lets the application quit. With no hook the request goes through.
/// </summary>
public class QuitHandler : MonoBehaviour {
	private static QuitHandler singleInstance;

	private static Action<QuitHandler> beforeQuitting;

	private bool reallyQuitting;

	public static void SetBeforeQuitting(Action<QuitHandler> hook) {
		beforeQuitting = hook;
	}

	void Awake() {
		if (singleInstance != null) {
			Destroy(gameObject);
			return;
		}

		singleInstance = this;

		DontDestroyOnLoad(gameObject);

		Application.wantsToQuit += WantsToQuit;
	}

	void OnDestroy() {
		Application.wantsToQuit -= WantsToQuit;
	}

	public void ReallyQuit() {
		reallyQuitting = true;
		Application.Quit();
	}

	private bool WantsToQuit() {
		if (reallyQuitting || beforeQuitting == null) {
			return true;
		}
		beforeQuitting(this);
		return false;
	}
}
