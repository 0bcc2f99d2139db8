/*
 * Runs the control screen for two hardware kinds. It reads the current Wi-Fi SSID to pick the
 * kind, builds the matching device singleton, protocol controller and live video view, and wires
 * the screen's buttons, joysticks and labels into that controller. OnEnable runs detection,
 * SwitchHardware and Connect in that order, and OnNetworkStateChanged and OnApplicationFocus
 * detect again later, keeping the result in App.hardware. Most button clicks are forwarded to
 * whichever protocolController is current, so replacing it redirects those handlers without
 * registering them again. A persisted hide_control flag decides whether the control overlay is
 * shown; while it is hidden, touches toggle the top bar and border, and a coroutine hides them
 * after five seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;


public class CAMControlController : MonoBehaviour {

    /// <summary>
    /// Scene name handed to the controller created for HardwardType.JieLi in SwitchHardware; the
    /// other controller type does not receive it.
    /// </summary>
    public string controlScene = "Control";

    /// <summary>
    /// 是否默认使用VGA
    /// </summary>
    public bool isDefaultVGA = true;

    /// <summary>
    /// Backing field for the remoteDevice property, which fills it on first use.
    /// </summary>
    private JLRemoteDevice _remoteDevice;
    /// <summary>
    /// Assigned in OnEnable, and DetectHardware reads the SSID through it, so detection depends on
    /// OnEnable having run.
    /// </summary>
    private NativeHelper nativeHelper;

    /// <summary>
    /// Holds the whole control overlay; its active state, not only its alpha, marks hidden mode for
    /// HideViews and ShowViews.
    /// </summary>
    public CanvasGroup controlWrapper;

    /// <summary>
    /// wifi警告框
    /// </summary>
    public GameObject wifiWarnnigDialog;

    /// <summary>
    /// 标记wifi对话框是否显示
    /// </summary>
    private bool wifiDialogShown = false;

    /// <summary>
    /// 显示和隐藏操控界面的按钮
    /// </summary>
    public Button showHideButton;

    /// <summary>
    /// 显示操控界面的图标
    /// </summary>
    public Sprite showSprite;

    /// <summary>
    /// 隐藏操控界面的图标
    /// </summary>
    public Sprite hideSprite;

    /// <summary>
    /// 表示上方行的 Group
    /// </summary>
    public CanvasGroup topBarGroup;

    /// <summary>
    /// 表示最外层线框的 Group
    /// </summary>
    public CanvasGroup borderGroup;

    /// <summary>
    /// The pending five-second auto-hide started from OnEnable or OnHideControlButtonClick;
    /// OnTouchedMain stops it before toggling the views.
    /// </summary>
    public Coroutine hideCoroutine;

    /// <summary>
    /// SSID prefix that DetectHardware compares case-insensitively to recognise
    /// HardwardType.Realtek; it is also passed to that controller.
    /// </summary>
    public string realtekWifiName;

    /// <summary>
    /// Parent under which SwitchHardware places the live video view it creates.
    /// </summary>
    public Transform background;
    /// <summary>
    /// Prefabs that SwitchHardware instantiates: a device singleton, a protocol controller and a
    /// video view for each hardware kind.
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

    [SerializeField]
    public Image littleDrone; 

    /// <summary>
    /// 调试用显示Unity的FPS
    /// </summary>
    public Text unityFPSText;
    /// <summary>
    /// Frames counted since the last FPS label update; Update resets it about once per second.
    /// </summary>
    public int frames;
    /// <summary>
    /// Time.timeSinceLevelLoad at the last FPS label update.
    /// </summary>
    public float times;


    /// <summary>
    /// Shared with each protocol controller; SwitchHardware pauses it when it changes to the
    /// HardwardType.Realtek controller, and unpauses it only when a controller of that kind is
    /// replaced.
    /// </summary>
    public CustomDataClient dataClient;



    /// <summary>
    /// The active hardware-specific controller. It stays null until SwitchHardware first assigns
    /// one, which is why every click handler checks it.
    /// </summary>
    private ProtocolController protocolController;

    private JLRemoteDevice remoteDevice
    {
        get
        {
            // While GetInstance returns null, each read asks again; the first non-null result is
            // cached and returned from then on.
            if (_remoteDevice == null)
            {
                _remoteDevice = JLRemoteDevice.GetInstance();
            }
            return _remoteDevice;
        }
    }


    void Awake()
    {
        // With the debug view off, both FPS labels are hidden, and Update also skips its counting.
        if (!App.showDebugView)
        {
            unityFPSText.gameObject.SetActive(false);
            fpsText.gameObject.SetActive(false);
        }
    }



    // Use this for initialization
    void Start()
    {
        // Keeps the display from dimming while this screen is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Umeng.GA.StartLevel("控制界面");

    }

    void OnEnable()
    {

        // Each Message notification appends its payload, cast to string, as a new line of
        // consoleText; OnDisable removes the Message observer again.
        NotificationCenter.Instance.AddObserver("Message", delegate (string eventName, object data)
        {
            consoleText.text = consoleText.text + (string)data + "\n";
        });

        // NativeHelper must be on the same GameObject; its network change event drives
        // OnNetworkStateChanged.
        nativeHelper = GetComponent<NativeHelper>();
        nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);


        HideWifiWarnningDialog();
        // Detection updates App.hardware first and the layout is built afterwards. An unknown
        // network falls back to the HardwardType.JieLi layout, so a controller always exists,
        // while Connect gets the raw type and does nothing for Unknown.
        HardwardType type = DetectHardware();
        SwitchHardware(type == HardwardType.Realtek ? type : HardwardType.JieLi);
        Connect(type);


        // PlayerPrefs returns 0 when hide_control was never saved, so the overlay starts visible
        // by default.
        int hide = PlayerPrefs.GetInt("hide_control");
        Debug.Log("hide = " + hide);
        if (hide == 1)
        {
            //操作界面虽然Alpha=0,但他会触控事件会在下层视频触控时触发一次,改成禁用,彻底解决这个问题
            controlWrapper.alpha = 0f;
            controlWrapper.gameObject.SetActive(false);

            showHideButton.GetComponentInChildren<Text>().text = "Off";
            // In hidden mode the top bar and border fade after five seconds unless a touch stops
            // the coroutine first.
            hideCoroutine = StartCoroutine(ScheduleHideViews());
        }
        else
        {
            controlWrapper.alpha = 1f;
            controlWrapper.gameObject.SetActive(true);

            showHideButton.GetComponentInChildren<Text>().text = "On";
        }

        // The extra menu always starts closed; moreButton toggles it.
        moreMenuGroup.SetActive(false);

        // Each handler reads protocolController at click time, so a controller swapped in later by
        // SwitchHardware receives the clicks, and clicks made before any controller exists are
        // dropped.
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



        // This is the only handler that acts locally rather than through the controller.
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
        }
        );

        vrButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnVRButtonClick(vrButton);
            }
        }
        );

        noHeadButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnNoHeadButtonClick(noHeadButton);
            }
        }
        );

        gyroscopeButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnGyroscopeButtonClick(gyroscopeButton);
            }
        }
        );

        speedButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnSpeedButtonClick(speedButton);
            }
        }
       );

        sizeModeButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnSizeModeButtonClick(sizeModeButton);
            }
        }
        );

        drawingButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnDrawingModeButtonClick(drawingButton);
            }
        }
        );

        voiceButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnVoiceButtonClick(voiceButton);
            }
        }
        );

        // returnButton is optional. Unity's implicit bool check skips it when it is unassigned,
        // and OnDisable applies the same check.
        if (returnButton)
        {
            returnButton.onClick.AddListener(() =>
            {
                if (protocolController != null)
                {
                    protocolController.OnReturnBackButtonClick(returnButton);
                }
            }
            );
        }
    }

    void OnDisable()
    {
        // Undoes what OnEnable registered, so that enabling the component again does not stack
        // duplicate handlers.
        NotificationCenter.Instance.RemoveObserver("Message");
        GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
        // Lists every button OnEnable registers except returnButton, which is handled separately
        // because it may be unassigned.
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

    void OnApplicationFocus(bool focus)
    {
        Debug.Log("OnApplicationFocus " + focus);
        // On regaining focus the SSID is read again, since the network may have changed meanwhile.
        // DetectHardware stores its result in App.hardware, which is used here. Only Connect runs
        // and SwitchHardware does not, so the layout is not rebuilt on this path.
        if (focus)
        {
            DetectHardware();
            if (App.hardware != HardwardType.Unknown)
            {
                Connect(App.hardware);
            }
        }
    }

    // Update is called once per frame
    void Update() {
        // Counts frames and shows the count once at least one second of level time has passed
        // since the last update. For example, 58 frames between times 3.0 and 4.01 display "Unity
        // FPS: 58".
        if (App.showDebugView)
        {
            frames++;
            if ((Time.timeSinceLevelLoad - times >= 1))
            {
                unityFPSText.text = "Unity FPS: " + frames;
                frames = 0;
                times = Time.timeSinceLevelLoad;
            }
        }
    }

    /// <summary>
    /// 是否是杰理wifi
    /// </summary>
    /// <param name="wifiName"></param>
    /// <returns></returns>
    bool isJLWifi(String wifiName)
    {
        return App.isJLWifi(wifiName);
      }

    /// <summary>
    /// 检测飞行器类型
    /// </summary>
    /// <returns></returns>
    HardwardType DetectHardware()
    {
        // Classifies the SSID: the App check comes first, then the realtekWifiName prefix. For
        // example, the prefix "cam" matches the SSID "CAM_01" once both are lowercased. Any match
        // also records the SSID in App.preWifiName.
        App.currentWifiName = nativeHelper.GetWifiSSID();
        string ssid = nativeHelper.GetWifiSSID();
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
            // Leaving a HardwardType.JieLi network marks the remote device disconnected, so the
            // next Connect for that type calls CreateClient again.
            if(App.hardware == HardwardType.JieLi)
            {
                remoteDevice.isConnected = false;
            }
            App.hardware = HardwardType.Unknown;
        }

        return App.hardware;
    }

    /// <summary>
    /// 切换硬件
    /// </summary>
    /// <param name="type"></param>
    void SwitchHardware(HardwardType type)
    {
        // Destroys the other kind's device singleton and makes sure this kind's exists.
        // protocolController is replaced only when it is not already the matching type, so
        // repeated calls for the same type keep the existing controller and view.
        if (type == HardwardType.JieLi)
        {
            if(RealtekRemoteDevice.GetInstance()!= null)
            {
                RealtekRemoteDevice.GetInstance().Destroy();
            }

            //初始化杰理设备
            if (JLRemoteDevice.GetInstance() == null)
            {
                Instantiate(jieLiDeviceObj);
            }


            if (!(protocolController is CAMJL_SYSAREN_Controller))
            {
                Realtek_SYSAREN_Controller realtekController = protocolController as Realtek_SYSAREN_Controller;
                if (realtekController != null)
                {
                    // The old controller's video view is destroyed with it, so only one view
                    // remains under background.
                    Destroy(realtekController.rtPlayControl.gameObject);
                    Destroy(realtekController.gameObject);
                    dataClient.pause = false;
                }
                GameObject protocolObj = Instantiate(jieLiProtocolObj);
                CAMJL_SYSAREN_Controller jlController = protocolObj.GetComponent<CAMJL_SYSAREN_Controller>();

                // The new controller receives the shared joysticks and recording indicator, plus
                // the scene name and the VGA default.
                jlController.leftJoystick = leftJoystick;
                jlController.rightJoystick = rightJoystick;
                jlController.recodingGroup = recodingGroup;
                jlController.controlScene = this.controlScene;
                jlController.isDefaultVGA = this.isDefaultVGA;

                protocolController = jlController;


                //初始化杰理飞行器的图传界面
                GameObject jlRTView = Instantiate(jieLiRTViewObj);
                // SetParent keeps the world transform by default. The offsets are therefore zeroed
                // so the rect's edges sit on its anchors, and the scale is reset to 1.
                jlRTView.transform.SetParent(background);
                RectTransform rt = jlRTView.GetComponent<RectTransform>();
                rt.offsetMin = new Vector2(0.0f, 0.0f);
                rt.offsetMax = new Vector2(0.0f, 0.0f);
                rt.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                jlController.rtPlayControl = jlRTView.GetComponent<JLRTPlayControl>();
                jlController.rtPlayControl.fpsText = fpsText;

                // This kind does not use the elapsed-time and delay labels, so they are hidden
                // here; the other branch hands them to its controller instead.
                usedTimeText.gameObject.SetActive(false);
                delayText.gameObject.SetActive(false);

                // The controller starts paused when the overlay is hidden, matching the state
                // OnHideControlButtonClick sets later.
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
            //初始化Realtek设备
            if (JLRemoteDevice.GetInstance() != null)
            {
                JLRemoteDevice.GetInstance().Destroy();
            }

            if (RealtekRemoteDevice.GetInstance() == null)
            {
                
                Instantiate(realtekDeviceObj);
            }

            // Mirrors the branch above: the other kind's controller and view are destroyed, and
            // the shared data client is paused for this kind.
            if (!(protocolController is Realtek_SYSAREN_Controller))
            {
                CAMJL_SYSAREN_Controller jieLiController = protocolController as CAMJL_SYSAREN_Controller;
                if (jieLiController != null)
                {
                    Destroy(jieLiController.rtPlayControl.gameObject);
                    Destroy(jieLiController.gameObject);
                    jieLiController.pause = true;
                    dataClient.pause = true;
                }
                GameObject protocolObj = Instantiate(realtekprotocolObj);
                Realtek_SYSAREN_Controller realtekController = protocolObj.GetComponent<Realtek_SYSAREN_Controller>();

                realtekController.leftJoystick = leftJoystick;
                realtekController.rightJoystick = rightJoystick;
                realtekController.recodingGroup = recodingGroup;
                // Unlike the other kind, this controller receives the elapsed-time label and the
                // SSID prefix, and its video view also receives the delay label.
                realtekController.usedTimeText = usedTimeText;
                realtekController.realtekWifiName = realtekWifiName;

                protocolController = realtekController;


                //初始化Realtek飞行器的图传界面
                GameObject realtekRTView = Instantiate(realtekRTViewObj);
                realtekRTView.transform.SetParent(background);
                RectTransform rt = realtekRTView.GetComponent<RectTransform>();
                rt.offsetMin = new Vector2(0.0f, 0.0f);
                rt.offsetMax = new Vector2(0.0f, 0.0f);
                rt.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                realtekController.rtPlayControl = realtekRTView.GetComponent<RealtekRTPlayControl>();
                realtekController.rtPlayControl.fpsText = fpsText;
                realtekController.rtPlayControl.delayText = delayText;
            }
        }

        // Runs after either branch, so the current controller gets the shared UI references even
        // when it was kept rather than created.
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
            protocolController.sizeModeButton=sizeModeButton;
            protocolController.voiceButton=voiceButton;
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

    void Connect(HardwardType type)
    {
        // Starts communication for the given type, and HardwardType.Unknown does nothing. For
        // HardwardType.JieLi a client is created only while remoteDevice reports no connection, so
        // repeated calls do not create another.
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
            if (RealtekRemoteDevice.GetInstance() != null)
            {
                // For the other type, the device time is set. The callback logs the error when one
                // is given and logs the returned message otherwise.
                RealtekRemoteDevice.GetInstance().SetTime(delegate (string error, string msg)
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

    /// <summary>
    /// 显示 wifi 警告
    /// </summary>
    public void ShowWifiWarnningDialog()
    {
    }

    public void HideWifiWarnningDialog()
    {
    }

    /// <summary>
    /// Called through NativeHelper's network change event. An unknown network leaves the current
    /// controller in place and only asks for the warning. A recognised network rebuilds the layout
    /// if the type changed, then connects.
    /// </summary>
    public void OnNetworkStateChanged()
    {
        // This SSID is only logged; DetectHardware reads it again.
        String ssid = GetComponent<NativeHelper>().GetWifiSSID();
        Debug.Log("当前SSID " + ssid);
        HardwardType type = DetectHardware();
        if (type == HardwardType.Unknown)
        {
            //切换到了非杰理/Realtek wifi网络,提示用户
            if (!wifiDialogShown)
            {
                ShowWifiWarnningDialog();
            }
        }
        else
        {
            //切换到了杰理或者Realtek的wifi,切换操控界面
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

    /// <summary>
    /// 显示模拟器
    /// </summary>
    public void OpenSimulatorScene()
    {
        LoadManager.Instance.LoadScene("Simulator");
    }

    /// <summary>
    /// 打开设置
    /// </summary>
    public void OpenSetting()
    {
        // Each hardware kind has its own settings scene, and Unknown falls back to the
        // HardwardType.JieLi one.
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

    public void OnHideControlButtonClick()
    {
        // Flips the persisted hide_control flag and applies the new state. The overlay is
        // deactivated rather than only made transparent, the label shows the state, and a
        // HardwardType.JieLi controller is paused while the overlay is hidden. The controller is
        // then told the value read back from PlayerPrefs, which is the one just written.
        int hide = PlayerPrefs.GetInt("hide_control");
        if (hide == 1)
        {
            PlayerPrefs.SetInt("hide_control", 0);
            controlWrapper.alpha = 1f;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";

            if (protocolController is CAMJL_SYSAREN_Controller)
            {
                CAMJL_SYSAREN_Controller jlController = protocolController as CAMJL_SYSAREN_Controller;
                jlController.pause = false;
            }
        }
        else
        {
            PlayerPrefs.SetInt("hide_control", 1);
            controlWrapper.alpha = 0f;
            controlWrapper.gameObject.SetActive(false);

            // Only hiding starts the five-second coroutine. Once the overlay is shown again,
            // HideViews and ShowViews do nothing, because they act only while the overlay is
            // inactive.
            hideCoroutine = StartCoroutine(ScheduleHideViews());
            showHideButton.GetComponentInChildren<Text>().text = "Off";

            if (protocolController is CAMJL_SYSAREN_Controller)
            {
                CAMJL_SYSAREN_Controller jlController = protocolController as CAMJL_SYSAREN_Controller;
                jlController.pause = true;
            }
        }

        if (protocolController != null)
        {
            protocolController.OnControlWrapperHide(PlayerPrefs.GetInt("hide_control") == 1);
        }
    }

    public void HideViews()
    {
        // Acts only in hidden mode, that is while controlWrapper is inactive. It fades the top bar
        // and border and disables the top bar's buttons, so invisible buttons take no touches.
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 0f;
            borderGroup.alpha = 0f;

            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (Button b in buttons)
            {
                b.interactable = false;
            }
        }
    }

    public void ShowViews()
    {
        // Reverses HideViews in hidden mode, except that showHideButton stays disabled while the
        // controller reports vrMode.
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 1f;
            borderGroup.alpha = 1f;

            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (Button b in buttons)
            {
                if (b == showHideButton && protocolController != null && protocolController.vrMode)
                {
                    b.interactable = false;
                }
                else
                {
                    b.interactable = true;
                }
            }

        }
    }

    public IEnumerator ScheduleHideViews()
    {
        // Waits five seconds of scaled time, then hides the top bar and border through HideViews.
        yield return new WaitForSeconds(5f);
        HideViews();

    }

    public void OnTouchedMain()
    {
        Debug.Log("OnTouchedMain");

        // Stops any pending auto-hide, then toggles using the top bar's alpha as the current
        // state. HideViews and ShowViews set that alpha to exactly 0 or 1, so the equality test
        // matches them.
        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
        }
        if (topBarGroup.alpha == 0f)
        {
            ShowViews();
        }
        else
        {
            HideViews();
        }
    }

    /// <summary>
    /// Receives the text of each Message notification, appended by the observer registered in
    /// OnEnable.
    /// </summary>
    public Text consoleText;

    public NotificationCenter.Observer observer;
}
