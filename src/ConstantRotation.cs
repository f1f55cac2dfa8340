/*
 * Rotates its object by speed degrees about z every frame, unscaled by time.
 */
using UnityEngine;

public class ConstantRotation : MonoBehaviour {

    public float speed;

    private void Update() {
        transform.Rotate(0, 0, speed);
    }
}
