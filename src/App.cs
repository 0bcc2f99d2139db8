/*
 * Holds process-wide static state for the app, such as the current and previous Wi-Fi names, the
 * hardware type, the video path and a debug flag, along with lookups that classify the connected
 * network by its name.
 */
using System;
using UnityEngine.SceneManagement;
using UnityEngine;

public class App
{
	public static string videoPath;
	public static HardwardType hardware = HardwardType.Unknown;
	public static string currentWifiName = string.Empty;
	public static string preWifiName;

	public static string VALLATRO_WIFI_NAME = "wifi_camera_VALLATRO5.8G";
	public static string VALLATRO_NO_CONTROL_WIFI_NAME = "wifi_camera_VALLATRO5.8G";
	public static string[] jlWifiNames = new string[] {
		"wifi_camera","YD-UFO","YD-720P-UFO",
		"360 Flight","Zendetec_UFO","Propel Sky Rider",
		"FAO Drone","JJRC-UFO","Radiofly",
		"360-L","HW RC","Quadrone",
		"Besunvo","KOOME","REALTREE",
		"Neptune","Raptor","Odyssey",
		"360-F"
	};
	public static string JL_FTP_ADDRESS = "ftp://192.168.1.1/";
	public static string JL_FTP_USER = "FTPX";
	public static string JL_FTP_PASS = "12345678";

	/// <summary>
	/// Matches by substring, case-sensitively, against each entry of jlWifiNames, so any SSID that
	/// contains one of them counts. A null wifiName throws.
	/// </summary>
	public static bool isJLWifi(string wifiName)
	{
		foreach (string jlWifiName in jlWifiNames) {
			if (wifiName.Contains(jlWifiName)) {
				return true;
			}
		}
		return false;
	}

	public static bool isVALLATRODevice
	{
		get {
			if (string.IsNullOrEmpty(currentWifiName))
			{
				return false;
			}else{
				return isJLWifi(currentWifiName);
			}
		}
	}

	/// <summary>
	/// Unlike isVALLATRODevice, this needs an exact, case-sensitive match of the whole name.
	/// </summary>
	public static bool isVALLATRONoControlDevice {
		get {
			if (string.IsNullOrEmpty(currentWifiName))
			{
				return false;
			}else{
				return currentWifiName.Equals (VALLATRO_NO_CONTROL_WIFI_NAME);
			}
		}
	}

	public static bool showDebugView = false;
}
