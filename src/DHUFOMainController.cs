/*
 * Runs the main menu. On start it picks Chinese or English from the system language, starts
 * analytics, binds the fixed-height switch to shared state and checks the Wi-Fi. Button handlers
 * load scenes through LoadManager, and Quit closes the device link before exiting. The Wi-Fi check
 * runs again whenever OnNetworkStatusChanged is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DHUFOMainController : MonoBehaviour {
	public bool isWep = false;

	public Button playButton;
	public Text titleText;
	public Text versionText;
	public Text mbpsText;
	public string realtekWifiName = "ipcam";
	public string wifiPassword = "12345678";
	public Switch fixedModeSwitch;

	private float time = 0.0f;

	/// <summary>
	/// Static, so it survives scene loads: only the first Start in a run loads DHUFOMainScene
	/// below, and every later Start skips it.
	/// </summary>
	private static bool isFirstEnter = false;

	void Start () {
		Debug.Log("Update UI");

		Debug.Log("Version: " + Application.version);
		versionText.text = "Version: " + Application.version;

		if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional) {
			I18n.Instance.CurrentLocale = I18n.ZH_CN;
		} else {
			I18n.Instance.CurrentLocale = I18n.EN_US;
		}

		if (!isFirstEnter) {
			Application.LoadLevel("DHUFOMainScene");
			isFirstEnter = true;
		}

		Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY","Android");
		Umeng.GA.StartLevel ("开始界面");

		// The switch is set from FYDUIState before the listener is added, and the listener writes
		// each change back, so the mode lives in the shared singleton across scenes.
		fixedModeSwitch.isOn = FYDUIState.Instance.staticHeightMode;
		fixedModeSwitch.UpdatePosition();
		fixedModeSwitch.onValueChanged.AddListener(delegate(bool isOn){
			FYDUIState.Instance.staticHeightMode = isOn;
		});


		checkWifi();
	}

	public void openWifiSetting(){
		GetComponent<NativeHelper>().OpenWifiSetting();
	}

	public void openSimulator() {
		LoadManager.Instance.LoadScene("Simulator");
	}

	public void openMedia() {
		LoadManager.Instance.LoadSceneSync("MediaBrowser");
	}

	public void play(){
		LoadManager.Instance.LoadSceneSync("DHUFOControl");
	}

	public void openHelp() {
		LoadManager.Instance.LoadSceneSync("DHUFOHelp");
	}

	public void openSetting(){
		// The SSID is lowercased but realtekWifiName is not, so the name must be lowercase to
		// match; for example IPCam_01 becomes ipcam_01 and opens RealtekSettings.
		string ssid = GetComponent<NativeHelper>().GetWifiSSID().ToLower();
		if (ssid.Contains (realtekWifiName)) {
			LoadManager.Instance.LoadSceneSync ("RealtekSettings");
		}else{
			LoadManager.Instance.LoadSceneSync ("Settings");
		}
	}

	void OnApplicationFocus(bool focus)
	{
		Debug.Log("NotRightWifiController OnApplicationFocus "+focus);
		if(focus){
			
		}
	}

	void Update() {
		if (Application.platform == RuntimePlatform.Android) { 
			if (Input.GetKeyDown (KeyCode.Escape)) {
				// 如果用户按下了返回键
				Quit();
			}    
		}
	}

	public void Quit() {
		if (JLRemoteDevice.GetInstance () != null &&JLRemoteDevice.GetInstance ().isConnected) {
			JLRemoteDevice.GetInstance ().CloseClient ();
		}

		Application.Quit ();
	}

	/// <summary>
	/// Shows titleText when App.isJLWifi rejects the current SSID and hides it otherwise; callers
	/// here ignore the returned result.
	/// </summary>
	private bool checkWifi() {
		string wifiName = GetComponent<NativeHelper> ().GetWifiSSID ();
		Debug.Log ("wifiName " + wifiName);
		if (App.isJLWifi (wifiName)) {
			titleText.gameObject.SetActive (false);
			return true;
		}
		titleText.gameObject.SetActive (true);
		return false;
	}

	public void OnNetworkStatusChanged() {
		checkWifi ();
	}
}
