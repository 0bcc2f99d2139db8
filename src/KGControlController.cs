/*
 * Drives the flight-control screen: on enable it reads the current Wi-Fi SSID, picks a hardware
 * type from it, builds the matching device, protocol controller and live-view objects, connects,
 * and wires each UI button to forward clicks to that controller. The protocolController field is
 * the shared hub: SwitchHardware replaces it and hands it the scene's buttons, joysticks, seekbars
 * and data client, and the button listeners read it at click time. Network-change callbacks and
 * regained focus rerun detection and reconnect. The "hide_control" PlayerPrefs flag keeps whether
 * the control overlay is hidden, and a five-second coroutine fades the top bar and border while it
 * is.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Needs a NativeHelper on the same GameObject, which OnEnable, OnDisable and OnNetworkStateChanged
/// fetch with GetComponent.
/// </summary>
public class KGControlController : MonoBehaviour {

    /// <summary>
    /// Backing cache for the remoteDevice property; null until first read.
    /// </summary>
    private JLRemoteDevice _remoteDevice;
    private NativeHelper nativeHelper;
    public CanvasGroup controlWrapper;

    public GameObject wifiWarnnigDialog;

    private bool wifiDialogShown = false;

    public Button showHideButton;
    public Sprite showSprite;
    public Sprite hideSprite;

    public CanvasGroup topBarGroup;
    public CanvasGroup borderGroup;
    /// <summary>
    /// Handle of the latest ScheduleHideViews run, kept so OnTouchedMain can cancel a pending fade;
    /// each new run overwrites it.
    /// </summary>
    public Coroutine hideCoroutine;
    public string controlScene = "Control";

    /// <summary>
    /// SSID prefix that DetectHardware compares case-insensitively to recognise Realtek hardware;
    /// also copied to the Realtek controller.
    /// </summary>
    public string realtekWifiName = "rtl8721csm";

    public Transform background;
    public GameObject jieLiDeviceObj;
    public GameObject jieLiProtocolObj;
    public GameObject jieLiRTViewObj;

    /// <summary>
    /// Copied to the JieLi controller when SwitchHardware builds it.
    /// </summary>
    public bool isDefaultVGA = true;

    public GameObject realtekDeviceObj;
    public GameObject realtekprotocolObj;
    public GameObject realtekRTViewObj;

    public Joystick leftJoystick;
    public Joystick rightJoystick;

    public Button previewButton;
    public Button photoButton;
    public Button recordButton;
    public Text usedTimeText;
    public GameObject recodingGroup;
    public Text fpsText;

    public Button takeOffButton;
    public Button landButton;
    public Button turnOutButton;
    public Button stopButton;
    public Text delayText;
    public Button staticHeightButton;
    public Button gravityButton;
    public Button speedButton;

    public Button moreButton;
    public GameObject moreMenuGroup;

    public Button revButton;
    public Button vrButton;
    public Button noHeadButton;
    public Button gyroscopeButton;
    public Button simulatorButton;
    public Button sizeModeButton;
    public Button voiceButton;
    public Button drawingButton;
    public Text speechText;
    public Button returnButton;

    public Seekbar AILSeekbar;
    public Seekbar ELESeekbar;
    public Seekbar RUDDSeekbar;
    public GameObject gasJoystickGroup;
    public GameObject dirJoystickGroup;

    public UILineRenderer uiLineRenderer;

    public Image littleDrone;

    public Text unityFPSText;

    /// <summary>
    /// Frames counted since the last readout, paired with times, the level time of that readout;
    /// Update uses both for the FPS label.
    /// </summary>
    public int frames;
    public float times;

    public CustomDataClient dataClient;

    /// <summary>
    /// Fetches the JieLi singleton on first use and caches it; while GetInstance keeps returning
    /// null, each read asks again.
    /// </summary>
    private JLRemoteDevice remoteDevice {
        get {
            if (_remoteDevice == null) {
                _remoteDevice = JLRemoteDevice.GetInstance();
            }

            return _remoteDevice;
        }
    }

    /// <summary>
    /// Current hardware-specific controller; null until SwitchHardware first builds one, which is
    /// why every click handler checks it.
    /// </summary>
    private ProtocolController protocolController;

    void Awake() {
        if (!App.showDebugView) {
            unityFPSText.gameObject.SetActive(false);
            fpsText.gameObject.SetActive(false);
        }
    }

    public Text consoleText;

    void Start() {
        // Keeps the screen from dimming for as long as the control session runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Umeng.GA.StartLevel("控制界面");
    }

    public NotificationCenter.Observer observer;

    void OnEnable() {
        // Appends each "Message" notification as a new console line; the payload is cast to
        // string, so a payload of another type throws InvalidCastException.
        NotificationCenter.Instance.AddObserver("Message", (eventName, data) => {
            consoleText.text += (string)data + "\n";
        });


        // Must be set before DetectHardware, which reads the SSID through it.
        nativeHelper = GetComponent<NativeHelper>();
        nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);

        HideWifiWarnningDialog();
        HardwardType hardwardType = DetectHardware();
        // Unknown hardware still gets a JieLi controller so the click handlers have a target,
        // while Connect(Unknown) matches neither of its branches and does nothing.
        SwitchHardware(hardwardType == HardwardType.Realtek ? hardwardType : HardwardType.JieLi);
        Connect(hardwardType);

        // GetInt returns 0 for a key never saved, so the overlay starts visible by default; 1
        // means hidden, and then the top bar fades after five seconds.
        int hide = PlayerPrefs.GetInt("hide_control");
        Debug.Log("hide = " + hide);
        if (hide == 1) {
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            showHideButton.GetComponentInChildren<Text>().text = "Off";
            hideCoroutine = StartCoroutine(ScheduleHideViews());
        } else {
            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";
        }

        moreMenuGroup.SetActive(false);

        // Each listener reads protocolController when clicked, not when registered, so after
        // SwitchHardware replaces it the same listener reaches the new controller.
        photoButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.OnPhotoClick(photoButton);
            }
        });

        recordButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.OnRecordClick(recordButton);
            }
        });

        takeOffButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.TakeOff();
            }
        });

        landButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.Land();
            }
        });

        turnOutButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.TurnOut();
            }
        });

        stopButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.Stop();
            }
        });

        staticHeightButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.OnStaticHeightClick(staticHeightButton);
            }
        });

        gravityButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.OnGravityClick(gravityButton);
            }
        });

        moreButton.onClick.AddListener(() => {
            if (moreMenuGroup.activeSelf) {
                moreMenuGroup.SetActive(false);
            } else {
                moreMenuGroup.SetActive(true);
            }
        });

        revButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.OnRevButtonClick(revButton);
            }
        });

        vrButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.OnVRButtonClick(vrButton);
            }
        });

        noHeadButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.OnNoHeadButtonClick(noHeadButton);
            }
        });

        gyroscopeButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.OnGyroscopeButtonClick(gyroscopeButton);
            }
        });

        speedButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.OnSpeedButtonClick(speedButton);
            }
        });

        sizeModeButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.OnSizeModeButtonClick(sizeModeButton);
            }
        });



        drawingButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.OnDrawingModeButtonClick(drawingButton);
            }
        });
        
        voiceButton.onClick.AddListener(() => {
            if (protocolController != null) {
                protocolController.OnVoiceButtonClick(voiceButton);
            }
        });

        // The return button may be unassigned, so it is wired only when present; OnDisable checks
        // the same way.
        if (returnButton) {
            returnButton.onClick.AddListener(() => {
                if (protocolController != null) {
                    protocolController.OnReturnBackButtonClick(returnButton);
                }
            });
        }

    }

    void OnDisable() {
        NotificationCenter.Instance.RemoveObserver("Message");


        // Clears every listener on the event and buttons, including any added by other components,
        // not only those from OnEnable; enabling again adds them back.
        GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
        foreach (Button button in new Button[] { photoButton, recordButton, takeOffButton, landButton, turnOutButton, stopButton, staticHeightButton,
            gravityButton, moreButton, revButton, vrButton, noHeadButton, gyroscopeButton, speedButton,
            sizeModeButton, drawingButton, voiceButton }) {
            button.onClick.RemoveAllListeners();
        }
        if (returnButton) {
            returnButton.onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// On regaining focus, re-reads the SSID so App.hardware is current and reconnects for a known
    /// type; SwitchHardware is not called here, so the existing controller stays in place.
    /// </summary>
    void OnApplicationFocus(bool focus) {
        Debug.Log("OnApplicationFocus " + focus);

        if (focus) {
            DetectHardware();
            if (App.hardware != HardwardType.Unknown) {
                Connect(App.hardware);
            }
        }

    }

    /// <summary>
    /// Shows frames per second once at least one second of level time has passed; for example, 58
    /// frames between times 3.0 and 4.02 display "Unity FPS: 58", then the count resets and times
    /// becomes 4.02.
    /// </summary>
    void Update() {
        if (App.showDebugView) {
            frames++;
            if (Time.timeSinceLevelLoad - times >= 1.0f) {
                unityFPSText.text = "Unity FPS: " + frames;
                frames = 0;
                times = Time.timeSinceLevelLoad;
            }
        }
    }

    private bool isJLWifi(string wifiName) {
        return App.isJLWifi(wifiName);
    }

    /// <summary>
    /// Classifies the current SSID, stores the result in App.hardware and returns it. A name
    /// App.isJLWifi accepts gives JieLi; otherwise a case-insensitive prefix match, e.g.
    /// "RTL8721CSM_01" against the default prefix, gives Realtek; anything else gives Unknown.
    /// </summary>
    private HardwardType DetectHardware() {

        // currentWifiName is updated on every call, while preWifiName is set only for recognised
        // networks, so it holds the last device SSID seen.
        App.currentWifiName = nativeHelper.GetWifiSSID();

        string wifiName = nativeHelper.GetWifiSSID();


        Debug.Log("wifi name: " + wifiName);

        if (isJLWifi(wifiName)) {
            Debug.Log("杰理的wifi");
            App.hardware = HardwardType.JieLi;
            App.preWifiName = nativeHelper.GetWifiSSID();
        } else if (wifiName.ToLower().StartsWith(realtekWifiName.ToLower())) {
            Debug.Log("Realtek的wifi");
            App.hardware = HardwardType.Realtek;
            App.preWifiName = nativeHelper.GetWifiSSID();
        } else {
            Debug.Log("未知wifi ");

            // Leaving a JieLi network marks that device disconnected, so a later Connect(JieLi)
            // calls CreateClient again.
            if (App.hardware == HardwardType.JieLi) {
                remoteDevice.isConnected = false;
            }
            App.hardware = HardwardType.Unknown;


        }

        return App.hardware;
    }

    /// <summary>
    /// Makes the scene match the given type: destroys the other type's device, creates this type's
    /// device if absent, and builds a new controller and live view unless one of this type is
    /// already current. Called with an existing type, it only reassigns the shared UI references;
    /// Unknown changes nothing but that reassignment.
    /// </summary>
    private void SwitchHardware(HardwardType type) {
        if (type == HardwardType.JieLi) {

            if (RealtekRemoteDevice.GetInstance() != null) {
                RealtekRemoteDevice.GetInstance().Destroy();
            }

            if (JLRemoteDevice.GetInstance() == null) {
                Instantiate(jieLiDeviceObj);
            }

            // The type test is false for null, so the first call always builds a controller.
            if (!(protocolController is KG_SYSAREN_Controller)) {
                Realtek_SYSAREN_Controller realtekController = this.protocolController as Realtek_SYSAREN_Controller;
                if (realtekController != null) {
                    Destroy(realtekController.rtPlayControl.gameObject);
                    Destroy(realtekController.gameObject);
                    // Resumes the data client that the Realtek path pauses.
                    dataClient.pause = false;
                }
                GameObject protocolObj = Instantiate(jieLiProtocolObj);
                KG_SYSAREN_Controller jlController = protocolObj.GetComponent<KG_SYSAREN_Controller>();
                jlController.leftJoystick = leftJoystick;
                jlController.rightJoystick = rightJoystick;

                jlController.recodingGroup = recodingGroup;

                jlController.controlScene = this.controlScene;
                jlController.isDefaultVGA = isDefaultVGA;

                protocolController = jlController;

                GameObject rtViewObj = Instantiate(jieLiRTViewObj);
                // The live view is placed under background; zero offsets below put its edges on
                // its anchors, and the scale reset undoes the local scale change SetParent makes
                // to keep world scale.
                rtViewObj.transform.SetParent(background);

                RectTransform rt = rtViewObj.GetComponent<RectTransform>();
                rt.offsetMin = new Vector2(0, 0);
                rt.offsetMax = new Vector2(0, 0);
                rt.localScale = new Vector3(1, 1, 1);

                jlController.rtPlayControl = rtViewObj.GetComponent<JLRTPlayControl>();
                jlController.rtPlayControl.fpsText = fpsText;

                usedTimeText.gameObject.SetActive(false);
                delayText.gameObject.SetActive(false);


                // The controller's pause state follows the saved hide flag, the same rule
                // OnHideControlButtonClick applies when toggling.
                int hide = PlayerPrefs.GetInt("hide_control");
                if (hide == 1) {
                    jlController.pause = true;
                } else {
                    jlController.pause = false;
                }
            }
        }
        else if (type == HardwardType.Realtek) {

            if (JLRemoteDevice.GetInstance() != null) {
                JLRemoteDevice.GetInstance().Destroy();
            }

            if (RealtekRemoteDevice.GetInstance() == null) {

                Instantiate(realtekDeviceObj);
            }

            // As in the JieLi branch, a null controller fails the type test and a controller is
            // built.
            if (!(protocolController is Realtek_SYSAREN_Controller)) {
                KG_SYSAREN_Controller jieLiController = this.protocolController as KG_SYSAREN_Controller;
                if (jieLiController != null) {
                    Destroy(jieLiController.rtPlayControl.gameObject);
                    Destroy(jieLiController.gameObject);
                    // Destroy takes effect after the current frame's updates, so this write still
                    // reaches the object; the data client stays paused while Realtek is active.
                    jieLiController.pause = true;
                    dataClient.pause = true;
                }

                GameObject protocolObj = Instantiate(realtekprotocolObj);
                Realtek_SYSAREN_Controller realtekController = protocolObj.GetComponent<Realtek_SYSAREN_Controller>();
                realtekController.leftJoystick = leftJoystick;
                realtekController.rightJoystick = rightJoystick;
                
                realtekController.recodingGroup = recodingGroup;
                realtekController.usedTimeText = usedTimeText;
                realtekController.realtekWifiName = realtekWifiName;


                protocolController = realtekController;

                GameObject rtViewObj = Instantiate(realtekRTViewObj);
                rtViewObj.transform.SetParent(background);

                RectTransform rt = rtViewObj.GetComponent<RectTransform>();
                rt.offsetMin = new Vector2(0, 0);
                rt.offsetMax = new Vector2(0, 0);
                rt.localScale =new Vector3(1,1,1);

                realtekController.rtPlayControl = rtViewObj.GetComponent<RealtekRTPlayControl>();
                realtekController.rtPlayControl.fpsText = fpsText;
                realtekController.rtPlayControl.delayText = delayText;
            }
        }

        // Runs after either branch and also when nothing was rebuilt, so the current controller
        // always holds the shared widgets; type-specific fields such as usedTimeText and delayText
        // are set in the branches above.
        if (protocolController != null) {
            protocolController.recordButton = recordButton;
            protocolController.showHideButton = showHideButton;
            protocolController.landButton = landButton;
            protocolController.takeOffButton = takeOffButton;
            protocolController.turnOutButton = turnOutButton;
            protocolController.stopButton = stopButton;

            protocolController.revButton = revButton;
            protocolController.vrButton = vrButton;
            protocolController.noHeadButton = noHeadButton;
            protocolController.gyroscopeButton = gyroscopeButton;
            protocolController.speedButton = speedButton;
            protocolController.gravityButton = gravityButton;
            protocolController.staticHeightButton = staticHeightButton;
            protocolController.sizeModeButton = sizeModeButton;
            protocolController.voiceButton = voiceButton;
            protocolController.drawingButton = drawingButton;
            
            protocolController.speechText = speechText;

            protocolController.AILSeekbar = AILSeekbar;
            protocolController.ELESeekbar = ELESeekbar;
            protocolController.RUDDSeekbar = RUDDSeekbar;

            protocolController.gasJoystickGroup = gasJoystickGroup;
            protocolController.dirJoystickGroup = dirJoystickGroup;
            protocolController.uiLineRenderer = uiLineRenderer;

            protocolController.littleDrone = littleDrone;
            protocolController.dataClient = dataClient;
            protocolController.returnButton = returnButton;
        }


    }

    /// <summary>
    /// For JieLi, creates a client only when the device is not yet connected; for Realtek, sends
    /// the time to the device and logs the callback's error, or its message when the error is
    /// empty. Unknown does nothing.
    /// </summary>
    private void Connect(HardwardType type) {

        if (type == HardwardType.JieLi) {
            if (!remoteDevice.isConnected) {
                remoteDevice.CreateClient();

                if (wifiDialogShown) {
                    HideWifiWarnningDialog();
                }

            }
        }
        else if (type == HardwardType.Realtek) {

            if (wifiDialogShown) {
                HideWifiWarnningDialog();
            }

            if (RealtekRemoteDevice.GetInstance() != null) {
                RealtekRemoteDevice.GetInstance().SetTime((error, msg) => {
                    if (!string.IsNullOrEmpty(error)) {
                        Debug.LogError(error);
                    } else {
                        Debug.Log("设置时间:" + msg);
                    }
                });
            }
        }
    }

    public void ShowWifiWarnningDialog() {
    }

    public void HideWifiWarnningDialog() {
    }

    /// <summary>
    /// Listener on NativeHelper's network-change event: an unknown network brings up the warning,
    /// while a known one rebuilds the controller if the type changed and then connects.
    /// </summary>
    public void OnNetworkStateChanged() {
        string ssidName = GetComponent<NativeHelper>().GetWifiSSID();

        Debug.Log("当前SSID " + ssidName);


        HardwardType hardwardType = DetectHardware();

        if (hardwardType == HardwardType.Unknown) {

            if (!wifiDialogShown) {
                ShowWifiWarnningDialog();
            }
        } else {
            SwitchHardware(hardwardType);
            Connect(hardwardType);
        }

    }

    public void OpenMediaBrowserScene() {
        LoadManager.Instance.LoadSceneSync("MediaBrowser");
    }

    public void OnBack() {
        LoadManager.Instance.Back(false);
    }

    public void OpenSimulatorScene() {
        LoadManager.Instance.LoadScene("Simulator");
    }

    /// <summary>
    /// Picks the settings scene for the detected hardware; Unknown falls back to the same scene as
    /// JieLi.
    /// </summary>
    public void OpenSetting() {
        if (App.hardware == HardwardType.JieLi) {
            Application.LoadLevel("Settings");
        }
        else if (App.hardware == HardwardType.Realtek) {
            Application.LoadLevel("RealtekSettings");
        }
        else {
            Application.LoadLevel("Settings");
        }
    }

    /// <summary>
    /// Flips the saved flag and applies it: hiding deactivates the overlay, starts the top-bar fade
    /// and pauses a JieLi controller, showing does the reverse. The controller is then told the new
    /// state, read back from PlayerPrefs.
    /// </summary>
    public void OnHideControlButtonClick() {

        int hide = PlayerPrefs.GetInt("hide_control");

        if (hide == 1) {
            PlayerPrefs.SetInt("hide_control", 0);

            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";

            if(protocolController is KG_SYSAREN_Controller) {
                KG_SYSAREN_Controller jlController = protocolController as KG_SYSAREN_Controller;
                jlController.pause = false;
            }

        } else {
            PlayerPrefs.SetInt("hide_control", 1);

            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);

            // The handle is kept so a touch on the main area can cancel this pending fade.
            hideCoroutine = StartCoroutine(ScheduleHideViews());

            showHideButton.GetComponentInChildren<Text>().text = "Off";

            if(protocolController is KG_SYSAREN_Controller) {
                KG_SYSAREN_Controller jlController = protocolController as KG_SYSAREN_Controller;
                jlController.pause = true;
            }
        }

        if (protocolController != null) {
            protocolController.OnControlWrapperHide(PlayerPrefs.GetInt("hide_control") == 1);
        }
    }

    /// <summary>
    /// Acts only while the overlay is hidden, so with the overlay visible the top bar and border
    /// stay shown; top-bar buttons are disabled so faded buttons cannot be tapped.
    /// </summary>
    public void HideViews() {
        if (!controlWrapper.gameObject.activeSelf) {
            topBarGroup.alpha = 0f;
            borderGroup.alpha = 0f;
            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (Button button in buttons) {
                button.interactable = false;
            }
        }

    }

    /// <summary>
    /// Restores the top bar while the overlay is hidden; in VR mode the show/hide button stays
    /// disabled, so the overlay cannot be brought back until VR mode ends.
    /// </summary>
    public void ShowViews() {
        if (!controlWrapper.gameObject.activeSelf) {
            topBarGroup.alpha = 1f;
            borderGroup.alpha = 1f;

            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (Button button in buttons) {
                if(button == showHideButton && protocolController != null && protocolController.vrMode) {
                    button.interactable = false;
                } else {
                    button.interactable = true;
                }
            }
        }
    }

    /// <summary>
    /// Waits five seconds, then fades the bars; HideViews itself does nothing if the overlay became
    /// visible meanwhile.
    /// </summary>
    public IEnumerator ScheduleHideViews() {
        yield return new WaitForSeconds(5f);
        HideViews();
    }

    /// <summary>
    /// Cancels any pending fade, then toggles the top bar by its alpha, which only HideViews sets
    /// to 0. No new fade is scheduled here, so bars shown by a touch stay until the next touch.
    /// </summary>
    public void OnTouchedMain() {
        Debug.Log("OnTouchedMain");
        if (hideCoroutine != null) {
            StopCoroutine(hideCoroutine);
        }

        if (topBarGroup.alpha == 0f) {
            ShowViews();
        } else {
            HideViews();
        }
    }

}
