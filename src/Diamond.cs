/*
 * At start, makes its own diamond and light beam instances from the two prefabs and hides them.
 * After that it moves both together and toggles their visibility. Hiding deactivates the diamond
 * object but only disables the beam's Renderer, so the beam object stays active.
 */
using JetBrains.Annotations;
using UnityEngine;

public class Diamond : MonoBehaviour {

    public GameObject diamondProto;
    public GameObject lightbeamProto;
    
    private GameObject diamond;
    private GameObject lightbeam;

    // Use this for initialization
    private void Start() {
        diamond = Instantiate(diamondProto);
        lightbeam = Instantiate(lightbeamProto);
        Hide();
    }

    public void ShowAt(Vector3 position) {
        MoveTo(position);
        Show();
    }

    public void MoveTo(Vector3 position) {
        diamond.transform.position = position;
        lightbeam.transform.position = position;
    }

    public void Show() {
        diamond.SetActive(true);
        lightbeam.GetComponent<Renderer>().enabled = true;
    }

    public void Hide() {
        diamond.SetActive(false);
        lightbeam.GetComponent<Renderer>().enabled = false;
    }

}
