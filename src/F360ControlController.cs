/*
 * Runs the flight-control screen. On enable it reads the current Wi-Fi SSID and classifies it as
 * JieLi, Realtek or Unknown. It then builds the matching device, protocol controller and video
 * view from prefabs, and connects. Every control button forwards its click to the one active
 * protocolController, which SwitchHardware replaces whenever the detected type changes. The
 * "hide_control" PlayerPrefs flag is shared by OnEnable, SwitchHardware and the show/hide button.
 * It decides whether the control views are visible and whether the JieLi controller is paused, and
 * a 5-second coroutine later hides the top bar and border.
 */
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using UnityEngine.UI;

public class F360ControlController : MonoBehaviour
{	
    /// <summary>
    /// 远控设备
    /// </summary>
    JLRemoteDevice _remoteDevice;
    /// <summary>
    /// Fetches the singleton on first access and caches it; while GetInstance returns null, every
    /// access asks again.
    /// </summary>
    JLRemoteDevice remoteDevice
    {
        get
        {
            if (_remoteDevice == null)
                _remoteDevice = JLRemoteDevice.GetInstance();
            return _remoteDevice;
        }
    }
   
    //原生接口助手
    private NativeHelper nativeHelper;

    //所有控制View
    public CanvasGroup controlWrapper;

    public GameObject wifiWarnnigDialog;
    /// <summary>
    /// Gates the dialog calls in Connect and OnNetworkStateChanged so the dialog is shown or hidden
    /// only when its state differs.
    /// </summary>
    private bool wifiDialogShown; //是否显示Wifi提示界面

    public Button showHideButton;
    public Sprite showSprite;
    public Sprite hideSprite;
    public CanvasGroup topBarGroup;
    public CanvasGroup borderGroup;
    /// <summary>
    /// Holds the latest ScheduleHideViews run so OnTouchedMain can stop it before toggling the bars
    /// itself.
    /// </summary>
    public Coroutine hideCoroutine;

    //遥控器的wifi名 
    public string realtekWifiName;
    //视频播放view根节点
    public Transform background;

    //杰理设备obj
    public GameObject jieLiDeviceObj;
    //杰理库obj
    public GameObject jieLiProtocolObj;
    //杰理Obj
    public GameObject jieLiRTViewObj;

    //realtekd设备obj
    public GameObject realtekDeviceObj;
    //协议obj
    public GameObject realtekprotocolObj;
    //RTVIEW
    public GameObject realtekRTViewObj;

    //遥杆
    public Joystick leftJoystick;//左边的遥杆
    public Joystick rightJoystick;//右边的遥杆

    public Button previewButton;//SD卡预览按钮
    public Button photoButton; //拍照按钮
    public Button recordButton; //录像按钮
    public Text usedTimeText; //录像时间
    public GameObject recodingGroup; //录像时间所在group
    public Text fpsText;
    /// <summary>
    /// 起飞
    /// </summary>
    public Button takeOffButton;
    /// <summary>
    /// 降落
    /// </summary>
    public Button landButton;
    /// <summary>
    /// 翻滚
    /// </summary>
    public Button turnOutButton;
    /// <summary>
    /// 强制停止
    /// </summary>
    public Button stopButton;
    /// <summary>
    /// 延时
    /// </summary>
    public Text delayText;
    /// <summary>
    /// 静止高度
    /// </summary>
    public Button staticHeightButton;
    /// <summary>
    /// 重力
    /// </summary>
    public Button gravityButton;
    /// <summary>
    /// 模式
    /// </summary>
    public Button speedButton;
    /// <summary>
    /// 更多
    /// </summary>
    public Button moreButton;
    //是否打开更多设置
    public GameObject moreMenuGroup;
    //反向
    public Button revButton;
    //是否VR
    public Button vrButton;
    //无头模式
    public Button noHeadButton;
    //陀螺仪
    public Button gyroscopeButton;
    //模拟器
    public Button simulatorButton;
    //尺寸
    public Button sizeModeButton;
    //语音
    public Button voiceButton;
    //画画
    public Button drawingButton;
    //语音识别文字
    public Text speechText;
    //返回
    public Button returnButton;
    //水平
    public Seekbar AILSeekbar;
    //油门
    public Seekbar ELESeekbar;
    //航向
    public Seekbar RUDDSeekbar;
    //油门杆
    public GameObject gasJoystickGroup;
    //方向杆
    public GameObject dirJoystickGroup;
    //轨迹线
    public UILineRenderer uiLineRenderer;
    //陀螺仪小飞机
    public Image littleDrone;
    public Text unityFPSText;
    /// <summary>
    /// Frames counted since the last FPS reading; times is the timeSinceLevelLoad of that reading.
    /// </summary>
    public int frames;
    public float times;
    
