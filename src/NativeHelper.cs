/*
 * Exposes Android-side helpers to Unity by calling static methods on one Java class through
 * AndroidJavaClass: Wi-Fi SSID, signal strength and speed, the storage directory, dialogs, media
 * export and scanning, video thumbnails and CPU frequency. Each public method forwards to a
 * private static Native_ wrapper, and all wrappers share one lazily created class handle. While
 * the component is enabled, the Java side holds this GameObject's name and the
 * OnReceiveNativeNotification method name. That method parses the JSON it receives and raises one
 * of three UnityEvents by notification name.
 */
using System;
using System.Net.NetworkInformation;

using UnityEngine;
using UnityEngine.Events;

public class NativeHelper : MonoBehaviour
{
	/// <summary>
	/// OnReceiveNativeNotification compares incoming names with these strings using Equals, so a
	/// sender's name must match them exactly, including the spelling of the MOV value.
	/// </summary>
	public static string NETWORK_STATE_CHANGED = "network_state_changed";
	public static string DIALOG_CLICK_INDEX = "dialog_click_index";
	public static string MOV_CONVERT_FINISHED = "mov_convert_finsihed";
	public static string editorWifiName = "wifi_camera_";

	public NetWorkStateChangedEvent onNetWorkStateChanged;
	public DialogClickIndexEvent onClickIndex;
	public MovConvertFinishedEvent onMovConvertFinished;

	private static AndroidJavaClass cls;
	private static string NativeHelperClass = "com.ralsaro.unity.nativehelper.NativeHelper";

	[Serializable]
	private class NativeNotification
	{
		public string name;
		
		public string[] args;

		/// <summary>
		/// Declared without override, so it hides object.ToString; the call in
		/// OnReceiveNativeNotification reaches it because the variable's declared type is
		/// NativeNotification.
		/// </summary>
		public string ToString()
		{
			string str;
			
			str = "name: " + name;
			str += " args: ";
			foreach (string s in args) {
				str += s + " ";
			}
			
			return str;
		}
	}

	[Serializable]
	public class NetWorkStateChangedEvent: UnityEvent {
	}

	[Serializable]
	public class DialogClickIndexEvent: UnityEvent<int> {
	}

	[Serializable]
	public class MovConvertFinishedEvent: UnityEvent {
	}

	private static AndroidJavaClass GetJavaClass()
	{
		// The handle is static, so every NativeHelper shares it after the first call creates it.
		if (cls == null) {
			cls = new AndroidJavaClass(NativeHelperClass);
		}
		
		return cls;
	}

	private static void Native_RegisterCallback(string objName, string methodName)
	{
		// Arguments are packed into an object array, which CallStatic passes to the Java method in
		// order.
		GetJavaClass().CallStatic("registerCallback", new object[] { objName, methodName });
	}
	
	private static void Native_UnregisterCallback(string objName)
	{
		GetJavaClass().CallStatic("unregisterCallback", objName);
	}
	
	private static string Native_GetWifiSSID()
	{
		return GetJavaClass().CallStatic<string>("getWifiSSID");
	}
	
	private static void Native_OpenWifiSetting()
	{
		GetJavaClass().CallStatic("openWifiSetting");
	}
	
	private static string Native_GetStorageDirectory()
	{
		return GetJavaClass().CallStatic<string>("getExternalStorageDirectory");
	}
	
	private static void Native_ShowDialog(string title, string message, string cancelTitle, string otherTitle)
	{
		GetJavaClass().CallStatic("showDialog", new object[] { title, message, cancelTitle, otherTitle });
	}
	
	private static void Native_ExportImage(string filePath)
	{
		GetJavaClass().CallStatic("exportImage", filePath);
	}
	
	private static string Native_GetMaxCpuFreq()
	{
		return GetJavaClass().CallStatic<string>("getMaxCpuFreq");
	}
	
	private static string Native_GetVideoThumbnail(string videoPath)
	{
		return GetJavaClass().CallStatic<string>("getVideoThumbnail", videoPath);
	}
	
	private static void Native_ScanMediaFile(string filePath)
	{
		GetJavaClass().CallStatic("scanMediaFile", filePath);
	}

	private static void Native_ConnectSSID (string ssid,string password,bool isWep)
	{
		GetJavaClass ().CallStatic ("connectSSID", new object[]{ssid, password, isWep});
	}

	private static void Native_disConnectWifi ()
	{
		GetJavaClass ().CallStatic ("disConnectWifi");
	}

	private static int Native_GetWifiRssi()
	{
		return GetJavaClass().CallStatic<int>("getWifiRssi");
	}

	private static int Native_GetWifiSpeed(){
		return GetJavaClass ().CallStatic<int> ("getWifiSpeed");
	}

	private static void Native_ExportVideo(string filePath){
		GetJavaClass().CallStatic("exportVideo", filePath);
	}

	private void OnEnable()
	{
		// Registration is keyed by the GameObject name, and OnDisable removes it by the same name,
		// so renaming the object while enabled breaks the pairing.
		Native_RegisterCallback(gameObject.name, "OnReceiveNativeNotification");
	}

	private void OnDisable()
	{
		Native_UnregisterCallback(gameObject.name);
	}

	public void OnReceiveNativeNotification(string json)
	{
		// Names that match none of the three constants are only logged; a dialog-click
		// notification needs args[0] to hold an integer string.
		NativeNotification msg = JsonUtility.FromJson<NativeNotification> (json);

		Debug.Log (msg.ToString());

		if (msg.name.Equals(NETWORK_STATE_CHANGED))
		{
			onNetWorkStateChanged.Invoke();
		}
		else if (msg.name.Equals(DIALOG_CLICK_INDEX))
		{
			onClickIndex.Invoke(int.Parse(msg.args[0]));
		}
		else if (msg.name.Equals(MOV_CONVERT_FINISHED))
		{
			onMovConvertFinished.Invoke();
		}
	}
	
	public string GetWifiSSID()
	{
		return Native_GetWifiSSID();
	}
	
	public void OpenWifiSetting()
	{
		Native_OpenWifiSetting();
	}
	
	public string GetStorageDirectory()
	{
		return Native_GetStorageDirectory();
	}
	
	/// <summary>
	/// When otherTitle is omitted it is passed to Java as null.
	/// </summary>
	public void ShowDialog(string title, string message, string cancelTitle, string otherTitle = null)
	{
		Native_ShowDialog(title, message, cancelTitle, otherTitle);
	}
	
	public void ExportImage(string filePath)
	{
		Native_ExportImage(filePath);
	}

	public void ExportVideo(string filePath){
		Native_ExportVideo (filePath);
	}

	public string GetVideoThumbnail(string path)
	{
		return Native_GetVideoThumbnail(path);
	}

	public int GetWifiRssi ()
	{
		return Native_GetWifiRssi ();
	}


	public string GetMaxCpuFreq()
	{
		return Native_GetMaxCpuFreq ();
	}
	
	public void ScanMediaFile(string filePath)
	{
		Native_ScanMediaFile(filePath);
	}
	public void ConnectSSID (string ssid , string password, bool isWep)
	{
		Native_ConnectSSID (ssid, password, isWep);
	}

	public void DisConnectWifi ()
	{
		Native_disConnectWifi ();
	}

	public int GetWifiSpeed(){
		return Native_GetWifiSpeed ();
	}


}
