/*
 * Runs a two-way message channel with a server over repeated HTTP POSTs, identified by a host and
 * a queue id. Start launches a polling loop in GetMessages, which asks for envelopes after the
 * last sequence number seen. Each new envelope is dispatched as a plain message, as a request
 * expecting a reply, or as a reply matched to an earlier request by its number. Outgoing envelopes
 * are numbered from one counter, queued and sent in batches of up to 1000, with at most one batch
 * in flight. Both loops stop and raise ConnectionError after RetryLimit consecutive failures.
 */
using System;
using System.Collections.Generic;
using HttpExtensions;
using NumberExtensions;
using SimpleJSON;
using UnityEngine;

namespace MessageQueueExtensions {
/// <summary>
/// One numbered message on the wire. request holds the number a reply must quote, and response
/// holds the number of the request being answered.
/// </summary>
public class Envelope {
	private readonly int seq;
	private readonly int? request, response;
	private readonly string msg;

	public Envelope(int seq, int? request, int? response, string msg) {
		this.seq = seq;
		this.request = request;
		this.response = response;
		this.msg = msg;
	}

	public JSONNode ToJSON() {
		JSONClass json = new JSONClass ();
		// Numbers are written as JSON strings, and the absence of both request and response keys
		// marks a plain message.
		json ["seq"] = seq.ToString ();
		json ["msg"] = msg;

		if (request.HasValue) {
			json ["request"] = request.Value.ToString ();
		}

		if (response.HasValue) {
			json ["response"] = response.Value.ToString ();
		}

		return json;
	}

	public string ToJSONString() {
		return ToJSON ().ToString ();
	}
}

public class MessageQueue {

	public event Action<string> MessageReceived = (msg) => {};
	public event Action<string, Action<string>> RequestReceived = (msg, response) => {};
	public event Action ConnectionError = () => {};

	private readonly string host;
	private readonly int id;
	private int retryLimit = 10;

	private bool started = false;
	private bool polling = false;

	private int lastIn = -1;
	/// <summary>
	/// The shared counter for outgoing seq numbers, pre-incremented, so the first envelope sent
	/// gets 0.
	/// </summary>
	private int lastOut = -1;
	private Queue<Envelope> outQueue = new Queue<Envelope> ();
	/// <summary>
	/// The batch currently being sent. While it is non-null, SendNext does nothing, and Start
	/// resends it after a Stop.
	/// </summary>
	private List<Envelope> pending = null;

	private Dictionary<int, Action<string>> responses = new Dictionary<int, Action<string>>();

	public MessageQueue(string host, int id) {
		this.host = host;
		this.id = id;
	}

	public string Host {
		get {
			return host;
		}
	}

	public int Id {
		get {
			return id;
		}
	}

	public int RetryLimit {
		get {
			return retryLimit;
		}
		set {
			retryLimit = value;
		}
	}

	private string GET_MESSAGES {
		get {
			return Host + (Host.EndsWith ("/") ? string.Empty : "/") + "GetMessages";
		}
	}

	private string SEND_MESSAGES {
		get {
			return Host + (Host.EndsWith ("/") ? string.Empty : "/") + "SendMessages";
		}
	}

	public void Start() {
		if (started) return;

		started = true;

		// A poll still in flight from before a Stop carries the loop on by itself.
		if (!polling) GetMessages (0);
		// A batch interrupted by Stop is resent whole, starting again from retry 0.
		if (pending != null) SendEnvelopes (pending, 0);
	}

	public void Stop() {
		if (!started) return;

		// Stop only clears the flag. An HTTP call already sent still completes and runs its
		// callbacks, and those then return early.
		started = false;
	}