    //自定键相关
    public CustomDataClient dataClient;

    /// <summary>
    /// Active per-hardware controller, created and replaced only by SwitchHardware; null until the
    /// first switch, which is why every click handler checks it.
    /// </summary>
    private ProtocolController protocolController;
    /// <summary>
    /// 控制台输出文本
    /// </summary>
    public Text consoleText;
    public NotificationCenter.Observer observer
        ;
    void Awake() {
        // Debug labels are hidden unless the debug view is on; Update likewise counts frames only
        // in debug mode.
        if (!App.showDebugView)
        {

            unityFPSText.gameObject.SetActive(false);
            fpsText.gameObject.SetActive(false);
           
        }
    }

    // Use this for initialization
    void Start()
    {

        // Any value other than Realtek, including Unknown, becomes JieLi. On the first enable
        // OnEnable runs before Start, so this overrides an Unknown result that DetectHardware
        // stored there.
        App.hardware = App.hardware == HardwardType.Realtek ? App.hardware : HardwardType.JieLi;

        // Keeps the display on for the whole control session.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Umeng.GA.StartLevel("控制界面");
    }
  
    void OnEnable()
    {
       
        // Appends each "Message" notification to the on-screen console; the cast requires the
        // payload to be a string.
        NotificationCenter.Instance.AddObserver("Message", delegate (string eventName, System.Object data) {
             consoleText.text += (string)data+"\n";
        });
        
        // nativeHelper must be set before DetectHardware on the next lines, which reads the SSID
        // through it.
        nativeHelper = GetComponent<NativeHelper>();
        nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);
       
        HideWifiWarnningDialog();
        HardwardType type = DetectHardware();
        // Unknown hardware still builds the JieLi stack so a controller exists, but Connect gets
        // the raw type and does nothing for Unknown.
        SwitchHardware(type == HardwardType.Realtek ? type : HardwardType.JieLi);
        Connect(type);

        // GetInt returns 0 when the key was never saved, so controls default to visible; 1 means
        // the user hid them last time.
        int hide = PlayerPrefs.GetInt("hide_control");
        Debug.Log("hide = " + hide);
        if (hide == 1)
        {
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            showHideButton.GetComponentInChildren<Text>().text = "Off";
            // When starting hidden, the top bar and border are also scheduled to disappear after 5
            // seconds.
            hideCoroutine = StartCoroutine(ScheduleHideViews());
        } else
        {
            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";
        }

