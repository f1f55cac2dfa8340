/*
 * Test hooks for SelectableList: three names are seeded at start, and buttons add items, remove
 * the selected one or clear the list.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestingSelectableList : MonoBehaviour {

	public SelectableList selectableList;

	private int counter;

	void Start () {
		selectableList.Add ("Johann Sebastian Bach");
		selectableList.Add ("Carlos Alberto Ruiz");
		selectableList.Add ("María Elena Soto Vidal");
	}

	public void Add () {
		// counter keeps its value between presses, so the first press adds 0 to 99 and the next
		// adds 100 to 199.
		for (int i = 0; i < 100; i++) {
			selectableList.Add (counter++);
		}
	}

	public void Remove () {
		selectableList.Remove(selectableList.SelectedItem);
	}
	
	public void Clear () {
		selectableList.ClearItems ();
	}

}
