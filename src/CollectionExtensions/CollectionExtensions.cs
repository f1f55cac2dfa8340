using System.Collections.Generic;

namespace CollectionExtensions {
public static class CollectionExtension {
	/// <summary>
	/// Shuffles in place (lists and arrays alike).
	/// </summary>
	public static void Shuffle<T>(this IList<T> list) {
		for (int i = list.Count - 1; i > 0; i--) {
			int j = UnityEngine.Random.Range (0, i + 1);
			T tmp = list [i];
			list [i] = list [j];
			list [j] = tmp;
		}
	}

	/// <summary>
	/// The key of the first entry whose value equals the given one, or the default key when none
	/// does.
	/// </summary>
	public static K KeyAtValue<K, V>(this Dictionary<K, V> dictionary, V value) {
		foreach (KeyValuePair<K, V> pair in dictionary) {
			if (EqualityComparer<V>.Default.Equals (pair.Value, value)) {
				return pair.Key;
			}
		}
		return default(K);
	}
}
}
