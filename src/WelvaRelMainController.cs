/*
 * Start screen. It makes the active locale match the saved Chinese/English choice and reloads the
 * scene when the two differ. It starts analytics and binds the altitude-hold and language switches
 * to the shared FYDUIState. It shows titleText when the SSID is not a JieLi network, offers
 * navigation to the other scenes, and quits on the Android back key.
 */
using UnityEngine;
using UnityEngine.UI;

public class WelvaRelMainController : MonoBehaviour
{
    public bool isWep = false;
    public Button playButton;
    public Text titleText;
    public Text versionText;

    public Text mbpsText;

    public Switch fixedModeSwitch;

    public Switch languageChange;

    public string realtekWifiName = "ipcam";
    public string wifiPassword = "12345678";
    float time = 0f;

    void Start()
    {
        FYDUIState uiState = FYDUIState.Instance;
        bool needChangeUI = false;
        // needChangeUI is set when the saved choice and the current locale disagree, e.g. iszh_cn
        // is true while the locale is EN_US.
        if (uiState.iszh_cn && I18n.Instance.CurrentLocale != I18n.ZH_CN)
        {
            needChangeUI = true;
        }
        if (!uiState.iszh_cn && I18n.Instance.CurrentLocale == I18n.ZH_CN)
        {
            needChangeUI = true;
        }

        if (uiState.iszh_cn)
        {
            I18n.Instance.CurrentLocale = I18n.ZH_CN;
        }
        else
        {
            I18n.Instance.CurrentLocale = I18n.EN_US;
        }
        // The reload happens only on a mismatch; on the reloaded scene the locale already matches,
        // so Start does not reload again.
        if (needChangeUI)
            Application.LoadLevel("WelvarelMainScene");
        Debug.Log("Update UI");
        Debug.Log("Version: " + Application.version);
        versionText.text = "Version: " + Application.version;
        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "Android");
        Umeng.GA.StartLevel("开始界面");

        fixedModeSwitch.isOn = FYDUIState.Instance.staticHeightMode;
        fixedModeSwitch.UpdatePosition();
        fixedModeSwitch.onValueChanged.AddListener((isOn) =>
        {
            FYDUIState.Instance.staticHeightMode = isOn;
        });
        checkWifi();

        languageChange.isOn = uiState.iszh_cn;
        languageChange.UpdatePosition();
        // Changing the language saves the choice, sets the locale and reloads the scene so that
        // its texts use the new locale.
        languageChange.onValueChanged.AddListener((isOn) =>
        {
            uiState.iszh_cn = isOn;
            if(uiState.iszh_cn)
            {
                I18n.Instance.CurrentLocale = I18n.ZH_CN;
            }
            else
            {
                I18n.Instance.CurrentLocale = I18n.EN_US;
            }
            Application.LoadLevel("WelvarelMainScene");
        });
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
        LoadManager.Instance.LoadSceneSync("WelvaRelControl");
    }

    public void openHelp()
    {
        LoadManager.Instance.LoadSceneSync("WelvarelHelp");
    }

    public void openSetting()
    {
        // The SSID is lowercased and realtekWifiName is searched for anywhere in it, e.g.
        // "MyIPCam5" becomes "myipcam5", which contains "ipcam".
        string wifiName = GetComponent<NativeHelper>().GetWifiSSID().ToLower();
        if (wifiName.Contains(realtekWifiName))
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

    /// <summary>
    /// Closes a connected JieLi client before quitting.
    /// </summary>
    public void Quit()
    {
        if (JLRemoteDevice.GetInstance() != null && JLRemoteDevice.GetInstance().isConnected)
        {
            JLRemoteDevice.GetInstance().CloseClient();
        }
        Application.Quit();
    }

    /// <summary>
    /// Shows titleText only when the SSID is not a JieLi network, and returns whether it is one.
    /// </summary>
    bool checkWifi()
    {
        string wifiName = GetComponent<NativeHelper>().GetWifiSSID();
        Debug.Log("wifiName " + wifiName);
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
