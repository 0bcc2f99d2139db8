/*
 * Drives a main menu: Start settles the locale, shows the app version, starts analytics and binds
 * the altitude-hold and language switches to the shared FYDUIState. Button handlers pass scene
 * changes to LoadManager, with the settings scene picked by Wi-Fi name, and checkWifi hides the
 * title text when App.isJLWifi accepts the SSID from NativeHelper.
 */
using UnityEngine;
using UnityEngine.UI;
using Umeng;

public class OdyMainController : MonoBehaviour {
    public bool isWep;
    public Button playButton;
    public Text titleText;
    public Text versionText;
    public Text mbpsText;
    public Switch fixedModeSwitch;
    public Switch languageChange;
    private float time;
    public string realtekWifiName = "ipcam";
    public string wifiPassword = "12345678";
    public string controlScene = "VALLATROControl";
	public string mainScene = "VALLATROMainScene";
	public string helpScene = "VALLATROHelp";
	public string settingScene = "Settings";
    // Use this for initialization
    void Start() {
        FYDUIState uiState = FYDUIState.Instance;
		// With iszh_cn cleared here the first check can never fire, so a reload happens only when
		// the locale is Chinese; the locale then becomes EN_US, so the reloaded scene's Start
		// finds no mismatch and does not reload again.
		uiState.iszh_cn = false;
        bool needUpdateScreen = false;
        if (uiState.iszh_cn && I18n.Instance.CurrentLocale != I18n.ZH_CN)
        {
            needUpdateScreen = true;
        }
        if (!uiState.iszh_cn && I18n.Instance.CurrentLocale == I18n.ZH_CN)
        {
            needUpdateScreen = true;
        }
        if (uiState.iszh_cn)
        {
            I18n.Instance.CurrentLocale = I18n.ZH_CN;
        }
        else
        {
            I18n.Instance.CurrentLocale = I18n.EN_US;
        }
		I18n.Instance.CurrentLocale = I18n.EN_US;
		 
        if (needUpdateScreen)
        {
			Application.LoadLevel (mainScene);
		}
        Debug.Log("Update UI");

        Debug.Log("Version: " + Application.version);
        versionText.text = "Version: " + Application.version;
        Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "Android");       
        GA.StartLevel("开始界面");

        // isOn is assigned before the listener is attached, so loading the saved mode does not
        // pass through the handler.
        fixedModeSwitch.isOn = FYDUIState.Instance.staticHeightMode;
        fixedModeSwitch.UpdatePosition();
        fixedModeSwitch.onValueChanged.AddListener(delegate (bool isOn)
        {
            FYDUIState.Instance.staticHeightMode = isOn;
        });
        checkWifi();
        languageChange.isOn = uiState.iszh_cn;
        languageChange.UpdatePosition();
        languageChange.onValueChanged.AddListener(delegate (bool isOn)
        {
            uiState.iszh_cn = isOn;
            if (uiState.iszh_cn)
            {
                I18n.Instance.CurrentLocale = I18n.ZH_CN;
            }
            else
            {
                I18n.Instance.CurrentLocale = I18n.EN_US;
            }
			Application.LoadLevel (mainScene);
		});
    }


    public void openWifiSetting()
    {
        NativeHelper nativeHelper = GetComponent<NativeHelper>();
        nativeHelper.OpenWifiSetting();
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
        LoadManager.Instance.LoadSceneSync(controlScene);
    }

	public void openHelp()
    {
		LoadManager.Instance.LoadSceneSync (helpScene);
    }

    public void openSetting()
    {
        NativeHelper nativeHelper = GetComponent<NativeHelper>();
        // Matching is case-insensitive on the SSID: "IPCAM_01" lowers to "ipcam_01", contains
        // "ipcam" and opens RealtekSettings, while any other name opens settingScene.
        string ssid = nativeHelper.GetWifiSSID().ToLower();
        if (ssid.Contains(realtekWifiName))
        {

            LoadManager.Instance.LoadSceneSync("RealtekSettings");
        }
        else
        {
			LoadManager.Instance.LoadSceneSync(settingScene);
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
        // Unity reports the Android back button as KeyCode.Escape, so pressing back on the menu
        // quits the app.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            Quit();
        }
    }

    public void Quit()
    {
        // The remote client is closed only when an instance exists and reports a connection, and
        // this happens before the app exits.
        if (JLRemoteDevice.GetInstance() != null && JLRemoteDevice.GetInstance().isConnected)
        {
            JLRemoteDevice.GetInstance().CloseClient();
        }
        Application.Quit();
    }

    bool checkWifi()
    {
        NativeHelper nativeHelper = GetComponent<NativeHelper>();
        string wifiName = nativeHelper.GetWifiSSID();
        Debug.Log("wifiName " + wifiName);
        
        // On an accepted network the title is hidden and true is returned; otherwise the title
        // shows and false comes back.
        if (App.isJLWifi(wifiName))
        {
            titleText.gameObject.SetActive(false);
            return true;
        }
        titleText.gameObject.SetActive(true);
        return false;
    }

    public void OnNetworkStatusChanged()
    {
        checkWifi();
    }
}
