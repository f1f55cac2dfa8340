/*
 * Logs the current culture's LCID, sets the thread culture from that ID, and logs the UTC time
 * formatted with that culture.
 */
using UnityEngine;
using System;
using System.Threading;
using System.Globalization;

public class TestingCultureInfoScene : MonoBehaviour {

	private static int GetSystemDefaultLCID() {
		return CultureInfo.CurrentCulture.LCID;
	}

	void Start () {
		int cultureID = GetSystemDefaultLCID ();
		Debug.Log (cultureID);
		Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(cultureID);
		Debug.Log (DateTime.UtcNow.ToString ());
	}
}
