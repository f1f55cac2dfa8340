using UnityEngine;

public class ClearPlayerPrefs : MonoBehaviour {

    // Use this for initialization
    private void Start() {
        // Every saved preference is deleted each time this object starts, including the saved
        // language.
        PlayerPrefs.DeleteAll();
    }

}
