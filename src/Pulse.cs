/*
 * Fades a sprite's alpha up and down between 0 and 1 forever, keeping its RGB and reversing
 * direction at each end.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Pulse : MonoBehaviour {

	public float speed;

	private SpriteRenderer spriteRenderer;
	private float sign;
	private float alpha;

	private void Start () {
		spriteRenderer = GetComponent <SpriteRenderer> ();
		sign = 1f;
		alpha = 0;
	}
	
	private void Update () {
		// Alpha moves by speed every frame, not scaled by frame time; with speed 0.02 it takes 50
		// frames from 0 to 1, then sign flips and it falls back.
		alpha += speed * sign;
		// Overshoot is clamped to the bound, so the color's alpha never leaves the 0 to 1 range.
		if (alpha > 1) {
			sign *= -1;
			alpha = 1;
		} else if (alpha < 0) {
			sign *= -1;
			alpha = 0;
		}
		spriteRenderer.color = new Color (spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
	}

}