	private void GetMessages(int retry) {
		if (!started) return;
		if (retry >= retryLimit) {
			Stop ();
			ConnectionError ();
			return;
		}

		// polling tells Start that a poll is already in flight, so a second loop is not begun.
		polling = true;
		// lastIn starts at -1, so the first poll asks from -1 and later polls ask from the highest
		// seq processed.
		HTTP.POST (GET_MESSAGES)
			.AddParameter ("queue", id)
			.AddParameter ("start", lastIn)
			.OnSuccess ((response) => {
				polling = false;
				JSONClass json = SimpleJSON.JSON.Parse (response).AsObject;

				JSONArray envelopes = json ["envelopes"].AsArray;
				foreach (JSONNode env in envelopes) {
					JSONClass jsonEnv = env.AsObject;
					ProcessEnvelope (jsonEnv);
				}

				// Each successful poll starts the next at once with the retry count reset to 0.
				GetMessages (0);
			}).OnError ((err) => {
				polling = false;
				Debug.LogError (err.ToString ());
				// Only consecutive failures count. With the default limit of 10, the tenth failure
				// in a row calls GetMessages(10), which stops the queue.
				GetMessages (retry + 1);
			}).Send ();
	}

	private void ProcessEnvelope(JSONClass env)
	{
		try {
			int seq = env ["seq"].AsInt;
			
			// Repeated or older envelopes are dropped. A higher seq is accepted as it is, even if
			// it skips numbers.
			if (seq <= lastIn)
				return;
			
			lastIn = seq;
			
			int? req = Integer.TryParse (env ["request"].Value);
			int? res = Integer.TryParse (env ["response"].Value);
			
			string msg = env ["msg"].Value;
			
			// When both request and response are present, the envelope is handled as a request.
			if (req != null) {
				ReceiveRequest (msg, req.Value);
			} else if (res != null) {
				ReceiveResponse (msg, res.Value);
			} else {
				ReceiveMessage (msg);
			}
		} catch (Exception e) {
			// An envelope that fails to process is logged, and the remaining envelopes of the poll
			// still run.
			Debug.LogError (e);
		}
	}

	private void ReceiveRequest(string msg, int id) {
		// The handler receives a reply function, and calling it sends an envelope whose response
		// field is this request's number.
		RequestReceived (msg, (response) => {
			SendResponse (response, id);
		});
	}

	private void ReceiveResponse(string msg, int id) {
		// A reply whose id has no registered callback is ignored. Each entry is removed once used.
		if (!responses.ContainsKey (id)) {
			return;
		}
		responses [id] (msg);
		responses.Remove (id);
	}

	private void ReceiveMessage (string msg) {
		MessageReceived (msg);
	}

	public void SendMessage(string msg) {
		Envelope env = new Envelope (++lastOut, null, null, msg);
		outQueue.Enqueue (env);
		SendNext ();
	}

	public void SendRequest(string msg, Action<string> response) {
		// C# evaluates the arguments left to right, so ++lastOut runs first and the request number
		// equals the seq, for example both 5. The callback is stored under that number.
		Envelope env = new Envelope (++lastOut, lastOut, null, msg);
		if (response != null) {
			responses [lastOut] = response;
		}
		outQueue.Enqueue (env);
		SendNext ();
	}

	private void SendResponse(string msg, int id) {
		Envelope env = new Envelope (++lastOut, null, id, msg);
		outQueue.Enqueue (env);
		SendNext ();
	}

	private void SendNext()
	{
		// Only one batch is in flight, and new envelopes wait in outQueue until the current batch
		// succeeds.
		if ((pending != null) || outQueue.Count == 0) return;

		List<Envelope> list = new List<Envelope> ();

		// For example, 2500 queued envelopes go out as batches of 1000, 1000 and 500, each sent
		// after the previous one succeeds.
		do {
			list.Add (outQueue.Dequeue ());
		} while (outQueue.Count > 0 && list.Count < 1000);

		pending = list;
		SendEnvelopes (pending, 0);
	}

	private void SendEnvelopes(List<Envelope> envelopes, int retry) {
		if (!started) return;
		if (retry >= retryLimit) {
			Stop ();
			ConnectionError ();
			return;
		}

		JSONArray msgs = new JSONArray ();
		foreach (Envelope env in envelopes) {
			msgs.Add (env.ToJSON ());
		}

		HTTP.POST (SEND_MESSAGES)
			.AddParameter ("queue", id)
			.AddParameter ("envelopes", msgs.ToString ())
			.OnSuccess ((response) => {
				// pending is cleared only on success, so a failed batch is retried with the same
				// envelopes.
				pending = null;
				SendNext ();
			})
			.OnError ((err) => {
				Debug.LogError (err.ToString ());
				SendEnvelopes (envelopes, retry + 1);
			}).Send ();
	}
}

} // namespace MessageQueueExtensions
