/*
 * Drives the flight-control screen. On enable it reads the current Wi-Fi SSID to classify the
 * chipset, sets up a remote device, a protocol controller and a live view, and passes this
 * screen's buttons, joysticks, seekbars and labels to that controller. Every control button
 * forwards its click to the shared protocolController, and a click does nothing while that field
 * is still null. Network changes and regaining app focus run detection and connection again. A
 * saved "hide_control" preference decides whether the control overlay is shown; while it is
 * hidden, the top bar and border fade after five seconds and a tap toggles them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WelvaRelControlController : MonoBehaviour
{
    /// <summary>
    /// Backing field for remoteDevice, filled on first access.
    /// </summary>
    JLRemoteDevice _remoteDevice;
    /// <summary>
    /// Returns the JLRemoteDevice singleton and caches it once a lookup returns non-null; while
    /// GetInstance returns null, each access looks it up again.
    /// </summary>
    JLRemoteDevice remoteDevice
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

    /// <summary>
    /// Assigned in OnEnable before the first DetectHardware call, which reads the SSID through it.
    /// </summary>
    NativeHelper nativeHelper;

    public CanvasGroup controlWrapper;

    public GameObject wifiWarnnigDialog;

    /// <summary>
    /// Checked before the Wi-Fi warning dialog is shown or hidden.
    /// </summary>
    bool wifiDialogShown = false;

    public Button showHideButton;

    public Sprite showSprite;

    public Sprite hideSprite;

    public CanvasGroup topBarGroup;

    public CanvasGroup borderGroup;

    /// <summary>
    /// Handle to the pending ScheduleHideViews run, kept so that OnTouchedMain can cancel it.
    /// </summary>
    public Coroutine hideCoroutine;

    /// <summary>
    /// DetectHardware lowercases this value and the SSID, and uses it as an SSID prefix to
    /// recognise a Realtek network.
    /// </summary>
    public string realtekWifiName;

    /// <summary>
    /// Parent for the live-view object that SwitchHardware instantiates.
    /// </summary>
    public Transform background;

    /// <summary>
    /// The six prefabs below give, for each chipset, the remote device, the protocol controller and
    /// the live view that SwitchHardware instantiates.
    /// </summary>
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
    /// frames and times feed the once-per-second frame count shown by Update in debug mode.
    /// </summary>
    public int frames;
    public float times;
    public CustomDataClient dataClient;
    /// <summary>
    /// Chipset-specific controller that all button handlers forward to; it stays null until
    /// SwitchHardware creates one.
    /// </summary>
    private ProtocolController protocolController;

    /// <summary>
    /// Each "Message" notification is appended here as its own line.
    /// </summary>
    public Text consoleText;

    public NotificationCenter.Observer observer;
    /// <summary>
    /// The two frame-rate labels stay visible only when App.showDebugView is set.
    /// </summary>
    private void Awake()
    {
        if (!App.showDebugView)
        {
            unityFPSText.gameObject.SetActive(false);
            fpsText.gameObject.SetActive(false);
        }
    }
    void Start()
    {
        // Keeps the screen from sleeping while the control view is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Umeng.GA.StartLevel("控制界面");
    }

    void OnEnable()
    {
        // The notification data is cast to string, so a non-string payload throws here; OnDisable
        // removes this observer by its event name.
        NotificationCenter.Instance.AddObserver("Message", ((eventName, data) =>
        {
            consoleText.text = consoleText.text + (string)data + '\n';
        }));
        // nativeHelper has to be set before DetectHardware below reads the SSID through it.
        nativeHelper = GetComponent<NativeHelper>();
        nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);
        HideWifiWarnningDialog();
        // The next line builds the Realtek objects on a Realtek network and the JieLi objects on
        // any other, and a later network change calls SwitchHardware with the detected type.
        HardwardType type = DetectHardware();
        SwitchHardware(type == HardwardType.Realtek ? type : HardwardType.JieLi);
        Connect(type);

        // GetInt returns 0 for a key that was never saved, so the overlay is shown by default. A
        // value of 1 hides it and also schedules the top bar to fade.
        int hide = PlayerPrefs.GetInt("hide_control");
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

        // The extra-options menu always starts closed.
        moreMenuGroup.SetActive(false);

        // Each handler checks protocolController when clicked, so clicks before SwitchHardware has
        // run are ignored; the button itself is passed so that the controller can update it.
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
        stopButton.onClick.AddListener(() =>
        {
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
        // Opens or closes the extra-options menu locally, without involving the controller.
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
        voiceButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnVoiceButtonClick(voiceButton);
            }

        });
        // returnButton may be unassigned, so its listener is added only when the reference is set.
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

    /// <summary>
    /// Removes the "Message" observer, every listener on the network-state event and the button
    /// listeners that OnEnable adds, so that enabling the screen again adds each one once.
    /// </summary>
    void OnDisable()
    {
        NotificationCenter.Instance.RemoveObserver("Message");
        GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
        foreach (Button button in new Button[] { photoButton, recordButton, takeOffButton, landButton, turnOutButton, stopButton, staticHeightButton,
            gravityButton, moreButton, revButton, vrButton, noHeadButton, gyroscopeButton, speedButton,
            sizeModeButton, drawingButton, voiceButton })
        {
            button.onClick.RemoveAllListeners();
        }
        if (returnButton)
        {
            returnButton.onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// On regaining focus, detects the network again, because the Wi-Fi may have changed while the
    /// app was in the background. It reconnects when the SSID matches a known chipset, but it does
    /// not call SwitchHardware.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        Debug.Log("OnApplicationFocus " + focus);
        if (focus)
        {
            DetectHardware();
            if(App.hardware != HardwardType.Unknown)
            {
                Connect(App.hardware);
            }
        }
    }

    /// <summary>
    /// In debug mode, counts frames until at least one second has passed since times, then shows
    /// the count and starts again; e.g. 58 frames in 1.02 s shows "Unity FPS: 58".
    /// </summary>
    void Update()
    {
        if (App.showDebugView)
        {
            frames++;
            if (Time.timeSinceLevelLoad - times >= 1)
            {
                unityFPSText.text = "Unity FPS: " + frames;
                frames = 0;
                times = Time.timeSinceLevelLoad;
            }
        }
    }

    bool isJLWifi(string wifiName)
    {
        return App.isJLWifi(wifiName);
    }
    /// <summary>
    /// Stores the SSID in App.currentWifiName, classifies it, and writes the result to
    /// App.hardware, which it also returns. A known chipset also stores the SSID in
    /// App.preWifiName.
    /// </summary>
    HardwardType DetectHardware()
    {
        App.currentWifiName = nativeHelper.GetWifiSSID();
        string wifiName = nativeHelper.GetWifiSSID();
        Debug.Log("wifi name: " + wifiName);
        if (isJLWifi(wifiName))
        {
            Debug.Log("杰理的wifi");
            App.hardware = HardwardType.JieLi;
            App.preWifiName = nativeHelper.GetWifiSSID();
        }
        else if (wifiName.ToLower().StartsWith(realtekWifiName.ToLower()))
        {
            // Realtek is matched by prefix in any case; e.g. with realtekWifiName "IPCam" the
            // prefix becomes "ipcam", and the SSIDs "ipcam_01" and "IPCAM_01" match.
            Debug.Log("Realtek的wifi");
            App.hardware = HardwardType.Realtek;
            App.preWifiName = nativeHelper.GetWifiSSID();
        }
        else
        {
            Debug.Log("未知wifi ");
            //disconnect
            if(App.hardware == HardwardType.JieLi)
            {
                remoteDevice.isConnected = false;
            }
            App.hardware = HardwardType.Unknown;
        }
        return App.hardware;
    }
    /// <summary>
    /// Destroys the other chipset's device singleton and creates this chipset's device if none
    /// exists. When no protocol controller of this chipset exists yet, it destroys the other
    /// chipset's controller and live view, then creates this chipset's controller and live view and
    /// sets their chipset-specific fields. The shared UI references are set on every call.
    /// </summary>
    void SwitchHardware(HardwardType type)
    {
        if (type == HardwardType.JieLi)
        {
            if (RealtekRemoteDevice.GetInstance() != null)
            {
                RealtekRemoteDevice.GetInstance().Destroy();
            }
            if (JLRemoteDevice.GetInstance() == null)
            {
                Instantiate(jieLiDeviceObj);
            }
            if (!(protocolController is WelvaRel_SYSAREN_Controller))
            {
                Realtek_SYSAREN_Controller realtekController = protocolController as Realtek_SYSAREN_Controller;
                if (realtekController != null)
                {
                    Destroy(realtekController.rtPlayControl.gameObject);
                    Destroy(realtekController.gameObject);
                    dataClient.pause = false;
                }
                GameObject protocol = Instantiate(jieLiProtocolObj);

                WelvaRel_SYSAREN_Controller jlcontroller = protocol.GetComponent<WelvaRel_SYSAREN_Controller>();
                jlcontroller.leftJoystick = leftJoystick;
                jlcontroller.rightJoystick = rightJoystick;
                jlcontroller.recodingGroup = recodingGroup;
                protocolController = jlcontroller;

                GameObject rtView = Instantiate(jieLiRTViewObj);
                // After reparenting, zero offsets put the view's edges on its anchors, and the
                // scale is reset to 1.
                rtView.transform.SetParent(background);
                RectTransform rect = rtView.GetComponent<RectTransform>();
                rect.offsetMin = new Vector2(0, 0);
                rect.offsetMax = new Vector2(0, 0);
                rect.localScale = new Vector3(1, 1, 1);
                jlcontroller.rtPlayControl = rtView.GetComponent<JLRTPlayControl>();
                jlcontroller.rtPlayControl.fpsText = fpsText;
                // The JieLi layout shows neither recording time nor delay, so both labels are
                // hidden.
                usedTimeText.gameObject.SetActive(false);
                delayText.gameObject.SetActive(false);

                // The JieLi controller starts paused when the overlay was saved as hidden, in the
                // same way as OnHideControlButtonClick sets it.
                int hide = PlayerPrefs.GetInt("hide_control");
                if (hide == 1)
                {
                    jlcontroller.pause = true;
                }
                else
                {
                    jlcontroller.pause = false;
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
                Instantiate(realtekDeviceObj);
            }
            if (!(protocolController is Realtek_SYSAREN_Controller))
            {
                WelvaRel_SYSAREN_Controller jieLiController = protocolController as WelvaRel_SYSAREN_Controller;
                if (jieLiController != null)
                {
                    Destroy(jieLiController.rtPlayControl.gameObject);
                    Destroy(jieLiController.gameObject);
                    jieLiController.pause = true;
                    dataClient.pause = true;
                }
                GameObject protocol = Instantiate(realtekprotocolObj);

                Realtek_SYSAREN_Controller rtlcontroller = protocol.GetComponent<Realtek_SYSAREN_Controller>();
                rtlcontroller.leftJoystick = leftJoystick;
                rtlcontroller.rightJoystick = rightJoystick;
                rtlcontroller.recodingGroup = recodingGroup;
                // Unlike the JieLi path, the Realtek controller also gets the recording-time
                // label, and its view also gets the delay label.
                rtlcontroller.usedTimeText = usedTimeText;
                rtlcontroller.realtekWifiName = realtekWifiName;
                protocolController = rtlcontroller;

                GameObject rtView = Instantiate(realtekRTViewObj);
                rtView.transform.SetParent(background);
                RectTransform rect = rtView.GetComponent<RectTransform>();
                rect.offsetMin = new Vector2(0, 0);
                rect.offsetMax = new Vector2(0, 0);
                rect.localScale = new Vector3(1, 1, 1);
                rtlcontroller.rtPlayControl = rtView.GetComponent<RealtekRTPlayControl>();
                rtlcontroller.rtPlayControl.fpsText = fpsText;
                rtlcontroller.rtPlayControl.delayText = delayText;
            }
        }

        if (protocolController != null)
        {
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
    /// For JieLi, creates the client only when the device is not already connected, so repeated
    /// calls after focus or network changes do not open a second client. For Realtek, asks an
    /// existing device to set its time and logs either the error or the reply. Unknown does
    /// nothing.
    /// </summary>
    void Connect(HardwardType type)
    {
        if (type == HardwardType.JieLi)
        {
            if (!remoteDevice.isConnected)
            {
                remoteDevice.CreateClient();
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
            if(RealtekRemoteDevice.GetInstance() != null)
            {
                RealtekRemoteDevice.GetInstance().SetTime((error, msg) => {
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
    /// Runs on NativeHelper's network-state event, which is subscribed in OnEnable. An unknown
    /// network shows the warning dialog; a known one switches hardware and connects.
    /// </summary>
    public void OnNetworkStateChanged()
    {
        string wifiName = GetComponent<NativeHelper>().GetWifiSSID();
        Debug.Log("当前SSID " + wifiName);
        HardwardType type = DetectHardware();
        if (type == HardwardType.Unknown)
        {
            if (!wifiDialogShown)
            {
                ShowWifiWarnningDialog();
            }
        }
        else
        {
            SwitchHardware(type);
            Connect(type);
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
    /// Opens the settings scene for App.hardware; Unknown falls back to "Settings".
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
    /// Flips the saved "hide_control" value and applies it. Showing restores the overlay and
    /// unpauses a WelvaRel controller. Hiding removes the overlay, pauses that controller and
    /// schedules the top bar to fade. Any controller is then told the new hidden state.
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
            if (protocolController is WelvaRel_SYSAREN_Controller)
            {
                WelvaRel_SYSAREN_Controller welvarelController = protocolController as WelvaRel_SYSAREN_Controller;
                welvarelController.pause = false;
            }
        }
        else
        {
            PlayerPrefs.SetInt("hide_control", 1);
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            hideCoroutine = StartCoroutine(ScheduleHideViews());
            showHideButton.GetComponentInChildren<Text>().text = "Off";
            if (protocolController is WelvaRel_SYSAREN_Controller)
            {
                WelvaRel_SYSAREN_Controller welvarelController = protocolController as WelvaRel_SYSAREN_Controller;
                welvarelController.pause = true;
            }
        }

        if (protocolController != null)
        {
            protocolController.OnControlWrapperHide(PlayerPrefs.GetInt("hide_control") == 1);
        }
    }

    /// <summary>
    /// Acts only while the overlay is hidden. It makes the top bar and border transparent and
    /// disables the top-bar buttons, so invisible buttons cannot be pressed.
    /// </summary>
    public void HideViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 0;
            borderGroup.alpha = 0;
            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (Button btn in buttons)
            {
                btn.interactable = false;
            }
        }
    }

    /// <summary>
    /// Acts only while the overlay is hidden. It restores the top bar and border and enables their
    /// buttons, except that the show/hide button stays disabled in VR mode.
    /// </summary>
    public void ShowViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 1;
            borderGroup.alpha = 1;
            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (Button btn in buttons)
            {
                if (btn == showHideButton && protocolController != null && protocolController.vrMode)
                {
                    btn.interactable = false;
                }
                else
                {
                    btn.interactable = true;
                }
            }
        }
    }

    /// <summary>
    /// Waits five seconds, then hides the views; OnTouchedMain can stop it before then.
    /// </summary>
    public IEnumerator ScheduleHideViews()
    {
        yield return new WaitForSeconds(5);
        HideViews();
    }

    /// <summary>
    /// A tap cancels any pending fade, then toggles the top bar, using its alpha of 0 as the hidden
    /// state.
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
