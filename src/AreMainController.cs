/*
 * Drives the start screen: on the first Start in a process it forces the PLK locale and reloads
 * the main scene, then fills the version label, starts analytics and binds two switches to shared
 * UI state. The fixed-height switch writes into the FYDUIState singleton, and the language switch
 * swaps the I18n locale and reloads the main scene so texts are looked up again. Button handlers
 * open scenes through LoadManager, settings picks a scene by the Wi‑Fi name, and Escape on Android
 * closes a connected remote device before quitting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;

public class AREMainController : MonoBehaviour {

	public bool isWep;

	public static bool g_isFirstInit = false;

	public string realtekWifiName = "ipcam";
	public string wifiPassword = "YOUR_WIFI_PASSWORD";

	public string controlScene = "VALLATROControl";
	public string mainScene = "VALLATROMainScene";
	public string helpScene = "VALLATROHelp";
	public string settingScene = "Settings";

	public Button playButton;
	public Text titleText;
	public Text versionText;
	public Text mbpsText;

	public Switch fixedModeSwitch;
	public Switch languageChange;

	float time;

	void Start () { 

		FYDUIState uiState = FYDUIState.Instance;
		// The static flag survives scene reloads, so this branch runs once per process; LoadScene
		// takes effect on a later frame, so the rest of Start still runs on this instance.
		if (!g_isFirstInit) {
			g_isFirstInit = true;
			uiState.isPLK = true;
			I18n.Instance.CurrentLocale = I18n.PLK;
			SceneManager.LoadScene (mainScene);
		}

		Debug.Log ("Update UI");
		Debug.Log ("Version: " + Application.version);

		versionText.text = I18n.Instance.s("Version") + UnityEngine.Application.version;
		Umeng.Analytics.StartWithAppKeyAndChannelId ("YOUR_UMENG_APP_KEY", "Android");
		Umeng.GA.StartLevel("开始界面");

		fixedModeSwitch.isOn = FYDUIState.Instance.staticHeightMode;
		fixedModeSwitch.UpdatePosition ();
		fixedModeSwitch.onValueChanged.AddListener((isOn) => {
			FYDUIState.Instance.staticHeightMode = isOn;
		});

		checkWifi ();

		languageChange.isOn = uiState.isPLK;
		languageChange.UpdatePosition ();
		languageChange.onValueChanged.AddListener ((isOn) => {
			uiState.isPLK = isOn;
			if (uiState.isPLK) {
				I18n.Instance.CurrentLocale = I18n.PLK;
			}else{
				I18n.Instance.CurrentLocale = I18n.EN_US;
			}
			SceneManager.LoadScene (mainScene);
		});

	}
	public void openWifiSetting(){
		GetComponent<NativeHelper>().OpenWifiSetting();
	}
	public void openSimulator(){
		LoadManager.Instance.LoadScene ("Simulator");
	}
	public void openMedia(){
		LoadManager.Instance.LoadSceneSync("MediaBrowser");
	}
	public void play()
	{
		LoadManager.Instance.LoadSceneSync(controlScene);
	}
	public void openHelp()
	{
		LoadManager.Instance.LoadSceneSync(helpScene);
	}

	public void openSetting()
	{
		// The SSID is lowercased before the match, so realtekWifiName must be lowercase:
		// "IPCAM_01" becomes "ipcam_01", contains "ipcam", and opens RealtekSettings.
		string wifiName = GetComponent<NativeHelper>().GetWifiSSID().ToLower();;
		if (wifiName.Contains (realtekWifiName)) {
			LoadManager.Instance.LoadSceneSync ("RealtekSettings");
		} else {
			LoadManager.Instance.LoadSceneSync (settingScene);
		}
	}

	void OnApplicationFocus(bool focus)
	{
		Debug.Log("NotRightWifiController OnApplicationFocus " + focus);
	}

	// Update is called once per frame
	void Update () {

		if ((Application.platform == RuntimePlatform.Android) )
		{  
			if (Input.GetKeyDown (KeyCode.Escape)) {
				Quit ();
			}
		}  
	}
	public void Quit(){
		// Closes the client only when a remote device instance exists and reports a connection.
		if (JLRemoteDevice.GetInstance () != null && JLRemoteDevice.GetInstance ().isConnected){
			JLRemoteDevice.GetInstance().CloseClient();
		}
			
		Application.Quit ();
	}

	bool checkWifi(){
		
		string wifiName = GetComponent<NativeHelper>().GetWifiSSID();;
		Debug.Log("wifiName " + wifiName);
		// The title label is hidden on a recognised network and shown otherwise; the callers here
		// ignore the returned flag.
		if (App.isJLWifi (wifiName)) {
			titleText.gameObject.SetActive(false);
			return true;
		} else {
			titleText.gameObject.SetActive (true);
		}
		return false;
	}

	public void OnNetworkStatusChanged(){
		checkWifi ();
	}
}
