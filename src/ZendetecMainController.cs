/*
 * Drives the start screen: on start it sets the locale to Spanish, shows the app version, starts
 * analytics and checks the current Wi-Fi SSID. If the SSID is not a recognised drone network, it
 * makes titleText visible. Its public methods are UI entry points that load the control, media,
 * help, simulator or settings scenes. The settings scene is picked by SSID. The network check runs
 * again whenever OnNetworkStatusChanged is called.
 */
using UnityEngine;
using System;

public class ZendetecMainController : MonoBehaviour
{
	public bool isWep = false;

	public UnityEngine.UI.Button playButton;
	public UnityEngine.UI.Text titleText;
	public UnityEngine.UI.Text versionText;
	public UnityEngine.UI.Text mbpsText;
	public Switch fixedModeSwitch;

	float time;

	public string realtekWifiName = "ipcam";
	public string wifiPassword = "12345678";

	void Start()
	{
		I18n.Instance.CurrentLocale = I18n.ES;
		Debug.Log("Update UI");
		Debug.Log("Version: " + Application.version);
		versionText.text = "Version: " + Application.version;

		Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "Android");
		Umeng.GA.StartLevel("开始界面");

		checkWifi();
	}

	public void openWifiSetting()
	{
		GetComponent<NativeHelper>().OpenWifiSetting();
	}

	public void openSimulator()
	{
		LoadManager.Instance.LoadScene("Simulator");
	}

	public void openMedia()
	{
		LoadManager.Instance.LoadSceneSync("MediaBrowser");
	}



	public void play()
	{
		LoadManager.Instance.LoadSceneSync("ZendetecControl");
	}

	public void openHelp()
	{
		LoadManager.Instance.LoadSceneSync("ZendetecHelp");
	}

	public void openSetting()
	{
		// Only the SSID is lowered before the substring test, so "IPCam_01" becomes "ipcam_01" and
		// opens the Realtek settings. Any SSID that does not contain realtekWifiName opens the
		// other settings scene.
		string wifiName = GetComponent<NativeHelper>().GetWifiSSID().ToLower() ;
		if(wifiName.Contains(realtekWifiName)){
			LoadManager.Instance.LoadSceneSync("RealtekSettings");
		}else{
			LoadManager.Instance.LoadSceneSync("WoolSetting");
		}
	}

	void OnApplicationFocus(bool focus)
	{
		Debug.Log("NotRightWifiController OnApplicationFocus " + focus);
		if (focus)
		{
		}
	}

	void Update()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Quit();
			}
		}
	}

	public void Quit()
	{
		// The device client is closed only when an instance exists and reports connected, so
		// quitting with no device never touches it.
		if (JLRemoteDevice.GetInstance () != null && JLRemoteDevice.GetInstance ().isConnected) {
			JLRemoteDevice.GetInstance ().CloseClient ();
		}
		Application.Quit ();
	}

	/// <summary>
	/// Returns true and hides titleText for a network App.isJLWifi accepts. Otherwise it makes
	/// titleText visible.
	/// </summary>
	bool checkWifi()
	{
		string wifiName = GetComponent<NativeHelper>().GetWifiSSID();
		Debug.Log("wifiName " + wifiName);
		if (App.isJLWifi(wifiName))
		{
			titleText.gameObject.SetActive (false);
			return true;
		} else {
			titleText.gameObject.SetActive (true);
		}
		return false;
	}

	public void OnNetworkStatusChanged()
	{
		checkWifi();
	}
}
