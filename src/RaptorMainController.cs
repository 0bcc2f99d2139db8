/*
 * Runs a main menu whose first Start in the process forces English and reloads mainScene, using
 * the static g_isFirstInit so this happens only once. Each Start then shows the version, starts
 * analytics and ties the altitude-hold and language switches to FYDUIState. Button handlers open
 * scenes through LoadManager and pick the settings scene by Wi-Fi name. checkWifi shows the title
 * text only when the device is off an accepted network.
 */
using UnityEngine;
using UnityEngine.UI;
using Umeng;

public class RaptorMainController: MonoBehaviour {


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

    /// <summary>
    /// Because it is static, it keeps its value across scene reloads and later menu visits; once
    /// set, it stays true for the rest of the process.
    /// </summary>
    public static bool g_isFirstInit = false;

    // Use this for initialization

    void Start()
    {
        FYDUIState uiState = FYDUIState.Instance;
        // After the reload the flag is already true, so this branch runs once and later Starts
        // keep whatever language the user picked.
        if (!g_isFirstInit)
        {
            g_isFirstInit = true;

            uiState.iszh_cn = false;
            I18n.Instance.CurrentLocale = I18n.EN_US;
            Application.LoadLevel(mainScene);
        }
        Debug.Log("Update UI");
   
        Debug.Log("Version: " + Application.version);
        versionText.text = "Version: " + Application.version;
        Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "Android");
        GA.StartLevel("开始界面");

        fixedModeSwitch.isOn = FYDUIState.Instance.staticHeightMode;
        fixedModeSwitch.UpdatePosition();
        fixedModeSwitch.onValueChanged.AddListener(delegate (bool isOn)
        {
            FYDUIState.Instance.staticHeightMode = isOn;
        });
        checkWifi();
        languageChange.isOn = uiState.iszh_cn;
        languageChange.UpdatePosition();
        // The handler writes the choice to FYDUIState and the locale, then reloads mainScene;
        // g_isFirstInit is already set by then, so the reloaded Start skips the English reset.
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
			Application.LoadLevel(mainScene);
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
		LoadManager.Instance.LoadSceneSync(helpScene);
    }

    public void openSetting()
    {
        NativeHelper nativeHelper = GetComponent<NativeHelper>();
        string ssid = nativeHelper.GetWifiSSID().ToLower();
        // This is a case-insensitive substring test: any SSID containing "ipcam", such as
        // "IPCAM_A1", leads to RealtekSettings.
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
        // The Android back button arrives as KeyCode.Escape and exits the app from the menu.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            Quit();
        }
    }

    public void Quit()
    {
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
        // A true result hides the title and a false result shows it, keeping the title in step
        // with the current network.
        if (App.isJLWifi(wifiName))
        {
            titleText.gameObject.SetActive(false);
            return true;
        }
        else
        {
            titleText.gameObject.SetActive(true);
            return false;
        }
    }

    public void OnNetworkStatusChanged()
    {
        checkWifi();
    }
}
