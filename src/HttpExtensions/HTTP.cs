/*
 * Runs HTTP GET and POST requests for the request objects through Unity's WWW class on one
 * persistent component, and keeps a cookie jar shared by all of them. Send on a request calls GET
 * or POST here, which only queue a closure; Update drains that queue and starts the coroutine.
 * Each coroutine waits for its WWW, then ProcessResponse stores any Set-Cookie values and fires
 * the request's success or error callbacks. Awake keeps the first instance across scene loads and
 * destroys the game object of any later duplicate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using UnityEngine;

namespace HttpExtensions {
public class HTTP : MonoBehaviour {
	private static HTTP singleInstance = null;

	public static HTTP Default {
		get {
			return singleInstance;
		}
	}

	public static HttpRequest GET(string url) {
		return new HttpGetRequest (url);
	}

	public static HttpRequest POST(string url) {
		return new HttpPostRequest (url);
	}

	private Dictionary<string, string> cookies = new Dictionary<string, string>();
	/// <summary>
	/// A concurrent queue, so actions can be enqueued from any thread, while StartCoroutine itself
	/// is called only from Update.
	/// </summary>
	private ConcurrentQueue<Action> deferredActions = new ConcurrentQueue<Action>();

	public virtual void Awake() {
		if (singleInstance != null) {
			Destroy (gameObject);
			return;
		}

		singleInstance = this;

		DontDestroyOnLoad (gameObject);
	}

	public void Update() {
		Action action;
		// Runs every action queued before the queue is found empty, including ones added during
		// this loop, and skips null entries.
		while (deferredActions.TryDequeue (out action)) {
			if (action != null) action ();
		}
	}

	public HTTP GET(HttpRequest request) {
		// GetHeaders is evaluated inside the closure, so the headers carry the cookies stored up
		// to the frame in which Update runs it.
		deferredActions.Enqueue (() => StartCoroutine (HttpGet (request, GetHeaders ())));
		return this;
	}

	public HTTP POST(HttpPostRequest request) {
		deferredActions.Enqueue (() => StartCoroutine (HttpPost (request, GetHeaders ())));
		return this;
	}

	private Dictionary<string, string> GetHeaders() {
		Dictionary<string, string> headers = new Dictionary<string, string> ();

		foreach (KeyValuePair<string, string> cookie in cookies) {
			// Every stored cookie goes in the one "Cookie" header, separated by "; ".
			headers ["Cookie"] = (headers.ContainsKey ("Cookie") ? headers ["Cookie"] + "; " : "") + cookie.Key + "=" + cookie.Value;
		}

		return headers;
	}

	private void ProcessCookies(Dictionary<string, string[]> responseHeaders) {
		// Only the first header whose name matches "Set-Cookie", ignoring case, is read.
		string[] cookies = null;
		foreach (string key in responseHeaders.Keys) {
			if (key.ToUpper ().Equals ("SET-COOKIE")) {
				cookies = responseHeaders [key];
				break;
			}
		}

		if (cookies == null) {
			return;
		}

		foreach (string cookie in cookies) {
			// The part before the first ';' is split at its first '=' into the name and the whole
			// value. For example, "sid=abc=; Path=/" stores sid -> "abc=".
			string[] parts = cookie.Split (';') [0].Split (new char[] {'='}, 2);

			if (parts.Length < 2) {
				continue;
			}

			this.cookies [parts [0]] = parts [1];
		}
	}

	private void ProcessResponse(HttpRequest request, WWW www) {
		Dictionary<string, string[]> responseHeaders = new Dictionary<string, string[]> ();

		foreach (String header in www.responseHeaders.Keys) {
			// Each header value is wrapped in a one-element array to fit the shape ProcessCookies
			// takes.
			String[] value = new String[] { www.responseHeaders [header] };
			responseHeaders [header] = value;
		}

		// Cookies are stored before either callback fires, also on error, so a request sent from a
		// callback already carries them.
		ProcessCookies (responseHeaders);

		if (www.error != null) {
			request.TriggerError (new HttpError (www.error));
		} else {
			request.TriggerSuccess (www.text);
		}
	}

	private IEnumerator HttpGet(HttpRequest get, Dictionary<string, string> headers) {
		WWW www = new WWW (get.Url, null, headers);
		yield return www;
		ProcessResponse (get, www);
	}

	private IEnumerator HttpPost(HttpPostRequest post, Dictionary<string, string> headers) {
		// An empty form body is replaced by one zero byte, so the body handed to WWW is never
		// empty.
		byte[] postData = post.Form.data.Length == 0 ? new byte[1] : post.Form.data;
		// The form's own headers, such as its content type, are merged in and replace any entry of
		// the same name.
		foreach (KeyValuePair<string, string> pair in post.Form.headers) {
			headers [pair.Key] = pair.Value;
		}

		WWW www = new WWW (post.Url, postData, headers);
		yield return www;
		ProcessResponse (post, www);
	}
}

} // namespace HttpExtensions
