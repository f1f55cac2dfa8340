/*
 * Instantiates one copy of itemPrefab under content for each added item and keeps item and copy
 * paired in a list, which Remove, Contains and ButtonFor search by object.Equals; Clear destroys
 * all copies.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ObjectExtensions;

/// <summary>
/// One copy of itemPrefab under content per item, labelled with item.ToString().
/// </summary>
public class ScrollableList : MonoBehaviour {

	public GameObject itemPrefab;
	public Transform content;

	private List<KeyValuePair<object, GameObject>> items = new List<KeyValuePair<object, GameObject>>();

	public GameObject Add(object item) {
		var listItem = Instantiate(itemPrefab);
		listItem.transform.SetParent(content);
		// Activating first lets GetComponentInChildren, which skips inactive objects, find the
		// label of a prefab stored inactive.
		listItem.SetActive(true);
		listItem.GetComponentInChildren<Text>().IfNotNull(text => { text.text = item.ToString(); });
		items.Add(new KeyValuePair<object, GameObject>(item, listItem));
		return listItem;
	}

	public void Remove(object item) {
		int index = IndexOf(item);
		if (index >= 0) {
			Destroy(items[index].Value);
			items.RemoveAt(index);
		}
	}

	public bool Contains(object item) {
		return IndexOf(item) >= 0;
	}

	public GameObject ButtonFor(object item) {
		int index = IndexOf(item);
		return index >= 0 ? items[index].Value : null;
	}

	public void Clear() {
		foreach (var pair in items) {
			Destroy(pair.Value);
		}
		items.Clear();
	}

	private int IndexOf(object item) {
		// Equal items added twice give two pairs, and each lookup takes the first.
		return items.FindIndex(pair => object.Equals(pair.Key, item));
	}
}
