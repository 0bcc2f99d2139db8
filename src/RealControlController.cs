/*
 * Runs the drone control screen: it reads the current Wi-Fi SSID to decide which of two hardware
 * families is present, then puts in place that family's device singleton, protocol controller and
 * video view, and connects. OnEnable does the first detect-switch-connect pass and wires the
 * buttons to whichever protocolController is active; its null checks make clicks harmless before a
 * controller exists. Network-change callbacks and regaining focus repeat the detection. The
 * hide_control PlayerPrefs value is shared state read by OnEnable, SwitchHardware and the hide
 * button; it decides whether the control panel shows and whether a Real_SYSAREN_Controller is
 * paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RealControlController : MonoBehaviour
{

    /// <summary>
    /// Filled by the remoteDevice property below: the singleton is looked up on first use and
    /// cached, but a null result is not cached, so the next access asks again.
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

    //onNetWorkStateChanged
    private NativeHelper nativeHelper;

    public CanvasGroup controlWrapper;

    public GameObject wifiWarnnigDialog;
    /// <summary>
    /// Keeps the Wi-Fi warning from being raised twice, and tells Connect whether it has a warning
    /// to hide.
    /// </summary>
    bool wifiDialogShown = false;
    //隐藏按钮
    public Button showHideButton;
    public Sprite showSprite;
    public Sprite hideSprite;

    public CanvasGroup topBarGroup;
    public CanvasGroup borderGroup;

    /// <summary>
    /// Handle of the pending ScheduleHideViews run, kept so OnTouchedMain can cancel it before
    /// toggling the bars by hand.
    /// </summary>
    public Coroutine hideCoroutine;


    void Awake()
    {
        // With the debug view off both FPS readouts are hidden, and Update also skips its frame
        // counting.
        if (!App.showDebugView)
        {
            unityFPSText.gameObject.SetActive(false);
            fpsText.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        // Screen.sleepTimeout is a global setting, so the screen stays awake beyond this
        // component's lifetime until something sets it back.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Umeng.GA.StartLevel("控制界面");
    }

    void OnEnable()
    {
        // Appends each payload posted under "Message" to the on-screen console, one per line; the
        // cast requires the payload to be a string.
        NotificationCenter.Instance.AddObserver("Message", delegate (string eventName, object data)
        {
            consoleText.text += (string)data + "\n";
        });
        // OnDisable clears all runtime listeners on this event, not only this one, so each enable
        // starts from exactly one handler here.
        nativeHelper = GetComponent<NativeHelper>();
        nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);
        HideWifiWarnningDialog();

        // An Unknown result still builds the JieLi setup, so the screen always gets a controller
        // and video view. Connect does nothing for Unknown, so no link is attempted until a
        // recognised network appears.
        HardwardType type = DetectHardware();
        SwitchHardware(type == HardwardType.Realtek ? type : HardwardType.JieLi);
        Connect(type);


        //判断控制界面是否需要隐藏
        int hide = PlayerPrefs.GetInt("hide_control");
        Debug.Log("hide = " + hide);
        // PlayerPrefs.GetInt returns 0 for a missing key, so the panel shows unless the value is
        // exactly 1. When hidden, the top bar and border fade out five seconds later through
        // ScheduleHideViews.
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


        // Each handler reads protocolController when clicked rather than capturing it, so after
        // SwitchHardware replaces the controller the same listener reaches the new one.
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

        // Toggles the extra menu locally; this is the only button wired here that never goes
        // through the controller.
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

        // The return button may be unassigned, so it is wired, and later cleared, only when
        // present; Unity's bool test also treats a destroyed object as absent.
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
        NotificationCenter.Instance.RemoveObserver("Message");
        GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
        // Clears the runtime listeners added in OnEnable so that re-enabling does not stack
        // duplicate handlers; every listed button must be assigned, or the loop throws.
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

    /**
	 * App切换到前后台时被调用，即使屏幕锁定或者App被切换到后台再进入前台，
	 * 不用调用OnApplicationFocus.
	 */
    void OnApplicationFocus(bool focus)
    {
        Debug.Log("OnApplicationFocus " + focus);
        // Only regaining focus does work. Unlike OnNetworkStateChanged this never calls
        // SwitchHardware, so the current controller and view stay as they are and only the link is
        // re-established.
        if (focus)
        {
            DetectHardware();
            if (App.hardware != HardwardType.Unknown)
            {
                Connect(App.hardware);
            }
        }
    }
    #region 获取unity的FPS
    void Update()
    {
        if (App.showDebugView)
        {
            // Counts frames until at least one second of level time has passed since the last
            // reset, then shows the count and restarts. Example: 58 frames between times 3.00 and
            // 4.01 shows "Unity FPS: 58" and sets times to 4.01.
            frames += 1;
            if (Time.timeSinceLevelLoad - times >= 1.0f)
            {
                unityFPSText.text = "Unity FPS: " + frames;
                frames = 0;
                times = Time.timeSinceLevelLoad;
            }
        }
    }
    #endregion
    #region 检查连接的硬件
    /**
     * 判断WIFI是否是说明书上列出的无人机WIFI
     */
    private bool isJLWifi(string wifiName)
    {
        return App.isJLWifi(wifiName);
    }
    #endregion
    #region 判断当前wifi使用的硬件并创建硬件对应的client，开启线程处理数据
    /// <summary>
    /// Checks the App list first, so a name that matches both families counts as JieLi. Otherwise a
    /// case-insensitive prefix match on realtekWifiName decides: with realtekWifiName "Abc", the
    /// SSID "ABC_1234" counts as Realtek. The result is stored in App.hardware and returned, and
    /// App.preWifiName is updated only for recognised networks.
    /// </summary>
    private HardwardType DetectHardware()
    {
        App.currentWifiName = nativeHelper.GetWifiSSID();
        string SSID = nativeHelper.GetWifiSSID();
        Debug.Log("wifi name: " + SSID);
        if (isJLWifi(SSID))
        {
            Debug.Log("杰理的wifi");
            App.hardware = HardwardType.JieLi;
            App.preWifiName = nativeHelper.GetWifiSSID();


        }
        else if (SSID.ToLower().StartsWith(realtekWifiName.ToLower()))
        {
            Debug.Log("Realtek的wifi");
            App.hardware = HardwardType.Realtek;
            App.preWifiName = nativeHelper.GetWifiSSID();


        }
        else
        {
            Debug.Log("未知wifi ");
            // Leaving a JieLi network marks the remote device disconnected, so the next JieLi
            // Connect creates a fresh client instead of keeping the old one.
            if (App.hardware == HardwardType.JieLi)
            {
                remoteDevice.isConnected = false;
            }
            App.hardware = HardwardType.Unknown;
        }
        return App.hardware;
    }
    #endregion

    #region 切换硬件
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

    public Text speechText;


    public Button returnButton;
    #region 遥杆的控件
    public Seekbar AILSeekbar;
    public Seekbar ELESeekbar;
    public Seekbar RUDDSeekbar;
    public GameObject gasJoystickGroup;
    public GameObject dirJoystickGroup;
    #endregion

    public UILineRenderer uiLineRenderer;
    public Image littleDrone;
    #region unity FPS
    public Text unityFPSText;
    public int frames = 0;
    public float times = 0;
    #endregion
    /// <summary>
    /// Removes the other family's device singleton and creates this family's if absent. The
    /// controller and video view are rebuilt only when the current controller is of the other type,
    /// so repeated calls for the same family keep the existing objects. A type that is neither
    /// family skips both branches and only rewires the shared controls at the end.
    /// </summary>
    private void SwitchHardware(HardwardType type)
    {
        if (type == HardwardType.JieLi)
        {
            //删除无人机类
            if (RealtekRemoteDevice.GetInstance() != null)
            {
                RealtekRemoteDevice.GetInstance().Destroy();
            }
            if (JLRemoteDevice.GetInstance() == null)
            {
                Instantiate(jieLiDeviceObj);
            }
            if (!(protocolController is Real_SYSAREN_Controller))
            {
                Realtek_SYSAREN_Controller realtekController = protocolController as Realtek_SYSAREN_Controller;
                if (realtekController != null)
                {
                    Destroy(realtekController.rtPlayControl.gameObject);
                    Destroy(realtekController.gameObject);
                    // dataClient is paused while the Realtek controller is active and resumes when
                    // it is replaced here.
                    dataClient.pause = false;
                }
                GameObject protocolObj = Instantiate(jieLiProtocolObj);
                Real_SYSAREN_Controller controller = protocolObj.GetComponent<Real_SYSAREN_Controller>();
                controller.leftJoystick = leftJoystick;
                controller.rightJoystick = rightJoystick;
                controller.recodingGroup = recodingGroup;


                protocolController = controller;
                GameObject rtViewObj = Instantiate(jieLiRTViewObj);
                // SetParent keeps the world transform by default, which can leave a scale other
                // than 1 under the canvas. The zero offsets make the rect match its anchors, and
                // the scale is reset after parenting.
                rtViewObj.transform.SetParent(background);
                RectTransform rect = rtViewObj.GetComponent<RectTransform>();
                rect.offsetMin = new Vector2(0, 0);
                rect.offsetMax = new Vector2(0, 0);
                rect.localScale = new Vector3(1, 1, 1);


                controller.rtPlayControl = rtViewObj.GetComponent<JLRTPlayControl>();
                controller.rtPlayControl.fpsText = fpsText;
                //不是瑞昱的，隐藏相应的控件
                usedTimeText.gameObject.SetActive(false);
                delayText.gameObject.SetActive(false);
                // The new controller starts paused when the panel is hidden, the same state
                // OnHideControlButtonClick keeps for this controller type.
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
            //删除无人机类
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
                Real_SYSAREN_Controller jieLiController = protocolController as Real_SYSAREN_Controller;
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
                // Only the Realtek controller receives the elapsed-time text and the SSID prefix,
                // and only its video view gets the delay text, which the JieLi branch hides.
                controller.usedTimeText = usedTimeText;
                controller.realtekWifiName = realtekWifiName;




                protocolController = controller;
                GameObject rtViewObj = Instantiate(realtekRTViewObj);
                rtViewObj.transform.SetParent(background);
                RectTransform rect = rtViewObj.GetComponent<RectTransform>();
                rect.offsetMin = new Vector2(0, 0);
                rect.offsetMax = new Vector2(0, 0);
                rect.localScale = new Vector3(1, 1, 1);

                controller.rtPlayControl = rtViewObj.GetComponent<RealtekRTPlayControl>();
                controller.rtPlayControl.fpsText = fpsText;
                controller.rtPlayControl.delayText = delayText;
            }
        }

        //各个硬件类都有的控件，可以统一设置为同一个gameobject。
        if (protocolController != null)
        {
            // These assignments run on every call, even when no new controller was built, so the
            // current controller always holds the scene's buttons, seekbars, joystick groups and
            // dataClient.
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
    #endregion

    #region 连接无人机
    public CustomDataClient dataClient;
    private ProtocolController protocolController;
    /// <summary>
    /// For JieLi a client is created only while the remote device reports no connection, so
    /// repeated calls while connected do nothing. For Realtek each call sends the set-time request
    /// and logs the error string if the callback reports one, otherwise the message. Unknown does
    /// nothing.
    /// </summary>
    private void Connect(HardwardType type)
    {
        if (type == HardwardType.JieLi)
        {
            //创建客户端，断开后重连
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

            //设置无人机的时间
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
    #endregion

    public Text consoleText;
    public NotificationCenter.Observer observer;
    #region 控制面板的隐藏与显示
    public void ShowWifiWarnningDialog()
    {

    }
    public void HideWifiWarnningDialog()
    {

    }
    /// <summary>
    /// An unrecognised network raises the warning once. A recognised one switches the hardware to
    /// match and connects, so moving between the two families swaps controllers while the screen is
    /// open.
    /// </summary>
    public void OnNetworkStateChanged()
    {
        string SSID = GetComponent<NativeHelper>().GetWifiSSID();
        Debug.Log("当前SSID " + SSID);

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

    public void OpenSetting()
    {
        // Realtek hardware has its own settings scene; JieLi and an unknown network share
        // "Settings".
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
    /// Flips hide_control between 0 and 1 and applies it. Hiding deactivates the panel, schedules
    /// the bars to hide after five seconds and pauses a Real_SYSAREN_Controller; showing reverses
    /// this. A pending ScheduleHideViews is not stopped, but HideViews does nothing while the panel
    /// is active. The controller is told the new state after the preference is written.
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
            if (protocolController is Real_SYSAREN_Controller)
            {
                Real_SYSAREN_Controller controller = protocolController as Real_SYSAREN_Controller;
                controller.pause = false;
            }
        }
        else
        {
            PlayerPrefs.SetInt("hide_control", 1);

            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            hideCoroutine = StartCoroutine(ScheduleHideViews());
            showHideButton.GetComponentInChildren<Text>().text = "Off";
            if (protocolController is Real_SYSAREN_Controller)
            {
                Real_SYSAREN_Controller controller = protocolController as Real_SYSAREN_Controller;
                controller.pause = true;
            }
        }
        if (protocolController != null)
        {
            protocolController.OnControlWrapperHide(PlayerPrefs.GetInt("hide_control") == 1);
        }
    }


    /// <summary>
    /// HideViews and ShowViews act only while the control panel is inactive, so the top bar and
    /// border are never hidden while the controls show. Hiding also disables every top-bar button,
    /// so invisible buttons cannot be tapped.
    /// </summary>
    public void HideViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 0;
            borderGroup.alpha = 0;
            Button[] btns = topBarGroup.GetComponentsInChildren<Button>();
            foreach (Button btn in btns)
            {
                btn.interactable = false;
            }
        }
        
    }
    public void ShowViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 1;
            borderGroup.alpha = 1;
            Button[] btns = topBarGroup.GetComponentsInChildren<Button>();
            foreach (Button btn in btns)
            {
                // In VR mode the show/hide button stays non-interactable, while every other
                // top-bar button is re-enabled.
                if(btn == showHideButton)
                {
                    if(protocolController != null && protocolController.vrMode)
                    {
                        btn.interactable = false;
                    }
                    else
                    {
                        btn.interactable = true;
                    }
                }
                else
                {
                    btn.interactable = true;
                }
                
            }
        }
    }

    public IEnumerator ScheduleHideViews()
    {
        // WaitForSeconds uses scaled time, so a Time.timeScale of zero holds the hide back
        // indefinitely.
        yield return new WaitForSeconds(5);
        HideViews();
    }
    /// <summary>
    /// Cancels any pending automatic hide, then toggles the bars, using the top bar's alpha as the
    /// current state; HideViews sets it to exactly 0, so the equality test matches.
    /// </summary>
    public void OnTouchedMain()
    {
        Debug.Log("OnTouchedMain");
        if(hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
        }

        if(topBarGroup.alpha == 0)
        {
            ShowViews();
        }
        else
        {
            HideViews();
        }

    }
    #endregion
}
