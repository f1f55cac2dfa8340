/*
 * Static read-only properties that return Unity's SystemInfo values for the device model, name and
 * unique identifier.
 */
using UnityEngine;

namespace CYLERIX {
    public class ClientInfo {
        public static string DeviceModel             { get { return SystemInfo.deviceModel;              }}
        public static string DeviceName              { get { return SystemInfo.deviceName;               }}
        public static string DeviceUniqueIdentifier  { get { return SystemInfo.deviceUniqueIdentifier;   }}
    }
}
