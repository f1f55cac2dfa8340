/*
 * Logs the device model, name, type and unique identifier at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestingSystemInfo : MonoBehaviour {
	void Start () {
		Debug.Log (SystemInfo.deviceModel);
		Debug.Log (SystemInfo.deviceName);
		Debug.Log (SystemInfo.deviceType);
		Debug.Log (SystemInfo.deviceUniqueIdentifier);
	}
}
