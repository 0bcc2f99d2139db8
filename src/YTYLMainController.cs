/*
 * Runs the car app's main menu. On start it shows the version, begins analytics, ties the
 * fixed-height switch to the shared FYDUIState flag, and shows or hides the title text based on
 * the current Wi-Fi SSID. The button handlers load other scenes through LoadManager, and
 * OnNetworkStatusChanged reruns the same SSID check.
 */
using UnityEngine;
using UnityEngine.UI;

public class YTYLMainController : MonoBehaviour {

	public Button playButton;
	public Text titleText;
	public Text versionText;
	public Text mbpsText;
	public Switch fixedModeSwitch;
	private float time;
	public string realtekWifiName = "ipcam";
	public string wifiPassword = "12345678";
	
	void Start () {
		Debug.Log("Update UI");

        Debug.Log("Version: " + Application.version);
        versionText.text = "Version: " + Application.version;
        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "Android");
        Umeng.GA.StartLevel("开始界面");

        // The switch takes the stored flag before the listener is attached, so this first
        // assignment is not written back; UpdatePosition redraws the knob to match.
        fixedModeSwitch.isOn = FYDUIState.Instance.staticHeightMode;
        fixedModeSwitch.UpdatePosition();
        fixedModeSwitch.onValueChanged.AddListener((bool isOn) => {
            FYDUIState.Instance.staticHeightMode = isOn;
        });

        checkWifi ();
	}

	
	public void openWifiSetting() {
		GetComponent<NativeHelper> ().OpenWifiSetting ();
	}

	public void openSimulator() {
		LoadManager.Instance.LoadScene ("Simulator");
	}

	public void openMedia() {
		LoadManager.Instance.LoadSceneSync ("MediaBrowser");
	}

	public void play()
    {
        LoadManager.Instance.LoadSceneSync("YTYLControl");
    }

	public void openHelp() {
        LoadManager.Instance.LoadSceneSync("YTYLHelp");
    }

	public void openSetting(){
		// Only the SSID is lowercased, so realtekWifiName must be lowercase to match; "IPCam_01"
		// becomes "ipcam_01", contains "ipcam", and opens RealtekSettings.
		string SSID = GetComponent<NativeHelper> ().GetWifiSSID().ToLower();

        if (SSID.Contains(realtekWifiName))
        {
            LoadManager.Instance.LoadSceneSync("RealtekSettings");
        }
        else
        {
            LoadManager.Instance.LoadSceneSync("Settings");
        }
    }

    void OnApplicationFocus(bool focus) {
        Debug.Log("NotRightWifiController OnApplicationFocus " + focus); 

        if (focus) {
        }
    }

	
	// Update is called once per frame
	void Update () {
		if (Application.platform == RuntimePlatform.Android) {
			// Escape is the Android back key; it quits through Quit, which first disconnects the
			// device.
			if (Input.GetKeyDown (KeyCode.Escape)) {
				Quit ();
			}
		}
	}   

	public void Quit() {
        if(JLRemoteDevice.GetInstance() != null && JLRemoteDevice.GetInstance().isConnected) {
            JLRemoteDevice.GetInstance().CloseClient();
        }

        Application.Quit ();
	}

	private bool checkWifi() {
		string wifiName = GetComponent<NativeHelper> ().GetWifiSSID ();
		Debug.Log ("wifiName " + wifiName);

		// titleText acts as the warning, hidden when App.isJLWifi accepts the SSID and shown
		// otherwise.
		if (App.isJLWifi(wifiName)) {
			titleText.gameObject.SetActive (false);
			return true;
		} else {
			titleText.gameObject.SetActive (true);
		}

		return false;
	}

	static UnityEngine.Events.UnityAction<bool> amr;
	public bool isWep;

    public void OnNetworkStatusChanged() {
        checkWifi();
    }
}
