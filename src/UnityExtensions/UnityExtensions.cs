using UnityEngine;

namespace UnityExtensions {
public static class TransformExtension {
	/// <summary>
	/// Destroys every child object of the transform.
	/// </summary>
	public static void DestroyChildren(this Transform transform) {
		for (int i = transform.childCount - 1; i >= 0; i--) {
			Object.Destroy (transform.GetChild (i).gameObject);
		}
	}
}
}
