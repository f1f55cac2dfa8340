/*
 * Wraps a ScrollableList so that one of its items counts as selected. The Toggle on each added
 * item's button reports selection back here, and removing or clearing drops a selection that no
 * longer exists. Selection can also be set from code, which turns the matching toggle on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using ObjectExtensions;

[RequireComponent(typeof(ScrollableList))]
public class SelectableList : MonoBehaviour {

	public ScrollableList list;

	private object selectedItem;

	public void Add(object item) {
		var newButton = list.Add (item);
		// Only a change to on updates selectedItem; turning a toggle off leaves the last selection
		// in place, and a button with no Toggle child cannot become selected.
		newButton.GetComponentInChildren <Toggle>().IfNotNull (toggle => toggle.onValueChanged.AddListener (val => {
			if (val) {
				selectedItem = item;
			}
		}));
	}

	public void Remove(object item) {
		list.Remove (item);
		// The static Equals compares by value and tolerates null, so a matching item is cleared
		// even when it is a different instance, such as another boxed int of the same value.
		if (Equals (item, selectedItem)) selectedItem = null;
	}

	public object SelectedItem {
		set {
			// Values not in the list are ignored and the previous selection stays; a match also
			// focuses its toggle and switches it on, which fires the listener added in Add.
			if (list.Contains (value)) {
				selectedItem = value;
				var toggle = list.ButtonFor (selectedItem).GetComponentInChildren <Toggle> ();
				if (toggle != null) {
					toggle.Select ();
					toggle.isOn = true;
				}
			}
		}

		get {
			return selectedItem;
		}
	}

	/// <summary>
	/// Both overloads clear first, so the selection is reset even when the new items include the
	/// old selected one.
	/// </summary>
	public void ReplaceItems(System.Collections.IList items) {
		ClearItems ();
		foreach (var item in items) {
			Add(item);
		}
	}

	public void ReplaceItems(object[] items) {
		ClearItems ();
		foreach (var item in items) {
			Add(item);
		}
	}

	public void ClearItems() {
		selectedItem = null;
		list.Clear ();
	}

}
