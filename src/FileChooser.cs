/*
 * Lets the user pick a file from one directory in a modal list and hands the chosen FileInfo, or
 * null on cancel, to a callback. The static Show finds the scene's single instance. Its Push hands
 * a setup closure to the modal dialog, and that closure stores the path, filter and callback,
 * activates the panel and has the list filled by UpdateList. While the panel is active, the
 * Return, Escape and Delete keys map to Accept, Cancel and Delete. Hide clears the list before the
 * modal dialog runs the reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

public class FileChooser : MonoBehaviour {
	/// <summary>
	/// Wraps a FileInfo so that the list shows only the file name, through ToString.
	/// </summary>
	private class FileEntry {
		public FileInfo info;
		public FileEntry(FileInfo info) {
			this.info = info;
		}

		public override string ToString () {
			return info.Name;
		}
	}

	private static FileChooser singleInstance = null;

	public ModalDialog modalDialog;
	public SelectableList list;
	private string path;
	private string filter;
	private Action<FileInfo> response;

	public static void Show(string path, string filter, Action<FileInfo> response) {
		if (FindSingleInstance ()) {
			singleInstance.Push (path, filter, response);
		}
	}

	/// <summary>
	/// Reports whether an instance is available and caches the first one found in the scene. The
	/// early return uses Unity's object-to-bool conversion, which is false for a destroyed
	/// component.
	/// </summary>
	private static bool FindSingleInstance() {
		if (singleInstance != null) return singleInstance;

		singleInstance = FindObjectOfType<FileChooser> ();
		if (singleInstance == null) {
			Debug.LogError ("You must have one active LoadPresetDialog in the scene");
			return false;
		}
		return true;
	}

	public void Awake() {
		if (singleInstance != null) {
			Destroy (singleInstance);
		}

		singleInstance = this;

		Initialize ();
	}

	private void Initialize() {
		gameObject.SetActive (false);
	}

	public void Update() {
		if (Input.GetKeyDown (KeyCode.Return)) {
			Accept ();
		} else if (Input.GetKeyDown (KeyCode.Escape)) {
			Cancel ();
		} else if (Input.GetKeyDown (KeyCode.Delete)) {
			Delete ();
		}
	}

	/// <summary>
	/// Path, filter and callback are assigned inside the closure, not here, so they take effect
	/// only when the modal dialog invokes it.
	/// </summary>
	private void Push(string path, string filter, Action<FileInfo> response) {
		modalDialog.Push (() => {
			this.path = path;
			this.filter = filter;
			this.response = response;

			gameObject.SetActive (true);
			transform.SetAsLastSibling ();

			modalDialog.Show(UpdateList);
			NLTExtensions.NLT.Default.UpdateObject(this);
		});
	}

	private void UpdateList() {
		// A missing directory is created first, because GetFiles would throw on it. The filter is
		// used as a wildcard pattern such as "*.txt".
		DirectoryInfo di = new DirectoryInfo (path);
		if (!di.Exists) {
			di.Create ();
		}

		list.ClearItems ();

		foreach (FileInfo fi in di.GetFiles(filter)) {
			list.Add (new FileEntry (fi));
		}
	}

	public void Accept() {
		FileEntry selected = list.SelectedItem as FileEntry;
		if (selected != null) {
			// Nothing happens when no entry is selected. The callback field is cleared after it
			// runs so that the reference is not kept.
			Hide (() => {
				response (selected.info);
				response = null;
			});
		}
	}

	public void Cancel() {
		Hide (() => {
			response (null);
			response = null;
		});
	}

	public void Delete() {
		FileEntry selected = list.SelectedItem as FileEntry;
		if (selected != null) {
			string message = String.Format ("Are you sure you want to delete {0}", selected);
			// The file is deleted only when the confirmation box reports true.
			MessageBox.Confirm (message, (v) => {
				if (v) {
					selected.info.Delete ();
				}
			});
		}
	}

	private void Hide(Action after) {
		list.ClearItems ();
		gameObject.SetActive (false);
		modalDialog.Hide (after);
	}
}
