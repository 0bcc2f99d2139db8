// Stand-in for the Android plugin com.ralsaro.unity.nativehelper.NativeHelper: the phone's Wi-Fi
// name and storage folder come from the start's settings; a dialog is printed and answered with
// Answer (the start's "dialog" command); the registered objects get the notifications; an export
// copies the file into the gallery.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace com.ralsaro.unity.nativehelper
{
	public class NativeHelper
	{
		public static string wifiSSID = "";
		public static string storageDirectory = "";
		public static int wifiRssi = -40;
		public static int wifiSpeed = 72;
		public static int wifiSettingsOpened;
		static readonly Dictionary<string, string> callbacks = new Dictionary<string, string> ();

		static void Notify (string name, params string[] args) {
			string json = JsonSerializer.Serialize (new Dictionary<string, object> { { "name", name }, { "args", args } });
			foreach (KeyValuePair<string, string> c in callbacks) Engine.UnitySendMessage (c.Key, c.Value, json);
		}

		/// <summary>The phone joins another Wi-Fi network.</summary>
		public static void ChangeWifi (string ssid) {
			wifiSSID = ssid;
			Notify ("network_state_changed");
		}

		/// <summary>The user taps a button of the dialog that is up.</summary>
		public static void Answer (int index) {
			Notify ("dialog_click_index", index.ToString ());
		}

		public static void registerCallback (string objName, string methodName) { callbacks [objName] = methodName; }
		public static void unregisterCallback (string objName) { callbacks.Remove (objName); }
		public static string getWifiSSID () { return wifiSSID; }
		public static string getExternalStorageDirectory () { return storageDirectory; }
		public static int getWifiRssi () { return wifiRssi; }
		public static int getWifiSpeed () { return wifiSpeed; }
		public static string getMaxCpuFreq () { return "1800000"; }

		public static void openWifiSetting () {
			wifiSettingsOpened++;
			Debug.Log ("NativeHelper: the Wi-Fi settings open");
		}

		public static void showDialog (string title, string message, string cancelTitle, string otherTitle) {
			PluginLog.Print ("NativeHelper: dialog \"" + title + "\" \"" + message + "\" [0] " + cancelTitle + (otherTitle == null ? "" : " [1] " + otherTitle));
		}

		public static void scanMediaFile (string filePath) {
			Debug.Log ("NativeHelper: media scan " + filePath);
		}

		// Copies the file into the phone's gallery (DCIM under the storage folder), then reports done.
		static void Export (string filePath) {
			string gallery = System.IO.Path.Combine (storageDirectory, "DCIM");
			System.IO.Directory.CreateDirectory (gallery);
			System.IO.File.Copy (filePath, System.IO.Path.Combine (gallery, System.IO.Path.GetFileName (filePath)), true);
			PluginLog.Print ("NativeHelper: exported " + filePath);
			Notify ("mov_convert_finsihed");
		}

		public static void exportImage (string filePath) { Export (filePath); }
		public static void exportVideo (string filePath) { Export (filePath); }

		public static void connectSSID (string ssid, string password, bool isWep) { ChangeWifi (ssid); }

		public static void disConnectWifi () { ChangeWifi (""); }
	}
}
