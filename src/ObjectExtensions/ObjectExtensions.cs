using System;

namespace ObjectExtensions {
/// <summary>
/// A value counts as null when it is null or equals null, as a destroyed engine object or a
/// missing JSON node does.
/// </summary>
public static class ObjectExtension {
	public static void IfNotNull<T>(this T value, Action<T> action) {
		if (IsNull (value)) return;
		action (value);
	}

	public static R IfNotNull<T, R>(this T value, Func<T, R> func) {
		if (IsNull (value)) return default(R);
		return func (value);
	}

	private static bool IsNull<T>(T value) {
		return value == null || value.Equals (null);
	}
}
}