        moreMenuGroup.SetActive(false);      
       
        
        // Each handler below passes its own button to the controller so the controller can act on
        // it; with no controller the click is ignored.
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
           if(protocolController!=null)
            {
                protocolController.Land();
            }
        });

        turnOutButton.onClick.AddListener(() =>
        {
           if(protocolController!=null)
            {
                protocolController.TurnOut();
            }
        });
        stopButton.onClick.AddListener(() =>
        {
          if(protocolController!=null)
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
           
            if(protocolController!=null)
            {
                protocolController.OnGravityClick(gravityButton);
            }
        });

        // The more menu is toggled locally and needs no controller.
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
            if (protocolController!=null)
            {
                protocolController.OnRevButtonClick(revButton);
            }
        });

        vrButton.onClick.AddListener(() =>
        {
            if(protocolController!=null)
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
        // returnButton is optional; Unity's bool conversion is false when it is unassigned, so no
        // listener is added then.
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
        // Undoes the OnEnable registrations so a later re-enable does not stack duplicate
        // listeners.
        NotificationCenter.Instance.RemoveObserver("Message");
        GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
        foreach (Button button in new Button[] { photoButton, recordButton, takeOffButton, landButton, turnOutButton, stopButton, staticHeightButton,
            gravityButton, moreButton, revButton, vrButton, noHeadButton, gyroscopeButton, speedButton,
            sizeModeButton, drawingButton, voiceButton })
        {
            // RemoveAllListeners drops every runtime listener on these buttons, not only the ones
            // added in OnEnable.
            button.onClick.RemoveAllListeners();
        }
        if (returnButton)
        {
            returnButton.onClick.RemoveAllListeners();
        }
    }

    

    /// <summary>
    /// On regaining focus the SSID is checked again and a known device is reconnected. Unlike
    /// OnNetworkStateChanged, the controller stack is not switched here. For an Unknown result,
    /// DetectHardware may still mark a JieLi device disconnected.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        Debug.Log("OnApplicationFocus " + focus);
        if (focus)
        {
            HardwardType type = DetectHardware();
            if (type != HardwardType.Unknown)
            {
                Connect(type);
            }
        }
    }

    void Update()
    {
        if (App.showDebugView)
        {
            frames++;
            // Counts Update calls until at least a second has passed. For example, 58 frames over
            // 1.01 s displays "Unity FPS: 58", then the count restarts from the current time.
            if ((Time.timeSinceLevelLoad - times) >= 1)
            {
                unityFPSText.text = "Unity FPS: " + frames;

                frames = 0;
                times = Time.timeSinceLevelLoad;
            }
        }
       
    }

    /// <summary>
    /// 根据wifi名判断是不是杰理的设备
    /// </summary>
    /// <param name="wifiName"></param>
    /// <returns></returns>
    bool isJLWifi(string wifiName)
    {
       return App.isJLWifi( wifiName);
    }
    
    HardwardType DetectHardware()
    {
        // The SSID is read through the helper each time it is used; App.currentWifiName keeps the
        // raw value for other code.
        App.currentWifiName =  nativeHelper.GetWifiSSID();
        string wifiName = nativeHelper.GetWifiSSID();
        Debug.Log("wifi name: " + wifiName);
        // The JieLi test runs first, so an SSID that passes both tests counts as JieLi.
        if (isJLWifi(wifiName))
        {
            Debug.Log("杰理的wifi");
            App.hardware = HardwardType.JieLi;
            App.preWifiName = nativeHelper.GetWifiSSID();
            

        } else if (wifiName.ToLower().StartsWith(realtekWifiName.ToLower()))
        {
            Debug.Log("Realtek的wifi");
            App.hardware = HardwardType.Realtek;
            App.preWifiName = nativeHelper.GetWifiSSID();


        } else
        {
            Debug.Log("未知wifi ");
            //未知wifi  主动取消杰理设备的连接
            if (App.hardware == HardwardType.JieLi)
            {
                remoteDevice.isConnected = false;
            }
            App.hardware = HardwardType.Unknown;
        }
        // The result is also left in App.hardware, which OpenSetting and Start read.
        return App.hardware;
    }
   
    /// <summary>
    /// 切换设备方案
    /// </summary>
    /// <param name="type"></param>
    void SwitchHardware(HardwardType type)
    {
        // For the requested type, removes the other type's device and creates its own device if
        // none exists. The controller and video view are rebuilt only when the current controller
        // is a different type. Repeated calls with the same type therefore keep the existing
        // controller and its state.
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
        
            // Replacing a Realtek controller destroys its video view and object and resumes
            // dataClient, which the Realtek branch pauses.
            if (!(protocolController is F360JL_SYSAREN_Controller))
            {
                Realtek_SYSAREN_Controller realtekController = protocolController as Realtek_SYSAREN_Controller;
                if (realtekController != null)
                {
                    Destroy(realtekController.rtPlayControl.gameObject);
                    Destroy(realtekController.gameObject);
                    dataClient.pause = false;
                }
                GameObject obj = Instantiate(jieLiProtocolObj);
                F360JL_SYSAREN_Controller jlController = obj.GetComponent<F360JL_SYSAREN_Controller>();
                // Joysticks and the recording group are passed before the shared wiring below,
                // which assigns the remaining controls.
                jlController.leftJoystick = leftJoystick;
                jlController.rightJoystick = rightJoystick;
                jlController.recodingGroup = recodingGroup;
                protocolController = jlController;
                GameObject rtObj = Instantiate(jieLiRTViewObj);
                // Zero offsets make the view exactly cover its anchor area inside background.
                // Scale is reset because SetParent keeps the world position and may change the
                // local scale.
                rtObj.transform.SetParent(background);
                RectTransform rectTransform = rtObj.GetComponent<RectTransform>();
                rectTransform.offsetMin = new Vector2(0,0);
                rectTransform.offsetMax = new Vector2(0, 0);
                rectTransform.localScale = new Vector3(1, 1, 1);
                jlController.rtPlayControl = rtObj.GetComponent<JLRTPlayControl>();
                jlController.rtPlayControl.fpsText = fpsText;
                // The JieLi stack does not use the recording timer or delay labels; the Realtek
                // controller is given both instead.
                usedTimeText.gameObject.SetActive(false);
                delayText.gameObject.SetActive(false);
                int hide = PlayerPrefs.GetInt("hide_control");

                // A new JieLi controller starts paused while controls are hidden, matching what
                // OnHideControlButtonClick does on toggle.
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
                Instantiate(realtekDeviceObj);
            }
             
            if (!(protocolController is Realtek_SYSAREN_Controller))
            {
                F360JL_SYSAREN_Controller jieLiController = protocolController as F360JL_SYSAREN_Controller;
                if (jieLiController != null)
                {
                    // Destroy takes effect at the end of the frame, so setting pause on the old
                    // controller right after still reaches it. dataClient stays paused while the
                    // Realtek stack is active.
                    Destroy(jieLiController.rtPlayControl.gameObject);
                    Destroy(jieLiController.gameObject);
                    jieLiController.pause = true;
                    dataClient.pause = true;
                }
                GameObject obj = Instantiate(realtekprotocolObj);
                Realtek_SYSAREN_Controller realtekController = obj.GetComponent<Realtek_SYSAREN_Controller>();
                realtekController.leftJoystick = leftJoystick;
                realtekController.rightJoystick = rightJoystick;
                realtekController.recodingGroup = recodingGroup;
                realtekController.usedTimeText = usedTimeText;//为了控制录像时间 这里传过去 2018.05.04
                // The Realtek controller gets the timer label and the SSID prefix used for
                // detection.
                realtekController.realtekWifiName = realtekWifiName;
                protocolController = realtekController;
                GameObject rtObj = Instantiate(realtekRTViewObj);
                rtObj.transform.SetParent(background);
                RectTransform rectTransform = rtObj.GetComponent<RectTransform>();
                rectTransform.offsetMin = new Vector2(0, 0);
                rectTransform.offsetMax = new Vector2(0, 0);
                rectTransform.localScale = new Vector3(1, 1, 1);

                
                realtekController.rtPlayControl =  rtObj.GetComponent<RealtekRTPlayControl>();
                realtekController.rtPlayControl.fpsText = fpsText;
                realtekController.rtPlayControl.delayText = delayText;
            }

        }


        // Runs on every call, even without a rebuild, and reassigns the same shared controls, data
        // client and seekbars to the current controller.
        if (protocolController != null)
        {
            //把toolKit中的控件赋值给protocolController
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
    /// Applies the connection step for the detected type; Unknown does nothing.
    /// </summary>
    void Connect(HardwardType type)
    {
        
        if (type == HardwardType.JieLi)
        {
            // A client is created only when not connected, so the repeated calls from focus and
            // network changes do not open extra clients.
            if(!remoteDevice.isConnected)
            {
                remoteDevice.CreateClient();
                if (wifiDialogShown)
                {
                    HideWifiWarnningDialog();
                }
            }
        
        }else if(type == HardwardType.Realtek)
        {
            if (wifiDialogShown)
            {
                HideWifiWarnningDialog();
            }

           // If a Realtek device exists, it is asked to set its time; the callback logs a
           // non-empty error, otherwise the returned message.
           RealtekRemoteDevice realtekRemoteDevice = RealtekRemoteDevice.GetInstance();
           if (realtekRemoteDevice!=null)
            {
                realtekRemoteDevice.SetTime(delegate (string error, string msg) {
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
    /// 显示 改变Wifi对话框
    /// </summary>
    public void ShowWifiWarnningDialog() 
    {
    }

    /// <summary>
    /// 隐藏wifi对话框
    /// </summary>
    public void HideWifiWarnningDialog()
    {
    }

    /// <summary>
    /// 网络发生了变化
    /// </summary>
    public void OnNetworkStateChanged()
    {
       // Logs the raw SSID; DetectHardware reads it again and also updates the App state.
       string wifiName = GetComponent<NativeHelper>().GetWifiSSID();
       Debug.Log("当前SSID "+wifiName);
        HardwardType type = DetectHardware();
        // On an unknown network the current controller stack is left in place and only the warning
        // dialog is requested.
        if(type == HardwardType.Unknown)
        {
            if (!wifiDialogShown)
            {
                ShowWifiWarnningDialog();
            }
           
        }else
        {
            // Switching must come first so Connect acts on the device instance of the new type.
            SwitchHardware(type);
            Connect(type);
        }
    }

    public void OpenMediaBrowserScene()
    {
        LoadManager.Instance.LoadSceneSync("360FMediaBrowser");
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
        // Picks the settings scene by the last detected hardware; Unknown falls back to the same
        // scene as JieLi.
        if (App.hardware == HardwardType.JieLi)
        {
            Application.LoadLevel("Settings");

        } else if (App.hardware == HardwardType.Realtek)
        {
            Application.LoadLevel("RealtekSettings");

        } else
        {
            Application.LoadLevel("Settings");

        }
    }


    //隐藏控制栏  2018.05.06
    public void OnHideControlButtonClick()
    {
        // Flips the saved flag, so the next OnEnable restores the same state. Showing resumes the
        // JieLi controller and hiding pauses it. The controller is then told the new state, read
        // back from the saved flag.
        int hide = PlayerPrefs.GetInt("hide_control");

        if (hide == 1)
        {
            PlayerPrefs.SetInt("hide_control", 0);
            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";
            if (protocolController is F360JL_SYSAREN_Controller)
            {
                F360JL_SYSAREN_Controller jl = protocolController as F360JL_SYSAREN_Controller;
                jl.pause = false;
            }
        }
        else
        {
            PlayerPrefs.SetInt("hide_control", 1);
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            // A pending run is not stopped when showing again; its HideViews call then does
            // nothing because the wrapper is active.
            hideCoroutine = StartCoroutine(ScheduleHideViews());
            showHideButton.GetComponentInChildren<Text>().text = "Off";
            if (protocolController is F360JL_SYSAREN_Controller)
            {
                F360JL_SYSAREN_Controller jl = protocolController as F360JL_SYSAREN_Controller;
                jl.pause = true;
            }

        }
        if (protocolController != null)
        {
            protocolController.OnControlWrapperHide(PlayerPrefs.GetInt("hide_control") == 1);
        }
    }

   
    public void HideViews()
    {
        // Acts only while the control wrapper is hidden. Every top-bar button, including
        // showHideButton, is made non-interactable so invisible buttons cannot be tapped.
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 0;
            borderGroup.alpha = 0;
            Button[] topBarButtons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (Button b in topBarButtons)
            {
                b.interactable = false;
            }
        }
    }


    public void ShowViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 1;
            borderGroup.alpha = 1;
            Button[] topBarButtons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (Button b in topBarButtons)
            {
                // In VR mode the show/hide button stays disabled even when the bar is shown.
                if (b == showHideButton)
                {
                    if (protocolController != null && protocolController.vrMode)
                    {
                        b.interactable = false;
                    }
                    else
                    {
                        b.interactable = true;
                    }
                   
                }else
                {
                    b.interactable = true;
                }

            }
        }
    }

    /// <summary>
    /// 延时5秒关闭控制栏 防止accident touch
    /// </summary>
    public IEnumerator ScheduleHideViews()
    {
        // Delay before the top bar and border are hidden, giving time after the controls are
        // hidden.
        yield return new WaitForSeconds(5);
        HideViews();
    }

    public void OnTouchedMain()
    {
        Debug.Log("OnTouchedMain");

        // Stops a pending auto-hide so it cannot hide a bar the user has just brought back; no new
        // timer is started here.
        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
        }
        
        // Alpha 0 means the bars were hidden, so a touch shows them; otherwise they hide at once,
        // but only while the control wrapper is hidden.
        if (topBarGroup.alpha ==0)
        {
          
            ShowViews();
           
        }
        else    
        {
            HideViews();
          

        }
    }

    

}
