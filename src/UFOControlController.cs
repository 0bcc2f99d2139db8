/*
 * Runs the flight-control screen for a remote drone. On enable it reads the current Wi-Fi SSID to
 * choose between two hardware families, JieLi and Realtek. It builds or swaps the matching device
 * object, protocol controller and live video view, then connects. The UI buttons are wired to
 * whichever protocolController is current, so each click reaches the active protocol. Network
 * changes and regained focus re-run detection. A saved "hide_control" preference, plus a
 * five-second coroutine and touch toggling, decide whether the on-screen controls and top bar are
 * visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UFOControlController : MonoBehaviour
{
    /// <summary>
    /// Passed only to the JieLi protocol controller when it is created in SwitchHardware.
    /// </summary>
    public string controlScene = "Control";
    public bool isDefaultVGA = true;

    /// <summary>
    /// Backing field for remoteDevice. It stays null until a lookup returns an instance; after that
    /// the first instance found is reused.
    /// </summary>
    private JLRemoteDevice _remoteDevice;
    private JLRemoteDevice remoteDevice
    {
        get
        {
            if (_remoteDevice == null)
            {
                _remoteDevice = JLRemoteDevice.GetInstance();
            }
            return _remoteDevice;
        }
    }

    private NativeHelper nativeHelper;

    public CanvasGroup controlWrapper;
    public GameObject wifiWarnnigDialog;
    private bool wifiDialogShown = false;
    public Button showHideButton;
    public Sprite showSprite;
    public Sprite hideSprite;
    public CanvasGroup topBarGroup;
    public CanvasGroup borderGroup;
    public Coroutine hideCoroutine;
    /// <summary>
    /// Case-insensitive SSID prefix that marks a network as Realtek hardware in DetectHardware.
    /// </summary>
    public string realtekWifiName;

    public Transform background;
    public GameObject jieLiDeviceObj;
    public GameObject jieLiProtocolObj;
    public GameObject jieLiRTViewObj;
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
    public Button lockButton;
    public Text speechText;
    public Button returnButton;//返回按钮
    public Seekbar AILSeekbar;
    public Seekbar ELESeekbar;
    public Seekbar RUDDSeekbar;

    public GameObject gasJoystickGroup;
    public GameObject dirJoystickGroup;
    public UILineRenderer uiLineRenderer;
    public Image littleDrone;

    public Text unityFPSText;
    /// <summary>
    /// Frame counter and the timestamp of the last FPS readout, used by Update to show frames per
    /// second.
    /// </summary>
    public int frames = 0;
    public float times = 0;

    public CustomDataClient dataClient;

    /// <summary>
    /// The active protocol controller, either JieLi or Realtek. SwitchHardware replaces it, and
    /// every button handler reads it at click time, so handlers added once keep working after a
    /// swap.
    /// </summary>
    private ProtocolController protocolController;

    public Text consoleText;

    public NotificationCenter.Observer observer;

    void Awake()
    {
        // Debug readouts are hidden unless the app-wide debug flag is set.
        if (!App.showDebugView)
        {
            unityFPSText.gameObject.SetActive(false);
            fpsText.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        // Keeps the screen awake while piloting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Umeng.GA.StartLevel("控制界面");
    }

    void OnEnable()
    {

        // Appends the data of each "Message" notification to the on-screen console as one line;
        // the data is cast to string.
        NotificationCenter.Instance.AddObserver("Message", (eventName, data) =>
        {

            consoleText.text += (string)data + "\n";
        });
         
        // Detection must run before wiring the UI. An unknown network still gets a JieLi setup so
        // protocolController exists. Connect ignores Unknown, so nothing connects until a known
        // SSID appears.
        nativeHelper = GetComponent<NativeHelper>();
        nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);
        HideWifiWarnningDialog();
        //Detect Hardware
        var hardware = DetectHardware();
        SwitchHardware(hardware == HardwardType.Realtek ? hardware : HardwardType.JieLi);
        
        //Connect Hardware
        Connect(hardware); 
         
        // GetInt returns 0 for a missing key, so the controls are shown by default. Value 1 hides
        // the control layer and schedules the top bar to fade after five seconds.
        var hide = PlayerPrefs.GetInt("hide_control");
        Debug.Log("hide = " + hide);
        if (hide == 1)
        {
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            showHideButton.GetComponentInChildren<Text>().text = "Off";
            hideCoroutine = StartCoroutine(ScheduleHideViews());
        }
        else
        {
            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";
        }

        moreMenuGroup.SetActive(false);

        // Each handler checks protocolController for null and forwards the button so the
        // controller can update that button's own look.
        photoButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnPhotoClick(photoButton);
            }
        });

        recordButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnRecordClick(recordButton);
            }
        });

        takeOffButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.TakeOff();
            }
        });

        landButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.Land();
            }
        });

        turnOutButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.TurnOut();
            }
        });

        stopButton.onClick.AddListener(() => {
            if (protocolController != null)
            {
                protocolController.Stop();
            }
        });

        staticHeightButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnStaticHeightClick(staticHeightButton);
            }
        });

        gravityButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnGravityClick(gravityButton);
            }
        });

        // The "more" menu is a plain local toggle and needs no protocol controller.
        moreButton.onClick.AddListener(() =>
        {
            if (moreMenuGroup.activeSelf)
            {
                moreMenuGroup.SetActive(false);
            }
            else
            {
                moreMenuGroup.SetActive(true);
            }
        });

        revButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnRevButtonClick(revButton);
            }
        });

        vrButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnVRButtonClick(vrButton);
            }
        });

        noHeadButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnNoHeadButtonClick(noHeadButton);
            }
        });

        gyroscopeButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnGyroscopeButtonClick(gyroscopeButton);
            }
        });

        speedButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnSpeedButtonClick(speedButton);
            }
        });

        sizeModeButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnSizeModeButtonClick(sizeModeButton);
            }
        });

        drawingButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnDrawingModeButtonClick(drawingButton);
            }
        });

        lockButton.onClick.AddListener(() =>
        {
            // Only the JieLi controller exposes a lock action. With a Realtek controller, or none,
            // the click does nothing.
            if (protocolController is UFO_SYSAREN_Controller)
            {
                ((UFO_SYSAREN_Controller)protocolController).OnLockButtonClick(lockButton);
            }
        });

        voiceButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnVoiceButtonClick(voiceButton);
            }
        });

        // returnButton is optional, so the handler is only added when it is assigned.
        if (returnButton)
        {
            returnButton.onClick.AddListener(() =>
            {
                if (protocolController != null)
                {
                    protocolController.OnReturnBackButtonClick(returnButton);
                }
            });
        }
    }

    void OnDisable()
    {
        // Undoes what OnEnable adds. Without this, each re-enable would stack duplicate click
        // handlers and observers. RemoveAllListeners clears only script-added listeners, not ones
        // set in the Inspector.
        NotificationCenter.Instance.RemoveObserver("Message");
        GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
        foreach (Button button in new Button[] { photoButton, recordButton, takeOffButton, landButton, turnOutButton, stopButton, staticHeightButton,
            gravityButton, moreButton, revButton, vrButton, noHeadButton, gyroscopeButton, speedButton,
            sizeModeButton, drawingButton, lockButton, voiceButton })
        {
            button.onClick.RemoveAllListeners();
        }
        if (returnButton)
        {
            returnButton.onClick.RemoveAllListeners();
        }
    }

    void OnApplicationFocus(bool focus)
    {
        Debug.Log("OnApplicationFocus " + focus);
        // On regaining focus the SSID may have changed, so hardware is re-detected and
        // reconnected. The controller is not swapped here; that happens in OnNetworkStateChanged.
        if (focus)
        {
            var hardware = DetectHardware();
            if (hardware != HardwardType.Unknown)
            {
                Connect(hardware);
            }
        }
    }

    void Update()
    {
        if (App.showDebugView)
        {
            //UnityFPS
            frames++;
            // Shows the number of frames counted since the last readout once at least one second
            // has passed. For example, 58 frames over 1.01 s shows "Unity FPS: 58", then the
            // counter restarts from the new timestamp.
            if (Time.timeSinceLevelLoad - times >= 1)
            {
                unityFPSText.text = "Unity FPS: " + frames;
                frames = 0;
                times = Time.timeSinceLevelLoad;
            }
        }
    }

    private bool isJLWifi(string wifiName)
    {
        return App.isJLWifi(wifiName);
    }

    /// <summary>
    /// Reads the SSID and classifies it. The JieLi test comes first, then a case-insensitive prefix
    /// match against realtekWifiName; for example, with "ufo", an SSID "UFO_7A" is Realtek. The
    /// result is also stored in App.hardware, and App.preWifiName is updated only for known
    /// networks.
    /// </summary>
    private HardwardType DetectHardware()
    {
        App.currentWifiName = nativeHelper.GetWifiSSID();
        var ssid = nativeHelper.GetWifiSSID();
        Debug.Log("wifi name: " + ssid);

        if (isJLWifi(ssid))
        {
            Debug.Log("杰理的wifi");
            App.hardware = HardwardType.JieLi;
            App.preWifiName = nativeHelper.GetWifiSSID();
        }
        else if (ssid.ToLower().StartsWith(realtekWifiName.ToLower()))
        {
            Debug.Log("Realtek的wifi");
            App.hardware = HardwardType.Realtek;
            App.preWifiName = nativeHelper.GetWifiSSID();
        }
        else
        {
            Debug.Log("未知wifi ");
            // On leaving a JieLi network, the device is marked disconnected. The next Connect then
            // builds a new client instead of assuming the old one is live.
            if (App.hardware == HardwardType.JieLi)
            {
                remoteDevice.isConnected = false;
            }
            App.hardware = HardwardType.Unknown;

        }

        return App.hardware;
    }

    /// <summary>
    /// Tears down the other family's device and builds this family's device if none exists. If the
    /// current controller is of the other type, it destroys that controller and its video view,
    /// then creates and wires a new one. Shared UI references are reassigned at the end whether or
    /// not a swap happened.
    /// </summary>
    private void SwitchHardware(HardwardType type)
    {
        if (type == HardwardType.JieLi)
        {
            //clean up last one
            if (RealtekRemoteDevice.GetInstance() != null)
            {
                RealtekRemoteDevice.GetInstance().Destroy();
            }

            if (JLRemoteDevice.GetInstance() == null)
            {
                Instantiate(jieLiDeviceObj);


            }

            // Skipped when a JieLi controller is already active, so repeated calls for the same
            // hardware do not duplicate controllers or views.
            if (!(protocolController is UFO_SYSAREN_Controller))
            {
                Realtek_SYSAREN_Controller realtekController = protocolController as Realtek_SYSAREN_Controller;
                if (realtekController != null)
                {
                    Destroy(realtekController.rtPlayControl.gameObject);
                    Destroy(realtekController.gameObject);
                    // Resumes the shared data client, which the Realtek branch pauses when it
                    // takes over.
                    dataClient.pause = false;
                }
                GameObject protocolObj = Instantiate(jieLiProtocolObj);

                UFO_SYSAREN_Controller jlController = protocolObj.GetComponent<UFO_SYSAREN_Controller>();
                jlController.leftJoystick = this.leftJoystick;
                jlController.rightJoystick = this.rightJoystick;
                jlController.recodingGroup = this.recodingGroup;
                jlController.controlScene = this.controlScene;
                jlController.isDefaultVGA = this.isDefaultVGA;
                protocolController = jlController;

                GameObject rtViewObj = Instantiate(jieLiRTViewObj);
                // Zero offsets under the background make the video view fill the parent's anchored
                // area, at unit scale.
                rtViewObj.transform.SetParent(background);
                var rt_rect = rtViewObj.GetComponent<RectTransform>();
                rt_rect.offsetMin = new Vector2(0, 0);
                rt_rect.offsetMax = new Vector2(0, 0);
                rt_rect.localScale = new Vector3(1, 1, 1);
                jlController.rtPlayControl = rtViewObj.GetComponent<JLRTPlayControl>();
                jlController.rtPlayControl.fpsText = fpsText;
                // The recording-time and delay readouts are only fed by the Realtek view, so they
                // are hidden for JieLi.
                usedTimeText.gameObject.SetActive(false);
                delayText.gameObject.SetActive(false);

                // A JieLi controller created while controls are hidden starts paused, matching
                // OnHideControlButtonClick.
                int hide = PlayerPrefs.GetInt("hide_control");
                if (hide == 1)
                {
                    jlController.pause = true;
                }
                else
                {
                    jlController.pause = false;
                }
            }

        }
        else if (type == HardwardType.Realtek)
        {
            if (JLRemoteDevice.GetInstance() != null)
            {
                JLRemoteDevice.GetInstance().Destroy();
            }

            if (RealtekRemoteDevice.GetInstance() == null)
            {
                //create remoteDevice object
                Instantiate(realtekDeviceObj);

            }

            if (!(protocolController is Realtek_SYSAREN_Controller))
            {
                UFO_SYSAREN_Controller jieLiController = protocolController as UFO_SYSAREN_Controller;
                if (jieLiController != null)
                {
                    Destroy(jieLiController.rtPlayControl.gameObject);
                    Destroy(jieLiController.gameObject);
                    // Unity defers Destroy to the end of the frame, so these pause flags still
                    // reach the live components this frame. The data client stays paused while
                    // Realtek is active.
                    jieLiController.pause = true;
                    dataClient.pause = true;
                }
                GameObject protocolObj = Instantiate(realtekprotocolObj);

                Realtek_SYSAREN_Controller realtekController = protocolObj.GetComponent<Realtek_SYSAREN_Controller>();
                realtekController.leftJoystick = this.leftJoystick;
                realtekController.rightJoystick = this.rightJoystick;
                realtekController.recodingGroup = this.recodingGroup;
                realtekController.usedTimeText = this.usedTimeText;
                realtekController.realtekWifiName = this.realtekWifiName;
                protocolController = realtekController;

                //create ui object
               var rtViewObj = Instantiate(realtekRTViewObj);
                rtViewObj.transform.SetParent(background);
                var rt_rect = rtViewObj.GetComponent<RectTransform>();
                rt_rect.offsetMin = new Vector2(0, 0);
                rt_rect.offsetMax = new Vector2(0, 0);
                rt_rect.localScale = new Vector3(1, 1, 1);
                realtekController.rtPlayControl = rtViewObj.GetComponent<RealtekRTPlayControl>();
                realtekController.rtPlayControl.fpsText = this.fpsText;
                realtekController.rtPlayControl.delayText = this.delayText;
            }
        }

        // Both controller types share these UI references, so they are assigned in one place after
        // any swap.
        if (protocolController != null)
        {
            protocolController.recordButton = this.recordButton;
            protocolController.showHideButton = this.showHideButton;
            protocolController.landButton = this.landButton;
            protocolController.takeOffButton = this.takeOffButton;
            protocolController.turnOutButton = this.turnOutButton;
            protocolController.stopButton = this.stopButton;
            protocolController.revButton = this.revButton;
            protocolController.vrButton = this.vrButton;
            protocolController.noHeadButton = this.noHeadButton;
            protocolController.gyroscopeButton = this.gyroscopeButton;
            protocolController.speedButton = this.speedButton;
            protocolController.gravityButton = this.gravityButton;
            protocolController.staticHeightButton = this.staticHeightButton;
            protocolController.sizeModeButton = this.sizeModeButton;
            protocolController.voiceButton = this.voiceButton;
            protocolController.drawingButton = this.drawingButton;
            protocolController.speechText = this.speechText;
            protocolController.AILSeekbar = this.AILSeekbar;
            protocolController.ELESeekbar = this.ELESeekbar;
            protocolController.RUDDSeekbar = this.RUDDSeekbar;
            protocolController.gasJoystickGroup = this.gasJoystickGroup;
            protocolController.dirJoystickGroup = this.dirJoystickGroup;
            protocolController.uiLineRenderer = this.uiLineRenderer;
            protocolController.littleDrone = this.littleDrone;
            protocolController.dataClient = this.dataClient;
            protocolController.returnButton = this.returnButton;
            if (protocolController is UFO_SYSAREN_Controller)
            {
                ((UFO_SYSAREN_Controller)protocolController).lockButton = this.lockButton;
            }
        }
    }

    /// <summary>
    /// JieLi creates a client only when the device reports it is not connected. Realtek needs no
    /// client step here and sends a time-setting request, logging the error or the reply message.
    /// </summary>
    private void Connect(HardwardType type)
    {
        if (type == HardwardType.JieLi)
        {
            if (!remoteDevice.isConnected)
            {
                remoteDevice.CreateClient();
                // Calls HideWifiWarnningDialog only if the warning is flagged as shown.
                if (wifiDialogShown)
                {
                    HideWifiWarnningDialog();
                }
            }
        }
        else if (type == HardwardType.Realtek)
        {
            if (wifiDialogShown)
            {
                HideWifiWarnningDialog();
            }

            if (RealtekRemoteDevice.GetInstance() != null)
            {
                RealtekRemoteDevice.GetInstance().SetTime((error, msg) =>
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        Debug.LogError(error);
                    }
                    else
                    {
                        Debug.Log("设置时间:" + msg);
                    }
                });
            }

        }
    }

    public void ShowWifiWarnningDialog()
    {
    }

    public void HideWifiWarnningDialog()
    {
    }

    /// <summary>
    /// Called by NativeHelper when the network changes. An unknown network requests the warning
    /// dialog and keeps the current controller. A known one swaps hardware before connecting,
    /// because Connect's Realtek path needs the device instance SwitchHardware creates.
    /// </summary>
    public void OnNetworkStateChanged()
    {
        string wifiName = GetComponent<NativeHelper>().GetWifiSSID();
        Debug.Log("当前SSID " + wifiName);
        var hardware = DetectHardware();
        if (hardware == HardwardType.Unknown)
        {
            if (!wifiDialogShown)
            {
                ShowWifiWarnningDialog();
            }
        }
        else
        {
            SwitchHardware(hardware);
            Connect(hardware);
        }
    }

    public void OpenMediaBrowserScene()
    {
        LoadManager.Instance.LoadSceneSync("MediaBrowser");
    }

    public void OnBack()
    {
        LoadManager.Instance.Back(false);
    }

    public void OpenSimulatorScene()
    {
        LoadManager.Instance.LoadScene("Simulator");
    }

    /// <summary>
    /// Opens the settings scene for the detected hardware. Unknown hardware falls back to the JieLi
    /// settings scene.
    /// </summary>
    public void OpenSetting()
    {
        if (App.hardware == HardwardType.JieLi)
        {
            Application.LoadLevel("Settings");
        }
        else if (App.hardware == HardwardType.Realtek)
        {
            Application.LoadLevel("RealtekSettings");
        }
        else
        {
            Application.LoadLevel("Settings");
        }
    }

    /// <summary>
    /// Toggles the saved "hide_control" flag between 0 and 1 and applies it. Hiding sets the
    /// control layer's alpha to 0, deactivates it, schedules the top bar fade and pauses a JieLi
    /// controller; showing reverses this. The controller is then told the new state, read back from
    /// PlayerPrefs.
    /// </summary>
    public void OnHideControlButtonClick()
    {
        int hide = PlayerPrefs.GetInt("hide_control");

        if (hide == 1)
        {
            PlayerPrefs.SetInt("hide_control", 0);

            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";
            if (protocolController is UFO_SYSAREN_Controller)
            {
                var jlController = (UFO_SYSAREN_Controller)protocolController;
                jlController.pause = false;
            }
        }
        else
        {
            PlayerPrefs.SetInt("hide_control", 1);

            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            hideCoroutine = StartCoroutine(ScheduleHideViews());
            showHideButton.GetComponentInChildren<Text>().text = "Off";
            if (protocolController is UFO_SYSAREN_Controller)
            {
                var jlController = (UFO_SYSAREN_Controller)protocolController;
                jlController.pause = true;
            }
        }

        if (protocolController != null)
        {
            protocolController.OnControlWrapperHide(PlayerPrefs.GetInt("hide_control") == 1);
        }
    }

    /// <summary>
    /// Acts only while the control layer is inactive, so the top bar never fades while the controls
    /// themselves are visible. Buttons are made non-interactable so invisible ones cannot be
    /// tapped.
    /// </summary>
    public void HideViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 0;
            borderGroup.alpha = 0;

            var buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (var button in buttons)
            {
                button.interactable = false;
            }
        }
    }

    /// <summary>
    /// Restores the top bar under the same inactive-controls condition. The show/hide button stays
    /// disabled in VR mode, so controls cannot be toggled back on from there.
    /// </summary>
    public void ShowViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 1;
            borderGroup.alpha = 1;

            var buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (var button in buttons)
            {
                if (button == this.showHideButton && protocolController != null && protocolController.vrMode)
                {
                    button.interactable = false;
                }
                else
                {
                    button.interactable = true;
                }
            }

        }
    }

    /// <summary>
    /// Used by OnEnable and OnHideControlButtonClick to fade the top bar five seconds after
    /// controls are hidden; HideViews still checks the control layer at that moment.
    /// </summary>
    public IEnumerator ScheduleHideViews()
    {
        yield return new WaitForSeconds(5);
        HideViews();
    }

    /// <summary>
    /// A touch cancels any pending fade, then toggles the top bar using its current alpha. While
    /// controls are visible neither call changes anything, because both views check the control
    /// layer first.
    /// </summary>
    public void OnTouchedMain()
    {
        Debug.Log("OnTouchedMain");
        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
        }
        if (topBarGroup.alpha == 0)
        {
            ShowViews();
        }
        else
        {
            HideViews();
        }
    }
}
