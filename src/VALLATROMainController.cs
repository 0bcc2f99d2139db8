/*
 * Runs a main menu whose language comes from the shared FYDUIState flag, with a switch to change
 * it, and whose scene names are inspector fields. Start syncs I18n to that flag, reloading
 * mainScene when they differ. It then sets up the version text, analytics, the fixed-height switch
 * and the Wi-Fi banner. The handlers open scenes, recheck the Wi-Fi or quit.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class VALLATROMainController : MonoBehaviour
{
	public bool isWep = false;

	public Button playButton;
	public Text titleText;
	public Text versionText;
	public Text mbpsText;
	public string realtekWifiName = "ipcam";
	public string wifiPassword = "12345678";
	public Switch fixedModeSwitch;
	public Switch languageChange;

	private float time = 0.0f;


	public string controlScene = "VALLATROControl";
	public string mainScene = "VALLATROMainScene";
	public string helpScene = "VALLATROHelp";
	public string settingScene = "Settings";
	
	// Start is called before the first frame update
	void Start()
	{
		FYDUIState uiState = FYDUIState.Instance;
		bool needReload = false;
		// A reload is needed when the flag and the current locale disagree. For example, iszh_cn
		// true with EN_US set marks a reload and the locale becomes ZH_CN. On the reloaded Start
		// both match, so no further reload happens.
		if (uiState.iszh_cn && I18n.Instance.CurrentLocale != I18n.ZH_CN) {
			needReload = true;
		}

		if (!uiState.iszh_cn && I18n.Instance.CurrentLocale == I18n.ZH_CN) {
			needReload = true;
		}

		if (uiState.iszh_cn) {
			I18n.Instance.CurrentLocale = I18n.ZH_CN;
		} else {
			I18n.Instance.CurrentLocale = I18n.EN_US;
		}

		if (needReload)
			Application.LoadLevel(mainScene);		

		Debug.Log("Update UI");

		Debug.Log("Version: " + Application.version);
		versionText.text = "Version: " + Application.version;

		Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY","Android");
		Umeng.GA.StartLevel ("开始界面");

		fixedModeSwitch.isOn = FYDUIState.Instance.staticHeightMode;
		fixedModeSwitch.UpdatePosition();
		fixedModeSwitch.onValueChanged.AddListener(delegate(bool isOn){
			FYDUIState.Instance.staticHeightMode = isOn;
		});


		checkWifi();

		
			
		// The language switch shows iszh_cn. Toggling it stores the new flag, sets the locale and
		// reloads mainScene, whose Start then finds the flag and locale in agreement.
		languageChange.isOn = uiState.iszh_cn;
		languageChange.UpdatePosition();
		languageChange.onValueChanged.AddListener(delegate(bool isOn){
			uiState.iszh_cn = isOn;
			if (uiState.iszh_cn) {
				I18n.Instance.CurrentLocale = I18n.ZH_CN;
			} else {
				I18n.Instance.CurrentLocale = I18n.EN_US;
			}
			Application.LoadLevel(mainScene);
		});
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
		LoadManager.Instance.LoadSceneSync(controlScene);
	}
	
	public void openHelp() {
		LoadManager.Instance.LoadSceneSync(helpScene);
	}
	
	public void openSetting(){
		string ssid = GetComponent<NativeHelper>().GetWifiSSID().ToLower();
		// The lowercased SSID is matched against realtekWifiName as given, so only a lowercase
		// name can match; other networks open settingScene.
		if (ssid.Contains (realtekWifiName)) {
			LoadManager.Instance.LoadSceneSync ("RealtekSettings");
		}else{
			LoadManager.Instance.LoadSceneSync (settingScene);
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
	
	/// <summary>
	/// Closes the JLRemoteDevice client first, only when an instance exists and is connected, then
	/// exits; the Android back key in Update exits without this step.
	/// </summary>
	public void Quit() {
		if (JLRemoteDevice.GetInstance () != null &&JLRemoteDevice.GetInstance ().isConnected) {
			JLRemoteDevice.GetInstance ().CloseClient ();
		}
		
		Application.Quit ();
	}
	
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
