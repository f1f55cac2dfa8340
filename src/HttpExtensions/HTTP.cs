using System;
using System.Collections;
using System.Collections.Generic;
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
	private Queue<Action> deferredActions = new Queue<Action>();

	public virtual void Awake() {
		if (singleInstance != null) {
			Destroy (gameObject);
			return;
		}

		singleInstance = this;

		DontDestroyOnLoad (gameObject);
	}

	public void Update() {
		while (deferredActions.Count > 0) {
			Action action = deferredActions.Dequeue ();
			if (action != null) action ();
		}
	}

	public HTTP GET(HttpRequest request) {
		// The coroutine is started from Update rather than here, so a request can be sent from any
		// thread and still start on the main thread. The cookie header is taken when the coroutine
		// starts.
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
			// Each cookie overwrites the same "Cookie" key, so only the last stored cookie is ever
			// sent.
			headers ["Cookie"] = cookie.Key + "=" + cookie.Value;
		}

		return headers;
	}

	private void ProcessCookies(Dictionary<string, string[]> responseHeaders) {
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
			// Splitting on '=' and ';' keeps only the name and the first value. For example,
			// "sid=abc; Path=/" stores sid -> "abc".
			string[] parts = cookie.Split (new char[] {'=', ';'});

			if (parts.Length < 2) {
				continue;
			}

			this.cookies [parts [0]] = parts [1];
		}
	}

	private void ProcessResponse(HttpRequest request, WWW www) {
		Dictionary<string, string[]> responseHeaders = new Dictionary<string, string[]> ();

		foreach (String header in www.responseHeaders.Keys) {
			// WWW gives one string per header name, so each is wrapped in a one-element array to
			// fit ProcessCookies.
			String[] value = new String[] { www.responseHeaders [header] };
			responseHeaders [header] = value;
		}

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
		// An empty form is replaced by one byte. Passing null or empty data would make WWW send a
		// GET instead of a POST.
		byte[] postData = post.Form.data.Length == 0 ? new byte[1] : post.Form.data;
		foreach (KeyValuePair<string, string> pair in post.Form.headers) {
			headers [pair.Key] = pair.Value;
		}

		WWW www = new WWW (post.Url, postData, headers);
		yield return www;
		ProcessResponse (post, www);
	}
}

} // namespace HttpExtensions
