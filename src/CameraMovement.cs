/*
 * Moves the object each frame from the keyboard axes, unless a UI element is selected, and by
 * screen-edge scrolling, scaled by speed and frame time.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraMovement : MonoBehaviour
{
	public Vector2 speed = Vector2.zero;
	
	private bool KeyboardEnabled { get {
		
		var current = EventSystem.current;
		return current == null || current.currentSelectedGameObject == null
			|| !current.currentSelectedGameObject.activeInHierarchy;	} }

	void Update ()
	{
		var amount = new Vector2();
		
		if (KeyboardEnabled)
		{
			amount.x = speed.x * Input.GetAxis("Horizontal");
			amount.y = speed.y * Input.GetAxis("Vertical");
		}
		else
			amount.x = amount.y = 0;

		// With the pointer on screen and within a pixel of an edge, full speed toward that edge
		// overrides the keyboard; at a width of 1920, an x of 1919 scrolls right.
		if (Input.mousePosition.x >= 0) {
			if (Input.mousePosition.x <= Screen.width) {
				if (Input.mousePosition.x <= 1)
					amount.x = speed.x * -1;
				else if (Input.mousePosition.x >= Screen.width-1)
					amount.x = speed.x;
			}
		}
		
		if (Input.mousePosition.y >= 0) {
			if (Input.mousePosition.y <= Screen.height) {
				if (Input.mousePosition.y <= 1)
					amount.y = speed.y * -1;
				else if (Input.mousePosition.y >= Screen.height-1)
					amount.y = speed.y;
			}
		}
		
		transform.Translate(amount * Time.deltaTime);
	}
}
