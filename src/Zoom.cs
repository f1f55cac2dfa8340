/*
 * Zooms the orthographic camera on this object with the plus and minus keys or the mouse wheel,
 * keeping its size between min and max.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Zoom : MonoBehaviour {

	public float speed;
	public float max;
	public float min;

	bool KeyboardEnabled {
		get {
			var current = EventSystem.current;
			// Input counts only when no UI object is selected and active, so keys typed into a
			// focused control do not zoom.
			return current == null || current.currentSelectedGameObject == null || !current.currentSelectedGameObject.activeInHierarchy;
		}
	}

	void Update () {
		if (KeyboardEnabled) {
			// Plus shrinks the orthographic size, which zooms in; if both keys are held, plus
			// wins.
			if (Input.GetKey (KeyCode.Plus) || Input.GetKey (KeyCode.KeypadPlus)) {
				ApplyZoom (speed * Time.deltaTime * -1);
			} else if (Input.GetKey (KeyCode.Minus) || Input.GetKey (KeyCode.KeypadMinus)) {
				ApplyZoom (speed * Time.deltaTime);
			}
			if (Input.mouseScrollDelta != Vector2.zero) {
				// Scrolling up zooms in: a wheel y of 1 at 0.016 s per frame gives -0.16.
				ApplyZoom (Input.mouseScrollDelta.y * Time.deltaTime * -10);
			}
		}
	}

	void ApplyZoom(float value)
	{
		Camera camera = GetComponent <Camera> ();
		camera.orthographicSize += value;
		if (camera.orthographicSize < min) {
			camera.orthographicSize = min;
		} else if (camera.orthographicSize > max) {
			camera.orthographicSize = max;
		}
	}

}
