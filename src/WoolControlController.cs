/*
 * Runs the flight-control screen. On enable it reads the Wi‑Fi SSID to choose the JieLi or Realtek
 * path, then creates the matching device singleton, protocol controller and video view, and gives
 * that controller the shared scene widgets. Most control buttons forward clicks to whichever
 * controller is current at click time. Network-state changes repeat detection and either switch
 * hardware or load a warning scene, while regaining focus re-detects and reconnects. A saved
 * "hide_control" preference, mirrored into the JieLi controller's pause and isUIOn flags, decides
 * whether the control overlay is hidden, and touches on the main area fade the top bar in and out.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Needs a NativeHelper component on the same GameObject, fetched in OnEnable and again in
/// OnDisable.
/// </summary>
public class WoolControlController : MonoBehaviour
{

    private JLRemoteDevice _remoteDevice;

    /// <summary>
    /// Asks JLRemoteDevice.GetInstance() for the device and caches it on first use. While
    /// GetInstance returns null, nothing is cached and every access asks again.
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
    /// Set in OnEnable before DetectHardware runs, because DetectHardware reads the SSID through
    /// it.
    /// </summary>
    private NativeHelper nativeHelper;

    public CanvasGroup controlWrapper;

    public GameObject wifiWarnnigDialog;

    /// <summary>
    /// Gates the calls to ShowWifiWarnningDialog and HideWifiWarnningDialog in
    /// OnNetworkStateChanged and Connect.
    /// </summary>
    private bool wifiDialogShown;

    public Button showHideButton;

    public Sprite showSprite;

    public Sprite hideSprite;

    public CanvasGroup topBarGroup;
    public CanvasGroup borderGroup;

    /// <summary>
    /// Handle to the pending ScheduleHideViews timer, so OnTouchedMain can cancel it.
    /// </summary>
    public Coroutine hideCoroutine;

    /// <summary>
    /// SSID prefix that identifies Realtek hardware, compared case-insensitively in DetectHardware
    /// and also passed to the Realtek controller.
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

    public Button drawingButton;

    public Text speechText;

    public Seekbar AILSeekbar;

    public Seekbar ELESeekbar;

    public Seekbar RUDDSeekbar;

    public GameObject gasJoystickGroup;

    public GameObject dirJoystickGroup;

    public UILineRenderer uiLineRenderer;

    public Image littleDrone;

    public Text unityFPSText;

    /// <summary>
    /// Frames counted since times was last reset. Update shows the count once per second.
    /// </summary>
    public int frames;

    public float times = 0;

    public CustomDataClient dataClient;

    /// <summary>
    /// The hardware-specific controller built by SwitchHardware. It is null until the first switch,
    /// and its runtime type tells which hardware stack is live.
    /// </summary>
    private ProtocolController protocolController;

    public Text consoleText;

    public NotificationCenter.Observer observer;
    public Sprite OnSprite;
    public Sprite OffSprite;

    /// <summary>
    /// Hides both FPS labels unless the debug view is on. Update skips counting in the same case.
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
        // Keeps the display awake while the control screen is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Reports entry into this screen to analytics under the escaped level name.
        Umeng.GA.StartLevel("\u63a7\u5236\u754c\u9762");
    }

    void OnEnable()
    {
        // Appends each "Message" notification's payload to the console text as one line. The
        // payload is cast to String, so it must be a string or null.
        NotificationCenter.Instance.AddObserver("Message", delegate (string eventName, object data)
        {
            consoleText.text = consoleText.text + (String)data + "\n";

        });

        // The listener added here is removed in OnDisable, so repeated enables do not stack
        // listeners.
        nativeHelper = GetComponent<NativeHelper>();
        nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);
        HideWifiWarnningDialog();
        // An Unknown result still builds the JieLi stack so the screen has a controller. Connect
        // gets the original type, so for Unknown nothing connects.
        HardwardType type = DetectHardware();
        SwitchHardware(type == HardwardType.Realtek ? type : HardwardType.JieLi);

        Connect(type);
		
		
        // GetInt returns 0 when the key has never been saved, so the overlay starts visible by
        // default.
        int hide = PlayerPrefs.GetInt("hide_control");
        Debug.Log("hide = " + hide);
        // The hidden state also starts the 5-second timer that fades the top bar. The JieLi
        // controller's pause flag was already set from this same preference in SwitchHardware if
        // that call created it.
        if (hide == 1)
        {
            //将图标设为hide图标
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            showHideButton.GetComponent<Image>().sprite=OffSprite;
            hideCoroutine = StartCoroutine(ScheduleHideViews());

            // Only the JieLi controller has isUIOn. The Realtek controller is left as it is.
            if (protocolController is ZendetecJL_SYSAREN_Controller)
            {
                ZendetecJL_SYSAREN_Controller jlController = protocolController as ZendetecJL_SYSAREN_Controller;
                jlController.isUIOn = false;

            }
        }
        else
        {
            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponent<Image>().sprite = OnSprite;
            if (protocolController is ZendetecJL_SYSAREN_Controller)
            {
                ZendetecJL_SYSAREN_Controller jlController = protocolController as ZendetecJL_SYSAREN_Controller;
                jlController.isUIOn = true;

            }
        }

        // The "more" menu always starts closed, whatever state it had before.
        moreMenuGroup.SetActive(false);

        // Each lambda reads the protocolController field when clicked, not when subscribed. Clicks
        // therefore reach the controller installed by the latest SwitchHardware and do nothing
        // while it is null.
        photoButton.onClick.AddListener(() => {
            if (protocolController != null)
            {
                protocolController.OnPhotoClick(photoButton);
            }
        });

        recordButton.onClick.AddListener(() => {
            if (protocolController != null)
            {
                protocolController.OnRecordClick(recordButton);
            }
        });
        
        takeOffButton.onClick.AddListener(() => {
            if (protocolController != null)
            {
                protocolController.TakeOff();
            }
        });

        landButton.onClick.AddListener(() => {
            if (protocolController != null)
            {
                protocolController.Land();
            }
        });

        turnOutButton.onClick.AddListener(() => {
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

        staticHeightButton.onClick.AddListener(() => {
            if (protocolController != null)
            {
                protocolController.OnStaticHeightClick(staticHeightButton);
            }
        });

        gravityButton.onClick.AddListener(() => {
            if (protocolController != null)
            {
                protocolController.OnGravityClick(gravityButton);
            }
        });

        // The only button handled locally: it opens or closes the extra menu without involving the
        // controller.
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

        speedButton.onClick.AddListener(() => {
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

    }

    void OnDisable()
    {
        // Undoes the subscriptions made in OnEnable. RemoveAllListeners also clears any other
        // listeners on the network event and on these buttons.
        NotificationCenter.Instance.RemoveObserver("Message");
        GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
        foreach (Button button in new Button[] { photoButton, recordButton, takeOffButton, landButton, turnOutButton, stopButton, staticHeightButton,
            gravityButton, moreButton, revButton, vrButton, noHeadButton, gyroscopeButton, speedButton,
            sizeModeButton, drawingButton })
        {
            button.onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Regaining focus refreshes App.hardware and reconnects when the SSID is recognised. It does
    /// not call SwitchHardware, so the controller type stays as it is until a network-state change.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        Debug.Log("OnApplicationFocus " + focus);
        if (focus)
        {
            // The return value is unused because DetectHardware also stores its result in
            // App.hardware.
            DetectHardware();
            if (App.hardware != HardwardType.Unknown)
            {
                Connect(App.hardware);
            }
        }
    }

    /// <summary>
    /// Counts frames and shows the count each time at least one second has passed. For example, 58
    /// frames by the time timeSinceLevelLoad is 1.02 s past the last reset shows "Unity FPS: 58",
    /// then the count restarts.
    /// </summary>
    void Update()
    {
        if (App.showDebugView)
        {
            this.frames += 1;
            if ((Time.timeSinceLevelLoad - this.times) >= 1)
            {
                this.unityFPSText.text = "Unity FPS: " + this.frames;

                this.frames = 0;
                this.times = Time.timeSinceLevelLoad;
            }
        }
    }

    bool isJLWifi(string wifiName)
    {
        return App.isJLWifi(wifiName);
    }

    /// <summary>
    /// Sets App.currentWifiName, App.hardware and, for recognised networks, App.preWifiName. The
    /// JieLi test runs first, so an SSID matching both rules counts as JieLi.
    /// </summary>
    HardwardType DetectHardware()
    {
        App.currentWifiName = nativeHelper.GetWifiSSID();
        String wifiName = nativeHelper.GetWifiSSID();
        Debug.Log("wifi name: " + wifiName);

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
            // Leaving a JieLi network marks the JieLi device as disconnected, so Connect creates a
            // new client once that network is seen again.
            if (App.hardware == HardwardType.JieLi)
            {
                remoteDevice.isConnected = false;
            }
            App.hardware = HardwardType.Unknown;
        }

        return App.hardware;
    }

    /// <summary>
    /// Removes the other vendor's device singleton and creates this vendor's one if it is missing.
    /// The controller and video view are rebuilt only when the current controller is of a different
    /// type, so a repeat call with the same type just re-wires the shared references at the end.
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
            // Also true when protocolController is still null, which covers the first call.
            if (!(protocolController is ZendetecJL_SYSAREN_Controller))
            {
                Realtek_SYSAREN_Controller realtekController = protocolController as Realtek_SYSAREN_Controller;
                if (realtekController != null)
                {
                    Destroy(realtekController.rtPlayControl.gameObject);
                    Destroy(realtekController.gameObject);
                    // Resumes the data client that the Realtek path paused.
                    dataClient.pause = false;
                }
                GameObject protocolObj = Instantiate(jieLiProtocolObj);
                ZendetecJL_SYSAREN_Controller jlController = protocolObj.GetComponent<ZendetecJL_SYSAREN_Controller>();

                jlController.leftJoystick = leftJoystick;
                jlController.rightJoystick = rightJoystick;
                jlController.recodingGroup = recodingGroup;
                protocolController = jlController;

                GameObject rtViewObj = Instantiate(jieLiRTViewObj);
                // SetParent keeps world scale by default, so scale is reset to 1 and both offsets
                // are set to zero to make the view match its anchors inside background.
                rtViewObj.transform.SetParent(background);
                RectTransform rt = rtViewObj.GetComponent<RectTransform>();
                rt.offsetMin = new Vector2(0, 0);
                rt.offsetMax = new Vector2(0, 0);
                rt.localScale = new Vector3(1, 1, 1);

                jlController.rtPlayControl = rtViewObj.GetComponent<JLRTPlayControl>();
                jlController.rtPlayControl.fpsText = fpsText;
				
                // The JieLi path has no use for these labels. The Realtek path passes usedTimeText
                // and delayText to its controller instead.
                usedTimeText.gameObject.SetActive(false);
                delayText.gameObject.SetActive(false);
                // The new JieLi controller starts paused when the overlay was saved as hidden (1),
                // and runs otherwise.
                int hide = PlayerPrefs.GetInt("hide_control");
                if(hide == 1)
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
                ZendetecJL_SYSAREN_Controller jieLiController = protocolController as ZendetecJL_SYSAREN_Controller;
                if (jieLiController != null)
                {
                    Destroy(jieLiController.rtPlayControl.gameObject);
                    Destroy(jieLiController.gameObject);
                    jieLiController.pause = true;
                    // The data client stays paused while the Realtek stack is active, until a
                    // switch back to JieLi resumes it.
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
                rt.localScale = new Vector3(1, 1, 1);

                realtekController.rtPlayControl = rtViewObj.GetComponent<RealtekRTPlayControl>();
                realtekController.rtPlayControl.fpsText = fpsText;
                realtekController.rtPlayControl.delayText = delayText;
            }
        }

        // Shared widgets are reassigned on every call, even when the controller was not rebuilt.
        if (protocolController != null)
        {
            protocolController.recordButton = recordButton;
			//hide
			protocolController.showHideButton=showHideButton;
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
        }
    }

    /// <summary>
    /// For JieLi, a client is created only when the device reports it is not connected. For
    /// Realtek, a time-sync request is sent and its result logged. Unknown does nothing.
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
            if (RealtekRemoteDevice.GetInstance() != null)
            {
                // The callback receives an error string and a message. A non-empty error is logged
                // as an error, otherwise the message is logged.
                RealtekRemoteDevice.GetInstance().SetTime(delegate (string error, string msg) {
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
        // Application.LoadLevel replaces the whole current scene with the warning scene.
        Application.LoadLevel("NotRightWifiScene");
    }

    public void HideWifiWarnningDialog()
    {
    }

    /// <summary>
    /// On an unrecognised network it loads the warning scene unless wifiDialogShown is set. On a
    /// recognised one it rebuilds the hardware stack, but does not call Connect here.
    /// </summary>
    public void OnNetworkStateChanged()
    {
        HardwardType type = DetectHardware();

        if (type == HardwardType.Unknown)
        {//wifi不匹配
            if (!wifiDialogShown)
            {
                ShowWifiWarnningDialog();
            }
        }
        else
        { //wifi匹配了
            SwitchHardware(type);
        }
    }

    public void OpenMediaBrowserScene()
    {
        LoadManager.Instance.LoadSceneSync("ZendetecMediaBrowser");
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
    /// Only Realtek has its own settings scene. JieLi and Unknown both open "Settings".
    /// </summary>
    public void OpenSetting()
    {
        if (App.hardware == HardwardType.JieLi)
        {
            Application.LoadLevel ("Settings");
        }
        else if (App.hardware == HardwardType.Realtek)
        {
            Application.LoadLevel("RealtekSettings");
        }
        else
        {
            Application.LoadLevel ("Settings");
        }
    }
    //点击隐藏操作按钮


    public void OnHideControlButtonClick()
    {
        // Flips the saved preference between 0 and 1 and updates the overlay and button sprite to
        // match. For the JieLi controller, pause and isUIOn follow the same state.
        int hide = PlayerPrefs.GetInt("hide_control");
        Debug.Log("OnHideControlButtonClick");
        if (hide == 1)
        {
            PlayerPrefs.SetInt("hide_control", 0);
            controlWrapper.alpha =  1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponent<Image>().sprite = OnSprite;
            if (protocolController is ZendetecJL_SYSAREN_Controller)
            {
                ZendetecJL_SYSAREN_Controller jlController = protocolController as ZendetecJL_SYSAREN_Controller;
                jlController.pause = false;
                jlController.isUIOn = true;

            }
        }
        else
        {
            PlayerPrefs.SetInt("hide_control", 1);
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            // Hiding the overlay also starts the timer that fades the top bar after 5 seconds.
            hideCoroutine = StartCoroutine(ScheduleHideViews());
            showHideButton.GetComponent<Image>().sprite = OffSprite;

            if (protocolController is ZendetecJL_SYSAREN_Controller)
            {
                ZendetecJL_SYSAREN_Controller jlController = protocolController as ZendetecJL_SYSAREN_Controller;
                jlController.pause = true;
                jlController.isUIOn = false;
            }
        }
    }

    /// <summary>
    /// Acts only while the control overlay is hidden. It fades the top bar and border and disables
    /// the top-bar buttons so invisible buttons cannot be tapped.
    /// </summary>
    public void HideViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 0;
            borderGroup.alpha = 0;

            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (var item in buttons)
            {
                item.interactable = false;
            }
        }
    }

    /// <summary>
    /// Acts only while the overlay is hidden. It re-enables the top-bar buttons, except the
    /// show/hide button while the controller reports vrMode.
    /// </summary>
    public void ShowViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 1;
            borderGroup.alpha = 1;

            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (var item in buttons)
            {
                if (item == showHideButton && protocolController != null && protocolController.vrMode)
                {
                    item.interactable = false;
                }
                else
                {
                    item.interactable = true;
                }
            }
        }
    }

    /// <summary>
    /// Waits 5 seconds, then calls HideViews. Any touch handled by OnTouchedMain cancels it.
    /// </summary>
    public IEnumerator ScheduleHideViews()
    {
        yield return new WaitForSeconds(5);
        HideViews();
    }

    /// <summary>
    /// Cancels a pending hide timer so the bar is not hidden right after the user shows it. The top
    /// bar's alpha serves as the shown/hidden state for the toggle.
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
