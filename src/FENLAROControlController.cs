/*
 * Runs a drone control screen that chooses between two hardware back ends (JLRemoteDevice or
 * RealtekRemoteDevice) from the current Wi-Fi SSID. It builds the matching device object, protocol
 * controller and live-view prefab, then hands the scene's UI widgets to that controller. OnEnable
 * detects the hardware, switches to it, connects, restores the persisted "hide_control" state and
 * wires buttons that forward to whatever protocolController is current at click time. Network
 * changes re-run detection, switching and connecting, while regaining focus only reconnects. The
 * "hide_control" flag is shared by OnEnable, SwitchHardware and OnHideControlButtonClick; when
 * controls are hidden, the top bar fades after 5 s and a touch toggles it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class FENLAROControlController : MonoBehaviour
{
    /// <summary>
    /// Cache behind remoteDevice; stays null until the property is first read.
    /// </summary>
    JLRemoteDevice _remoteDevice;
    /// <summary>
    /// Looks up JLRemoteDevice.GetInstance() lazily and caches it; if the lookup returns null, the
    /// next read asks again.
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
    /// Holds the main flight controls; HideViews and ShowViews treat it being inactive as "controls
    /// hidden" and do nothing otherwise.
    /// </summary>
    public CanvasGroup controlWrapper;

    #region UIMain
    private NativeHelper nativeHelper;

    public GameObject wifiWarnnigDialog;
    //底部控制按键部分
    //隐藏按键
    public Button showHideButton;
    public Sprite showSprite;
    public Sprite hideSprite;
    private bool wifiDialogShown;
    //顶部一行控制按键
    public CanvasGroup topBarGroup;

    public CanvasGroup borderGroup;

    /// <summary>
    /// Handle of the pending 5 s auto-hide from ScheduleHideViews; OnTouchedMain stops it so a
    /// touch is not undone by an older timer.
    /// </summary>
    public Coroutine hideCoroutine;

    #endregion

    /// <summary>
    /// SSID prefix matched case-insensitively in DetectHardware; it is also passed to the Realtek
    /// controller.
    /// </summary>
    public string realtekWifiName;

    //硬件检测切换
    public Transform background;
    //杰理设备
    public GameObject jieLiDeviceObj;
    public GameObject jieLiProtocolObj;
    public GameObject jieLiRTViewObj;

    //Realtek设备
    public GameObject realtekDeviceObj;
    public GameObject realtekprotocolObj;
    public GameObject realtekRTViewObj;


    //侧面行为按键部分
    //摇杆
    public Joystick leftJoystick;
    public Joystick rightJoystick;
    //拍照按键
    public Button previewButton;
    public Button photoButton;
    //录像按键
    public Button recordButton;
    public Text usedTimeText;
    public GameObject recodingGroup;
    //FPS
    public Text fpsText;

    //起飞，降落按键
    public Button takeOffButton;
    public Button landButton;
    public Button turnOutButton;
    public Button stopButton;

    //拍摄时的延迟时间
    public Text delayText;

    //posi定点
    public Button staticHeightButton;

    //gravity重力感应
    public Button gravityButton;
    //加速
    public Button speedButton;

    //更多按钮
    public Button moreButton;
    //更多按钮菜单
    public GameObject moreMenuGroup;
    //360翻转按键
    public Button revButton;
    //VR模式按键
    public Button vrButton;
    //无头模式
    public Button noHeadButton;
    //陀螺仪模式
    public Button gyroscopeButton;
    //模拟器按键
    public Button simulatorButton;

    //大小图切换按键
    public Button sizeModeButton;
    //语音模式
    public Button voiceButton;
    //绘画模式
    public Button drawingButton;
    //收到的语音文字
    public Text speechText;
    //返回按妞
    public Button returnButton;

    //Seekbar部分
    public Seekbar AILSeekbar;
    public Seekbar ELESeekbar;
    public Seekbar RUDDSeekbar;

    public GameObject gasJoystickGroup;
    public GameObject dirJoystickGroup;

    //姿态相关
    public UILineRenderer uiLineRenderer;
    public Image littleDrone;

    /// <summary>
    /// Scene name handed only to the JieLi protocol controller.
    /// </summary>
    public string controlScene = "Control";


    //FPS
    public Text unityFPSText;
    /// <summary>
    /// Frames counted since the last FPS report; times holds Time.timeSinceLevelLoad at that
    /// report.
    /// </summary>
    public int frames;
    public float times;

    #region 触控点坐标服务器
    /// <summary>
    /// Shared with protocolController; SwitchHardware unpauses it for JieLi and pauses it for
    /// Realtek.
    /// </summary>
    public CustomDataClient dataClient = null;
    #endregion

    /// <summary>
    /// Current back end; null until SwitchHardware creates one, so every button handler checks it
    /// before forwarding.
    /// </summary>
    ProtocolController protocolController;

    #region 模拟器
    public Text consoleText;
    #endregion

    /// <summary>
    /// Hides both FPS labels when the debug view is off; Update only counts frames when it is on.
    /// </summary>
    private void Awake()
    {
        //debug
        if (!App.showDebugView)
        {
            unityFPSText.gameObject.SetActive(false);
            fpsText.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        // Keeps the screen from dimming while the control screen is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Umeng.GA.StartLevel("控制界面");
    }

    public NotificationCenter.Observer observer;
    void OnEnable()
    {
        // Appends each "Message" payload as a new console line; the payload is cast to string, so
        // a non-string payload throws InvalidCastException.
        NotificationCenter.Instance.AddObserver("Message", (string eventName, object data) =>
        {
            consoleText.text = consoleText.text + (string)data + "\n";
        });

        // Must be assigned before DetectHardware, which reads the SSID through it.
        nativeHelper = GetComponent<NativeHelper>();
        nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);
        HideWifiWarnningDialog();

        HardwardType hardware = DetectHardware();
        // Unknown hardware still builds the JieLi back end as the default view, but
        // Connect(Unknown) does nothing, so no connection is attempted until a later network
        // change or focus event.
        SwitchHardware(hardware == HardwardType.Realtek ? hardware : HardwardType.JieLi);
        Connect(hardware);

        // 1 means controls hidden; a missing key reads as 0, so controls start visible.
        int hide = PlayerPrefs.GetInt("hide_control");
        Debug.Log("hide = " + hide);
        if (hide == 1)
        {
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            showHideButton.GetComponentInChildren<Text>().text = "Off";

            // Hidden controls also get the top bar faded out after 5 s.
            hideCoroutine = StartCoroutine(ScheduleHideViews());
        }
        else
        {
            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";
        }

        moreMenuGroup.SetActive(false);

        // Each listener reads protocolController when clicked, so swapping back ends later needs
        // no rewiring.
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

        // Toggles the extra menu locally; it needs no protocol controller.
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
        // returnButton is optional in the scene, so it is only wired when assigned.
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
    /// Undoes OnEnable; without removing the listeners, each re-enable would add another copy and a
    /// click would fire once per enable.
    /// </summary>
    void OnDisable()
    {
        NotificationCenter.Instance.RemoveObserver("Message");

        GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
        // The same buttons wired in OnEnable; returnButton is handled separately because it may be
        // unassigned.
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
    /// On regaining focus, it re-detects the hardware and reconnects if it is known; it does not
    /// call SwitchHardware, so the back-end objects only change through OnNetworkStateChanged.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        Debug.Log("OnApplicationFocus " + focus);
        if (focus)
        {
            //detect hardware

            HardwardType type = DetectHardware();
            if (type != HardwardType.Unknown)
            {
                Connect(type);
            }
        }
    }

    void Update()
    {
        // Reports frames per roughly one second: for example, 58 Updates before timeSinceLevelLoad
        // passes times+1 shows "Unity FPS: 58", then the counter restarts from the current time.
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

    /// <summary>
    /// Thin wrapper so the JieLi SSID rule lives in App.
    /// </summary>
    private bool isJLWifi(string wifiName)
    {
        return App.isJLWifi(wifiName);
    }

    /// <summary>
    /// 检测硬件
    /// </summary>
    /// <returns></returns>
    private HardwardType DetectHardware()
    {
        // Stores the SSID globally before classifying it; App.hardware is both set and returned,
        // so other scenes see the same result.
        App.currentWifiName = nativeHelper.GetWifiSSID();
        string wifiName = nativeHelper.GetWifiSSID();
        Debug.Log("wifi name: " + wifiName);

        // JieLi is checked first, so an SSID matching both rules counts as JieLi. Only recognised
        // networks update App.preWifiName, which therefore keeps the last known device SSID.
        if (isJLWifi(wifiName))
        {
            Debug.Log("杰理的wifi");
            App.hardware = HardwardType.JieLi;
            App.preWifiName = nativeHelper.GetWifiSSID();
        }
        else if (wifiName.ToLower().StartsWith(realtekWifiName.ToLower()))
        {
            Debug.Log("Realtek的wifi");
            App.hardware = HardwardType.Realtek;
            App.preWifiName = nativeHelper.GetWifiSSID();
        }
        else
        {
            Debug.Log("未知wifi ");
            // Leaving a JieLi network marks the device disconnected, so the next Connect(JieLi)
            // creates a fresh client instead of assuming the old one is still live.
            if (App.hardware == HardwardType.JieLi)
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
    private void SwitchHardware(HardwardType type)
    {
        // Ensures only the matching device singleton exists, then rebuilds the controller and live
        // view only if the current controller is of the other type or missing. If the type already
        // matches, nothing is recreated, but the shared widgets below are reassigned. Unknown
        // creates nothing.
        if (type == HardwardType.JieLi)
        {
            // Destroys the other hardware's device object so the two singletons never coexist.
            if (RealtekRemoteDevice.GetInstance() != null)
            {
                RealtekRemoteDevice.GetInstance().Destroy();
            }
            if (JLRemoteDevice.GetInstance() == null)
            {
                Instantiate(jieLiDeviceObj);
            }
            if (!(protocolController is FENLARO_SYSAREN_Controller))
            {
                Realtek_SYSAREN_Controller realtekController = protocolController as Realtek_SYSAREN_Controller;
                // The old Realtek controller and its live view are removed before the JieLi one is
                // created; the data client resumes because the JieLi side uses it.
                if (realtekController != null)
                {
                    Destroy(realtekController.rtPlayControl.gameObject);
                    Destroy(realtekController.gameObject);
                    dataClient.pause = false;
                }
                GameObject protocolObj = Instantiate(jieLiProtocolObj);
                FENLARO_SYSAREN_Controller controller = protocolObj.GetComponent<FENLARO_SYSAREN_Controller>();
                controller.leftJoystick = leftJoystick;
                controller.rightJoystick = rightJoystick;
                controller.recodingGroup = recodingGroup;
                controller.controlScene = controlScene;
                this.protocolController = controller;


                GameObject rtViewObj = Instantiate(jieLiRTViewObj);
                // SetParent keeps world placement, so offsets and scale are reset afterwards to
                // make the view fill its anchors inside background.
                rtViewObj.transform.SetParent(background);
                RectTransform rt = rtViewObj.GetComponent<RectTransform>();
                rt.offsetMin = new Vector2(0, 0);
                rt.offsetMax = new Vector2(0, 0);
                rt.localScale = new Vector3(1, 1, 1);
                controller.rtPlayControl = rtViewObj.GetComponent<JLRTPlayControl>();
                controller.rtPlayControl.fpsText = fpsText;

                // Used-time and delay labels are only driven by the Realtek controller, so they
                // are hidden for JieLi.
                usedTimeText.gameObject.SetActive(false);
                delayText.gameObject.SetActive(false);

                // New JieLi controllers start paused if the controls were persisted as hidden,
                // matching OnHideControlButtonClick.
                int hide = PlayerPrefs.GetInt("hide_control");
                if (hide == 1)
                {
                    controller.pause = true;
                }
                else
                {
                    controller.pause = false;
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
                FENLARO_SYSAREN_Controller jieLiController = protocolController as FENLARO_SYSAREN_Controller;
                // Removes the JieLi controller and live view and pauses the data client, which
                // only the JieLi side keeps running.
                if (jieLiController != null)
                {
                    Destroy(jieLiController.rtPlayControl.gameObject);
                    Destroy(jieLiController.gameObject);
                    jieLiController.pause = true;
                    dataClient.pause = true;
                }
                GameObject protocolObj = Instantiate(realtekprotocolObj);
                Realtek_SYSAREN_Controller controller = protocolObj.GetComponent<Realtek_SYSAREN_Controller>();
                controller.leftJoystick = leftJoystick;
                controller.rightJoystick = rightJoystick;
                controller.recodingGroup = recodingGroup;
                // The Realtek controller drives the used-time label itself, and its live view
                // drives delayText.
                controller.usedTimeText = usedTimeText;
                controller.realtekWifiName = realtekWifiName;
                this.protocolController = controller;

                GameObject rtViewObj = Instantiate(realtekRTViewObj);
                rtViewObj.transform.SetParent(background);
                RectTransform rt = rtViewObj.GetComponent<RectTransform>();
                rt.offsetMin = new Vector2(0, 0);
                rt.offsetMax = new Vector2(0, 0);
                rt.localScale = new Vector3(1, 1, 1);
                controller.rtPlayControl = rtViewObj.GetComponent<RealtekRTPlayControl>();
                controller.rtPlayControl.fpsText = fpsText;
                controller.rtPlayControl.delayText = delayText;
            }
        }

        // Runs for either back end, and also when the controller was reused, so it always holds
        // the scene's current widgets.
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
    /// JieLi only creates a client when it is not already connected; Realtek sends a time sync each
    /// call; Unknown does nothing.
    /// </summary>
    private void Connect(HardwardType type)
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

            if (RealtekRemoteDevice.GetInstance() != null)
            {
                // The callback treats a non-empty error as failure and otherwise logs the returned
                // message.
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
    /// Called by NativeHelper when connectivity changes. An unknown network only shows the warning
    /// and keeps the current back end. Otherwise SwitchHardware runs before Connect so the device
    /// object is created before Connect looks it up.
    /// </summary>
    public void OnNetworkStateChanged()
    {
        string ssid = GetComponent<NativeHelper>().GetWifiSSID();
        Debug.Log("当前SSID " + ssid);
        HardwardType type = DetectHardware();
        //未连接
        if (type == HardwardType.Unknown)
        {
            if (!wifiDialogShown)
            {
                ShowWifiWarnningDialog();
            }
            return;
        }
        SwitchHardware(type);
        Connect(type);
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
    /// Picks the settings scene for the detected hardware; Unknown falls back to the JieLi scene.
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
    /// Flips the persisted flag and applies it: 1→0 shows the controls and unpauses a JieLi
    /// controller, 0→1 hides them, starts the auto-hide and pauses it. Showing does not stop a
    /// pending auto-hide, but HideViews ignores it once the wrapper is active.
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

            if (protocolController is FENLARO_SYSAREN_Controller)
            {
                FENLARO_SYSAREN_Controller controller = protocolController as FENLARO_SYSAREN_Controller;
                controller.pause = false;
            }
        }
        else
        {
            PlayerPrefs.SetInt("hide_control", 1);

            //隐藏控制界面，显示抬头显示
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);

            hideCoroutine = StartCoroutine(ScheduleHideViews());

            showHideButton.GetComponentInChildren<Text>().text = "Off";

            if (protocolController is FENLARO_SYSAREN_Controller)
            {
                FENLARO_SYSAREN_Controller controller = protocolController as FENLARO_SYSAREN_Controller;
                controller.pause = true;
            }
        }

        if (protocolController != null)
        {
            // The new state is read back from PlayerPrefs, so the controller receives the value
            // just written.
            protocolController.OnControlWrapperHide(PlayerPrefs.GetInt("hide_control") == 1);
        }
    }
    /// <summary>
    /// Only acts while controls are hidden; it fades the top bar and border and disables the
    /// top-bar buttons so invisible buttons cannot be tapped.
    /// </summary>
    public void HideViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 0f;
            borderGroup.alpha = 0f;

            //toggle interactable
            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (var button in buttons)
            {
                button.interactable = false;
            }
        }
    }
    /// <summary>
    /// Restores the top bar, but in VR mode it keeps showHideButton disabled.
    /// </summary>
    public void ShowViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 1f;
            borderGroup.alpha = 1f;

            //toggle interactable
            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (var button in buttons)
            {
                //VR模式时，始终禁用“隐藏按钮”
                if (button == showHideButton && protocolController != null && protocolController.vrMode)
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
    /// The 5 s delay before the top bar fades after controls are hidden.
    /// </summary>
    public IEnumerator ScheduleHideViews()
    {
        yield return new WaitForSeconds(5);
        HideViews();
    }

    /// <summary>
    /// Stops any pending auto-hide, then toggles on topBarGroup.alpha, which is exactly 0 only
    /// after HideViews. A touch that shows the bar schedules no new auto-hide.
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
