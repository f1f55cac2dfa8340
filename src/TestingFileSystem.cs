/*
 * Test scene for preset files under the app's persistent data folder. Every frame it lists each
 * .preset file there, it can open a file chooser that reports the picked path or a cancel, and it
 * can write a one-byte test file.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class TestingFileSystem : MonoBehaviour {

	public Text text;
	private string presetsPath;

	void Start () {
		presetsPath = Application.persistentDataPath + "/presets";
	}

	public void OpenDialog() {
		string initialPath = Application.persistentDataPath + "/presets";
		FileChooser.Show (initialPath, "*.preset", (fi) => {
			// A null result means the chooser was cancelled.
			if (fi != null) {
				MessageBox.Inform (fi.FullName);
			} else {
				MessageBox.Inform ("User chose 'Cancel'");
			}
		});
	}

	void Save() {
		if (!Directory.Exists (presetsPath)) {
			Directory.CreateDirectory (presetsPath);
		}
		FileStream fs = File.Create (presetsPath + "/prueba.txt");
		fs.WriteByte (65 /* 'A' */);
		fs.Flush ();
		fs.Close ();
	}

	void Update () {
		text.text = string.Empty;
		var pathInfo = new DirectoryInfo (presetsPath);
		// The folder is created if it is missing, because GetFiles throws on a folder that does
		// not exist.
		if (!pathInfo.Exists) {
			pathInfo.Create ();
		}
		foreach (var file in pathInfo.GetFiles("*.preset")) {
			text.text += file.Name + "\n";
		}
	}
}
