/*
 * Warns at most once per install when the device model is on the unoptimal list read from JSON. A
 * PlayerPrefs flag remembers that the check was made.
 */
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire {

public static class DevicesConfig {
	
	const string SaveKey = "DeviceWarningChecked";
	
	static HashSet<string> unoptimalDevices = new HashSet<string>();

	public static bool ShowDeviceWarning ()
	{
		Debug.Log("User Device Model: " + SystemInfo.deviceModel);
		if (PlayerPrefs.HasKey(SaveKey)) {
			return false;
		}
		// Set before the lookup, so every later call returns false, even on a listed device, until
		// ResetDeviceCheck deletes the key.
		PlayerPrefs.SetInt(SaveKey, 1);
		
		return unoptimalDevices.Contains(SystemInfo.deviceModel);
	}
	
	public static void ResetDeviceCheck() {
		PlayerPrefs.DeleteKey(SaveKey);
	}
	
	public static void FromJSON( string json )
	{
		FromJSON( fsJsonParser.Parse( json ) );
	}

	/// <summary>
	/// Adds to the existing set without clearing it and skips entries that are not strings.
	/// </summary>
	public static void FromJSON( fsData json )
	{
		var dict = json.AsDictionary;
		var optimalDevicesList = dict["AndroidUnoptimal"].AsList;
		foreach (var device in optimalDevicesList) {
			if (device.IsString) {
				unoptimalDevices.Add(device.AsString);
			}
		}
	}
}
}
