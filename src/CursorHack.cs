/*
 * Stays alive across scene loads, hides the system cursor every frame, and draws the cursor
 * texture at the mouse position in scenes whose index is greater than 2.
 */
using UnityEngine;

public class CursorHack : MonoBehaviour {
    public Texture2D cursor;
    public int cursorSizeX;
    public int cursorSizeY;

    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update () {
        Cursor.visible = false;
    }

    void OnGUI() {

        if (Application.loadedLevel > 2)
        GUI.DrawTexture(new Rect(Event.current.mousePosition.x, Event.current.mousePosition.y, cursorSizeX, cursorSizeY), cursor);
    }
    
}
