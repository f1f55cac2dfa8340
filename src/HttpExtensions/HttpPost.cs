/*
 * Defines fluent request objects that carry a URL, a parameter dictionary and success and error
 * callback events, with Send handing the request to the HTTP component. The GET subclass appends
 * the escaped parameters to the URL as a query string. The POST subclass copies each parameter
 * into a WWWForm that becomes the body. Callbacks are attached with OnSuccess and OnError before
 * Send, and HTTP later calls TriggerSuccess or TriggerError.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace HttpExtensions {
public abstract class HttpRequest {
	private string url;
	private Dictionary<string, string> parameters;

	/// <summary>
	/// Each event starts with an empty handler, so Trigger never invokes a null delegate even when
	/// no callback was added.
	/// </summary>
	private event Action<string> Success = (data) => {};
	private event Action<HttpError> Error = (err) => {};

	protected HttpRequest(string url) {
		this.url = url;
		parameters = new Dictionary<string, string> ();
	}

	public virtual string Url {
		get {
			return url;
		}
	}

	public Dictionary<string, string> Parameters {
		get {
			return parameters;
		}
	}

	public virtual HttpRequest AddParameter(string name, string value) {
		// Dictionary.Add throws on a duplicate name, so each parameter name can be added only once
		// per request.
		parameters.Add (name, value);
		return this;
	}

	public virtual HttpRequest AddParameter(string name, object value) {
		// Other values are converted with ToString, so a null value throws here.
		return AddParameter (name, value.ToString ());
	}

	public abstract void Send();

	public HttpRequest OnSuccess(Action<string> callback) {
		Success += callback;
		return this;
	}

	public HttpRequest OnError(Action<HttpError> callback) {
		Error += callback;
		return this;
	}

	public void TriggerSuccess(string data) {
		Success (data);
	}

	public void TriggerError(HttpError err) {
		Error (err);
	}
}

public class HttpGetRequest : HttpRequest {

	public HttpGetRequest(string url) : base(url) {
	}

	public override string Url {
		get {
			// For example, base "/q" with parameters a=1 and b=2 gives "/q?a=1&b=2", in dictionary
			// enumeration order. With no parameters the bare URL is returned.
			if (Parameters.Count > 0) {
				StringBuilder sb = new StringBuilder ();
				sb.Append (base.Url);

				bool first = true;
				foreach (KeyValuePair<string, string> pair in Parameters) {
					if (first) {
						first = false;
						sb.Append ("?");
					} else {
						sb.Append ("&");
					}

					sb.Append (WWW.EscapeURL (pair.Key));
					sb.Append ("=");
					sb.Append (WWW.EscapeURL (pair.Value));
				}
				return sb.ToString ();
			}
			return base.Url;
		}
	}

	public override void Send () {
		// Needs a live HTTP component, because Default stays null until its Awake has run.
		HTTP.Default.GET (this);
	}
}

public class HttpPostRequest : HttpRequest {
	private WWWForm form;

	public HttpPostRequest(string url) : base(url) {
		form = new WWWForm ();
	}

	public WWWForm Form {
		get {
			return form;
		}
	}

	public override HttpRequest AddParameter(string name, string value)
	{
		// Each field goes into the form for the body, and the base call keeps Parameters in step.
		form.AddField (name, value);
		return base.AddParameter (name, value);
	}

	public override void Send () {
		HTTP.Default.POST (this);
	}
}

} // namespace HttpExtensions
