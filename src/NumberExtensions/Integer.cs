namespace NumberExtensions {
public static class Integer {
	/// <summary>
	/// null when the text is not an integer.
	/// </summary>
	public static int? TryParse(string str) {
		int i;
		if (int.TryParse (str, out i)) {
			return i;
		}
		return null;
	}
}
}
