using UnityEngine;
using UnityEngine.UI;

public class HDMainController : MonoBehaviour
{
    public string realtekWifiName = "ipcam";
    public string wifiPassword = "YOUR_WIFI_PASSWORD";
    public bool isWep;
    public Button playButton;
    public Text titleText;
    public Text versionText;
    public Text mbpsText;
    public Switch fixedModeSwitch;
    public Button languageButton;
    FYDUIState uiState;
    public Image enterBg;
    private float time;
    
    private void Start ()
	{

		bool updateLocale = false;
		uiState = FYDUIState.Instance;
		if (uiState.iszh_cn && I18n.Instance.CurrentLocale != I18n.ZH_CN) {
			updateLocale = true;
		}
		if (!uiState.iszh_cn && I18n.Instance.CurrentLocale == I18n.ZH_CN) {
			updateLocale = true;
		}
		
		if (uiState.iszh_cn) {
			I18n.Instance.CurrentLocale = I18n.ZH_CN;
		} else {
			I18n.Instance.CurrentLocale = I18n.EN_US;
		}

		if (updateLocale) {
			Application.LoadLevel ("HDMainScene");
		}
		Debug.Log ("Update UI");
		
		Debug.Log ("Version: " + Application.version);

		versionText.text = "Version: " + Application.version;
		
		Umeng.Analytics.StartWithAppKeyAndChannelId ("YOUR_UMENG_APP_KEY", "Android");
		Umeng.GA.StartLevel ("开始界面");

		fixedModeSwitch.isOn = FYDUIState.Instance.staticHeightMode;

		fixedModeSwitch.UpdatePosition ();
		fixedModeSwitch.onValueChanged.AddListener ((bool isOn) => {
			FYDUIState.Instance.staticHeightMode = isOn;	
		});


		checkWifi ();
	}
	public void openWifiSetting() {
		GetComponent<NativeHelper> ().OpenWifiSetting ();
	}
	public void openSimulator () {
		LoadManager.Instance.LoadScene ("Simulator");
	}
	public void openMedia ()
    {
        LoadManager.Instance.LoadSceneSync ("MediaBrowser");
    }

    public void play ()
    {
		enterBg.gameObject.SetActive (true);
    }
	public void openHelp () {
		LoadManager.Instance.LoadSceneSync ("HDHelp");
	}
	public void openSetting() {
		string ssid = GetComponent<NativeHelper> ().GetWifiSSID ().ToLower ();
		if (ssid.Contains (realtekWifiName)) {
			LoadManager.Instance.LoadSceneSync ("RealtekSettings");
		} else {
			LoadManager.Instance.LoadSceneSync ("Settings");
		}
	}

	void OnApplicationFocus(bool focus) {
		Debug.Log ("NotRightWifiController OnApplicationFocus " + focus);
		if(focus) {
		}
	}

	void Update ()
    {
		#if UNITY_ANDROID
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyDown (KeyCode.Escape)) {
				Quit ();
			}
		}
		#endif
	}

	public void Quit ()
	{
		if (JLRemoteDevice.GetInstance () != null && JLRemoteDevice.GetInstance ().isConnected) {
			JLRemoteDevice.GetInstance ().CloseClient ();
		}
		Application.Quit ();
	}

	bool checkWifi ()
	{
		string ssid = GetComponent<NativeHelper> ().GetWifiSSID ();
		Debug.Log ("wifiName " + ssid);
		if (App.isJLWifi (ssid)) {
			titleText.gameObject.SetActive (false);
            return true;
		} else {
			titleText.gameObject.SetActive (true);
            return false;
        }
    }

    public void OnNetworkStatusChanged ()
    {
        checkWifi ();
    }

    public void OnLanguageButtonTouch()
	{
		if (uiState.iszh_cn) {
			uiState.iszh_cn = false;
		} else {
			uiState.iszh_cn = true;
		}
		
		if (uiState.iszh_cn) {
			I18n.Instance.CurrentLocale = I18n.ZH_CN;
		} else {
			I18n.Instance.CurrentLocale = I18n.EN_US;
		}
		Application.LoadLevel ("HDMainScene");
	}
	
	public void OnReturnButtonTouch()
	{
		enterBg.gameObject.SetActive (false);
	}
	
	public void OnMode1ButtonTouch()
	{
		FYDUIState.Instance.staticHeightMode = false;
		LoadManager.Instance.LoadSceneSync ("HDControl"); 	
	}
	
	public void OnMode2ButtonTouch()
	{
		FYDUIState.Instance.staticHeightMode = true;
		LoadManager.Instance.LoadSceneSync ("HDControl"); 
	}

}
