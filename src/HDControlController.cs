/*
 * Drives the drone control screen. It reads the current Wi-Fi SSID to classify the connected
 * hardware, creates the matching device and protocol objects, and hands the UI widgets to the
 * protocol controller, which receives the button clicks. OnEnable always builds the JieLi setup
 * and then connects with whichever type was detected. Later network changes repeat detection,
 * switching and connecting, and regained focus repeats detection and connecting. App.hardware,
 * App.currentWifiName and App.preWifiName are shared state written by detection. The saved
 * hide_control preference decides whether the control overlay starts hidden and whether the
 * controller is paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class HDControlController : MonoBehaviour
{
    JLRemoteDevice _remoteDevice;
    /// <summary>
    /// Fetches the JLRemoteDevice singleton on first use and caches it. While GetInstance returns
    /// null, each access asks again.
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

    NativeHelper nativeHelper;

    public CanvasGroup controlWrapper;
    public GameObject wifiWarnnigDialog;

    bool wifiDialogShown = false;
    public Button showHideButton;
    public Sprite showSprite;
    public Sprite hideSprite;
    public CanvasGroup topBarGroup;
    public CanvasGroup borderGroup;
    /// <summary>
    /// Handle of the pending ScheduleHideViews run, kept so that a tap on the main view can cancel
    /// the delayed hide.
    /// </summary>
    public Coroutine hideCoroutine;
    /// <summary>
    /// SSID prefix that marks a Realtek network, compared ignoring case in DetectHardware.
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
    public Button cardRecordButton;
    public Text usedTimeText;
    
    /// <summary>
    /// These groups are handed to the JieLi protocol controller when it is created.
    /// </summary>
    public GameObject recodingGroup; //红点闪烁组
    public GameObject cardRecodingGroup;

	public Text fpsText; //视频流FPS

    //操作按钮组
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

    //更多控制菜单按钮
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

    //微调按钮组
    public Seekbar AILSeekbar;
    public Seekbar ELESeekbar;
    public Seekbar RUDDSeekbar;
    public GameObject gasJoystickGroup;
    public GameObject dirJoystickGroup;

    public UILineRenderer uiLineRenderer;
    public Image littleDrone;

	public Text unityFPSText; //显示Unity刷新fps

    /// <summary>
    /// frames and times hold the frame count and the level time at which counting restarted, so
    /// Update can show Unity FPS once per second.
    /// </summary>
    public int frames;
    public float times;

    public CustomDataClient dataClient;

    /// <summary>
    /// Created once by the JieLi branch of SwitchHardware and reused after that; the Realtek branch
    /// never creates one, so every click handler checks it for null.
    /// </summary>
    HD_SYSAREN_Controller protocolController;

	public Text consoleText;

    public NotificationCenter.Observer observer;

    //底部按钮组
    public Image bottomBG;
    public Sprite bottomUp;
    public Sprite bottomDown;
    public Button bottomButton;
    public CanvasGroup bottomWrapper;
    public Button bottomReturnButton;

    public Image voiceImg;

    //全屏显示按钮
    public Button fullReturnButton;
    public Button onOffButton;
    public Button mediaButton;
    public Button fuweiButton;

    /// <summary>
    /// isBottomShow tracks the bottom panel position. isFullScreen is set when
    /// OnHideControlButtonClick hides the controls and cleared by OnFullReturnButtonClick.
    /// </summary>
    bool isBottomShow;
    bool isFullScreen;

	/// <summary>
	/// Hides both FPS readouts unless the debug view is on; Update also counts frames only in debug
	/// mode.
	/// </summary>
	void Awake()
	{
		if (!App.showDebugView)
		{
			unityFPSText.gameObject.SetActive(false);
			fpsText.gameObject.SetActive(false);
		}
	}

    void Start()
    {
        // Keeps the screen awake while this controller runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Umeng.GA.StartLevel("控制界面");
    }

    /// <summary>
    /// Subscribes to messages and network events, detects the hardware, builds the JieLi objects,
    /// connects, restores the hidden-controls preference and wires the buttons. OnDisable undoes
    /// the subscriptions and the button wiring.
    /// </summary>
    void OnEnable()
    {
        // Appends each posted Message payload to the on-screen console. The payload is cast to
        // string, so non-string data throws InvalidCastException.
        NotificationCenter.Instance.AddObserver("Message", (eventName, data) => {
            consoleText.text += (string)data + "\n";
        });

		nativeHelper = GetComponent<NativeHelper>();
		// Network changes re-run detection and connection through OnNetworkStateChanged.
		nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);

		HideWifiWarnningDialog();

        //进来一直是杰理的
        HardwardType type = DetectHardware();

        // Detection runs first so that App.hardware and App.currentWifiName are updated, but scene
        // objects are built for JieLi here whatever was detected. Connect then uses the detected
        // type: on a Realtek network no Realtek device is created by this method, and on an
        // unknown network Connect does nothing.
        SwitchHardware(HardwardType.JieLi);

        Connect(type);

        // hide_control is 1 when the user chose to hide the controls. A missing key reads as 0, so
        // the controls show by default.
        int hide = PlayerPrefs.GetInt("hide_control");
        Debug.Log("hide = " + hide);
        if(hide == 1)
        {
            controlWrapper.alpha = 0f;
            controlWrapper.gameObject.SetActive (false);
            showHideButton.GetComponentInChildren<Text>().text = "Off";
            // The five-second timer fades the top bar and border, which HideViews only does while
            // the overlay is inactive.
            hideCoroutine = StartCoroutine(ScheduleHideViews());
        }
        else
        {
            controlWrapper.alpha = 1f;
            controlWrapper.gameObject.SetActive(true);
        }

        // The extra-options menu starts closed each time; moreButton toggles it.
        moreMenuGroup.SetActive(false);

        #region 注册菜单点击事件
        // Each handler below forwards to the protocol controller and does nothing while it is
        // null.
        photoButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnPhotoClick(photoButton);
            }
        });

        recordButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnRecordClick(recordButton);
            }
        });

        takeOffButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.TakeOff();
            }
        });

        landButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.Land();
            }
        });

        turnOutButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.TurnOut();
            }
        });

        stopButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.Stop();
            }
        });

        staticHeightButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnStaticHeightClick(staticHeightButton);
            }
        });

        gravityButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnGravityClick(gravityButton);
            }
        });

        moreButton.onClick.AddListener(() => {
            if(moreMenuGroup.activeSelf)
            {
                moreMenuGroup.SetActive(false);
            }
            else
            {
                moreMenuGroup.SetActive(true);
            }
        });

        revButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnRevButtonClick(revButton);
            }
        });

        vrButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnVRButtonClick(vrButton);
            }
        });

        noHeadButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnNoHeadButtonClick(noHeadButton);
            }
        });

        gyroscopeButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnGyroscopeButtonClick(gyroscopeButton);
            }
        });

        speedButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnSpeedButtonClick(speedButton);
            }
        });

        sizeModeButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnSizeModeButtonClick(sizeModeButton);
            }
        });

        drawingButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnDrawingModeButtonClick(drawingButton);
            }
        });

        voiceButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnVoiceButtonClick(voiceButton);
            }
        });

        returnButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnReturnBackButtonClick(returnButton);
            }
        });

        bottomReturnButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnBottomReturnButtonClick(bottomReturnButton);
            }
        });

        cardRecordButton.onClick.AddListener(() => {
            if(protocolController != null)
            {
                protocolController.OnCardRecordClick(cardRecordButton);
            }
        });
        #endregion

    }

    void OnDisable()
    {
        // Removes the console observer registered in OnEnable, looked up by event name.
        NotificationCenter.Instance.RemoveObserver("Message");

		// Clears all runtime listeners on the network event, not only the one added in OnEnable.
		GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
		// The array lists the same twenty buttons that OnEnable wires, so a later OnEnable starts
		// from empty listener lists. A button wired there must also be listed here, or its handler
		// stacks up on each re-enable.
		foreach (Button button in new Button[] { photoButton, recordButton, takeOffButton, landButton, turnOutButton, stopButton, staticHeightButton,
			gravityButton, moreButton, revButton, vrButton, noHeadButton, gyroscopeButton, speedButton,
			sizeModeButton, drawingButton, voiceButton, returnButton, bottomReturnButton, cardRecordButton })
		{
			button.onClick.RemoveAllListeners();
		}
    }

    /// <summary>
    /// Re-detects the network when focus returns and reconnects for a known type. Unlike
    /// OnNetworkStateChanged, it does not call SwitchHardware.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        Debug.Log ("OnApplicationFocus " + focus);
        if (focus)
        {
            // The return value is ignored because App.hardware holds the same result.
            DetectHardware ();
            if (App.hardware != HardwardType.Unknown)
            {
                Connect (App.hardware);
            }
        }
    }

	void Update()
	{
		if (App.showDebugView)
		{
			frames++;
			// Once at least one second of level time has passed, frames is the count for that
			// window. For example, 58 frames over 1.02 s shows "Unity FPS: 58" and restarts the
			// count.
			if (Time.timeSinceLevelLoad - times >= 1) {
				//显示fps
				unityFPSText.text = "Unity FPS: " + frames;
				frames = 0;
				times = Time.timeSinceLevelLoad;
			}
		}
	}


    /// <summary>
    /// 验证是否是杰理的wifi
    /// </summary>
    /// <returns><c>true</c>, if JL wifi was ised, <c>false</c> otherwise.</returns>
    /// <param name="wifiName">Wifi name.</param>
    bool isJLWifi(string wifiName)
    {
        // Delegates the SSID test to App.
        return App.isJLWifi (wifiName);
    }

    private HardwardType DetectHardware()
	{
        // Stores the SSID globally before classifying it. The SSID is read again for each
        // comparison and assignment below.
        App.currentWifiName = nativeHelper.GetWifiSSID();

        string currentWifiName = nativeHelper.GetWifiSSID ();
        Debug.Log ("wifi name: " + currentWifiName);
		// JieLi is tested first, so an SSID that matches both rules counts as JieLi. Realtek
		// matches by prefix ignoring case: with realtekWifiName "Abc", the SSID "ABC_12" counts as
		// Realtek.
		if (isJLWifi(currentWifiName))
		{
			Debug.Log ("杰理的wifi");
			App.hardware = HardwardType.JieLi;
            // preWifiName changes only for recognised networks, so after a move to an unknown
            // network it still holds the last device SSID.
            App.preWifiName = nativeHelper.GetWifiSSID ();
		}
		else if (currentWifiName.ToLower().StartsWith (realtekWifiName.ToLower()))
		{
            
			Debug.Log ("Realtek的wifi");
			App.hardware = HardwardType.Realtek;
            App.preWifiName = nativeHelper.GetWifiSSID ();
		}
		else
		{
            Debug.Log("未知wifi ");

            // Leaving a JieLi network marks the JieLi device disconnected, so a later
            // Connect(JieLi) creates a fresh client instead of skipping.
            if (App.hardware == HardwardType.JieLi)
            {
                remoteDevice.isConnected = false;
            }
			App.hardware = HardwardType.Unknown;
		}

        return App.hardware;
	}

    /// <summary>
    /// Keeps one device singleton per type by destroying the other type's instance and
    /// instantiating the prefab when the wanted one is missing. For JieLi it also builds the
    /// protocol controller and its video view once, then reuses them on later calls.
    /// </summary>
    private void SwitchHardware(HardwardType type)
	{
		if (type == HardwardType.JieLi)
		{
            if(RealtekRemoteDevice.GetInstance() != null)
            {
                RealtekRemoteDevice.GetInstance().Destroy();
            }

            if(JLRemoteDevice.GetInstance() == null)
            {
                //Instantiate device
                Instantiate(jieLiDeviceObj);
            }

            if(protocolController == null)
            {
                //Instantiate proto
                GameObject jieliProtocolObject = Instantiate(jieLiProtocolObj);
                HD_SYSAREN_Controller controller = jieliProtocolObject.GetComponent<HD_SYSAREN_Controller>();
                controller.leftJoystick = leftJoystick;
                controller.rightJoystick = rightJoystick;
                controller.recodingGroup = this.recodingGroup;
                controller.cardRecodingGroup = this.cardRecodingGroup;

                protocolController = controller;

                //Instantiate views
                GameObject jlRTViewObject = Instantiate(jieLiRTViewObj);
                // After reparenting under the background, zeroed offsets make the view fill its
                // anchored area, and the scale is reset to 1.
                jlRTViewObject.transform.SetParent(this.background);
                var rect = jlRTViewObject.GetComponent<RectTransform>();
                rect.offsetMin = new Vector2(0,0);
                rect.offsetMax = new Vector2(0,0);
                rect.localScale = new Vector3(1,1,1);
                controller.rtPlayControl = jlRTViewObject.GetComponent<JLRTPlayControl>();
                // The video view writes its stream FPS into the shared fpsText.
                controller.rtPlayControl.fpsText = fpsText;

                // On the JieLi path, the recording-time and delay labels are hidden.
                usedTimeText.gameObject.SetActive(false);
                delayText.gameObject.SetActive(false);

                // Pauses the new controller when the controls were left hidden, matching what
                // OnHideControlButtonClick does.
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

            if(RealtekRemoteDevice.GetInstance() == null)
            {
                //Instantiate device
                Instantiate(realtekDeviceObj);
            }
		}

	    // Runs on every call, including Realtek and Unknown, so an existing controller always
	    // holds the current widget references.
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
            protocolController.bottomWrapper = bottomWrapper;
            protocolController.bottomReturnButton = bottomReturnButton;
            protocolController.voiceImg = voiceImg;
        }
    }

    /// <summary>
    /// For JieLi, creates a client only when not already connected, so repeated focus and network
    /// events open no extra clients. For Realtek, sends a time-setting request when the Realtek
    /// instance exists. Unknown does nothing.
    /// </summary>
    void Connect (HardwardType type)
	{
		if (type == HardwardType.JieLi)
		{
            if(!remoteDevice.isConnected)
            {
				remoteDevice.CreateClient();
                if(wifiDialogShown)
                {
                    HideWifiWarnningDialog();
                }
            }
		}
		else if (type == HardwardType.Realtek)
		{
            if(wifiDialogShown)
            {
                HideWifiWarnningDialog();
            }

            if (RealtekRemoteDevice.GetInstance() != null)
            {
                // An empty or null error means success, and the message is then logged.
                RealtekRemoteDevice.GetInstance().SetTime((error, msg) => {
                    if(!string.IsNullOrEmpty(error))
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

    #region WIFI UI界面操作
    //WIFI连接提示
    public void ShowWifiWarnningDialog()
    {
    }

    public void HideWifiWarnningDialog()
    {
    }
    #endregion


	#region 网络状态监听

	/// <summary>
	/// On an unknown network only the warning is offered and the hardware objects stay as they are.
	/// Otherwise SwitchHardware runs before Connect, so the Realtek instance exists before Connect
	/// sets its time.
	/// </summary>
	public void OnNetworkStateChanged()
	{
		// The SSID is only logged here; DetectHardware reads it again itself.
		string ssid = GetComponent<NativeHelper>().GetWifiSSID();
		Debug.Log("当前SSID " + ssid);

		HardwardType type = DetectHardware();

        if (type == HardwardType.Unknown)
        {
            if (!wifiDialogShown)
            {
                ShowWifiWarnningDialog ();
            }
        }
        else
        {
            SwitchHardware (type);
            Connect (type);
        }
	}

    #endregion


    #region UI界面操作 
    public void OpenMediaBrowserScene()
    {
        // Uses LoadManager's synchronous load, whereas the simulator uses LoadScene.
        LoadManager.Instance.LoadSceneSync("HDMediaBrowser");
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
    /// Picks the settings scene by detected hardware; Unknown falls back to the JieLi settings
    /// scene.
    /// </summary>
    public void OpenSetting()
    {
        if(App.hardware == HardwardType.JieLi)
        {
            Application.LoadLevel("Settings");
        }
        else if(App.hardware == HardwardType.Realtek)
        {
            Application.LoadLevel("RealtekSettings");
        }
        else
        {
            Application.LoadLevel("Settings");
        }
    }

    /// <summary>
    /// Toggles the saved hide_control flag. Showing restores the overlay and bottom panel and
    /// resumes the controller. Hiding removes both, enters full-screen mode with only the
    /// full-return button plus ten buttons that a tap brings back, and pauses the controller.
    /// </summary>
    public void OnHideControlButtonClick()
    {
        int hide = PlayerPrefs.GetInt("hide_control");
        if(hide == 1)
        {
            PlayerPrefs.SetInt("hide_control", 0);
            controlWrapper.alpha= 1;
            controlWrapper.gameObject.SetActive(true);
            bottomWrapper.gameObject.SetActive(true);
         
            if (protocolController != null)
            {
               protocolController.pause = false;
            }
        }
        else
        {
            PlayerPrefs.SetInt("hide_control", 1);
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            bottomWrapper.gameObject.SetActive(false);

            //全屏显示按
            fullReturnButton.gameObject.SetActive(true);
            vrButton.gameObject.SetActive(false);
            onOffButton.gameObject.SetActive(false);
            fuweiButton.gameObject.SetActive(false);
            mediaButton.gameObject.SetActive(false);
            gravityButton.gameObject.SetActive(false);
            revButton.gameObject.SetActive(false);
            speedButton.gameObject.SetActive(false);
            noHeadButton.gameObject.SetActive(false);
            photoButton.gameObject.SetActive(false);
            recordButton.gameObject.SetActive(false);
            isFullScreen = true;

            if (protocolController != null)
            {
                protocolController.pause = true;
            }
        }
    }

    /// <summary>
    /// Acts only while the control overlay is inactive. It fades the top bar and border and
    /// disables the top-bar buttons so invisible buttons cannot be tapped.
    /// </summary>
    public void HideViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 0;
            borderGroup.alpha = 0;
            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (var btn in buttons)
            {
                btn.interactable = false;
            }
        }
    }

    /// <summary>
    /// Reverses HideViews, but keeps showHideButton disabled while the controller is in VR mode.
    /// </summary>
    public void ShowViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 1;
            borderGroup.alpha = 1;

            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (var btn in buttons) 
            {
                if (btn== showHideButton && protocolController != null && protocolController.vrMode) 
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
    /// Waits five seconds, then calls HideViews. OnTouchedMain stops this run if the user taps
    /// first.
    /// </summary>
    public IEnumerator ScheduleHideViews()
    {
        yield return new WaitForSeconds(5);
        HideViews();
    }
    #endregion

    #region 按键点击事件（底层层层分发、处理）
    /// <summary>
    /// Cancels any pending auto-hide and restores the ten full-screen buttons when in full-screen
    /// mode. It then toggles the top bar by its alpha: 0 shows it, and any other value hides it.
    /// </summary>
    public void OnTouchedMain()
    {
        Debug.Log("OnTouchedMain");
        if(hideCoroutine != null)
        {
            this.StopCoroutine(hideCoroutine);
        }

        if(isFullScreen)
        {
            vrButton.gameObject.SetActive(true);
            onOffButton.gameObject.SetActive(true);
            fuweiButton.gameObject.SetActive(true);
            mediaButton.gameObject.SetActive(true);
            gravityButton.gameObject.SetActive(true);
            revButton.gameObject.SetActive(true);
            speedButton.gameObject.SetActive(true);
            noHeadButton.gameObject.SetActive(true);
            recordButton.gameObject.SetActive(true);
            photoButton.gameObject.SetActive(true);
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

    /// <summary>
    /// Slides the bottom panel between anchored y of -56 when collapsed and 84.5 when open, and
    /// swaps the arrow sprite to match.
    /// </summary>
    public void OnBottomButonTouch()
    {
        if(isBottomShow)
        {
            bottomBG.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -56, 0);
            bottomButton.GetComponent<Image>().sprite = bottomUp;
            isBottomShow = false;
        }
        else
        {
            bottomBG.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 84.5f, 0);
            bottomButton.GetComponent<Image>().sprite = bottomDown;
            isBottomShow = true;
        }
    }

    /// <summary>
    /// Leaves full-screen mode. It clears the saved hide flag, shows the overlay, the bottom panel
    /// and the ten buttons, hides itself, resumes the controller and turns the video's VR display
    /// off.
    /// </summary>
    public void OnFullReturnButtonClick()
    {
        isFullScreen = false;

        PlayerPrefs.SetInt("hide_control", 0);

        controlWrapper.alpha = 1;
        controlWrapper.gameObject.SetActive(true);
        bottomWrapper.gameObject.SetActive(true);

        fullReturnButton.gameObject.SetActive(false);
        vrButton.gameObject.SetActive(true);
        onOffButton.gameObject.SetActive(true);
        fuweiButton.gameObject.SetActive(true);
        mediaButton.gameObject.SetActive(true);
        gravityButton.gameObject.SetActive(true);
        revButton.gameObject.SetActive(true);
        speedButton.gameObject.SetActive(true);
        noHeadButton.gameObject.SetActive(true);
        photoButton.gameObject.SetActive(true);
        recordButton.gameObject.SetActive(true);

        if (protocolController != null)
        {
            protocolController.pause = false;
        }

        protocolController.rtPlayControl.VRMode = false;
    }
    #endregion
}
