/*
 * Resolves a string promise after a Future.Schedule delay of 3 and logs it through a chain of Then
 * callbacks.
 */
using Promises;
using FutureExtensions;
using UnityEngine;

public class TestingPromises : MonoBehaviour
{
	void Start ()
	{
		MethodThatReturnsPromise ()
			.Then(str => Debug.Log (str.ToUpper() + "!"))
			.Then(str => Debug.Log (str.ToLower() + "?"))
			.Then(ign => Debug.Log ("FIN"));
	}

	private Promise <string> MethodThatReturnsPromise ()
	{
		var promise = new Promise <string> ();
		// The promise is returned unresolved, so the Then callbacks run only after the scheduled
		// Resolve fires.
		Future.Schedule (() => promise.Resolve ("Tito capo"), 3);
		return promise;
	}
}
