/*
 * Runs a main menu whose Start makes the locale match the stored iszh_cn preference, reloading
 * RadioMainScene once if they differed. It then shows the version, starts analytics and binds the
 * altitude-hold and language switches to FYDUIState. Button handlers open fixed scenes through
 * LoadManager and choose the settings scene by Wi-Fi name. checkWifi shows or hides the title text
 * depending on whether App.isJLWifi accepts the current SSID.
 */
using UnityEngine;
using UnityEngine.UI;
using Umeng;

public class RadioMainController : MonoBehaviour {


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
    // Use this for initialization

    void Start()
    {
        FYDUIState uiState = FYDUIState.Instance;
        bool needUpdateScreen = false;
        // A reload is needed only when preference and locale disagree; for example, iszh_cn true
        // with locale EN_US triggers one reload, and because the locale is set to ZH_CN first, the
        // next Start sees a match and stops.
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
        if (needUpdateScreen)
        {
            Application.LoadLevel("RadioMainScene");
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
        // Changing language stores the choice, sets the matching locale and reloads RadioMainScene
        // so the menu is rebuilt under that locale.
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
            Application.LoadLevel("RadioMainScene");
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
        LoadManager.Instance.LoadSceneSync("RadioControl");
    }

    public void openHelp()
    {
        LoadManager.Instance.LoadSceneSync("RadioHelp");
    }
    public void openSetting()
    {
        NativeHelper nativeHelper = GetComponent<NativeHelper>();
        // For example, SSID "IPCam-7" lowers to "ipcam-7", contains realtekWifiName and opens
        // RealtekSettings; other networks open Settings.
        string ssid = nativeHelper.GetWifiSSID().ToLower();
        if (ssid.Contains(realtekWifiName))
        {

            LoadManager.Instance.LoadSceneSync("RealtekSettings");
        }
        else
        {
            LoadManager.Instance.LoadSceneSync("Settings");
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
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            Quit();
        }
    }

    public void Quit()
    {
        // The client is closed only if an instance exists and is connected, then the app exits
        // either way.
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
        // The title is shown whenever the SSID is rejected and hidden when it is accepted, so each
        // check leaves it in step with the current network.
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

    /// <summary>
    /// Called on network changes; only the title update from checkWifi matters here, because its
    /// boolean result is ignored.
    /// </summary>
    public void OnNetworkStatusChanged()
    {
        checkWifi();
    }
}
