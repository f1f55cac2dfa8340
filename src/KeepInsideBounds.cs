/*
 * Each LateUpdate, keeps the camera's view inside a world-space Bounds. It first shrinks
 * orthographicSize until the view fits, then moves the camera so no edge sticks out. Left and Top
 * read the view's smaller x and y at viewport (0,0), while Right and Bottom read the larger ones
 * at (1,1). Each setter moves the camera so that edge lands on the given value.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class KeepInsideBounds : MonoBehaviour {
    
    public Bounds bounds;

    private Camera camera;
    private Transform cameraTransform;

    // Use this for initialization
    private void Start() {
        camera = GetComponent<Camera>();
        cameraTransform = GetComponent<Transform>();
    }
    
    private void LateUpdate() {
        // A view 22 units tall in bounds 20 tall needs the size to drop from 11 to 10, which takes
        // about 100 steps of 0.01 within one frame.
        while (Height > bounds.extents.y * 2 || Width > bounds.extents.x * 2) {
            camera.orthographicSize -= 0.01f;
        }

        // Once the view fits, it cannot stick out on both sides of an axis, so correcting one side
        // is enough.
        if (Left < bounds.min.x) {
            Left = bounds.min.x;
        } else if (Right > bounds.max.x) {
            Right = bounds.max.x;
        }

        if (Top < bounds.min.y) {
            Top = bounds.min.y;
        } else if (Bottom > bounds.max.y) {
            Bottom = bounds.max.y;
        }
    }

    private float Left {
        get => camera.ViewportToWorldPoint(Vector2.zero).x;
        set {
            Vector3 position = cameraTransform.position;
            // Setting Left to 3 with Width 10 puts the camera's centre at x = 8.
            position.x = value + Width / 2;
            transform.position = position;
        }
    }

    private float Top {
        get => camera.ViewportToWorldPoint(Vector2.zero).y;
        set {
            Vector3 position = cameraTransform.position;
            position.y = value + Height / 2;
            transform.position = position;
        }
    }

    private float Right {
        get => camera.ViewportToWorldPoint(Vector2.one).x;
        set {
            Vector3 position = cameraTransform.position;
            position.x = value - Width / 2;
            transform.position = position;
        }
    }

    private float Bottom {
        get => camera.ViewportToWorldPoint(Vector2.one).y;
        set {
            Vector3 position = cameraTransform.position;
            position.y = value - Height / 2;
            transform.position = position;
        }
    }

    private float Width => Right - Left;

    private float Height => Bottom - Top;
    
}
