/*
 * Holds one fixed message, which Message returns and ToString prefixes with "HttpError: ".
 */
namespace HttpExtensions {
public class HttpError {
	private readonly string message;

	public HttpError(string message) {
		this.message = message;
	}

	public string Message {
		get {
			return message;
		}
	}

	public override string ToString() {
		return "HttpError: " + message;
	}
}
}
