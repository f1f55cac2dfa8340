/*
 * Appends the data path and the full contents of host.txt in that folder to a UI log, each on a
 * new line.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class TestingResourcesLoad : MonoBehaviour {

	public Text log;

	void Start () {
		Log (Application.dataPath);
		string path = Application.dataPath + "/host.txt";
		// StreamReader throws if host.txt is missing, which ends Start before the file contents
		// are logged.
		TextReader reader = new StreamReader (path);
		Log (reader.ReadToEnd ());
		reader.Close ();
	}

	private void Log (string text) {
		log.text += "\n" + text;
	}
}
