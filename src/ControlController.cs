/*
 * Runs the flight-control screen. On enable it reads the current Wi-Fi SSID to choose a hardware
 * type, creates the matching device, protocol-controller and live-view prefabs, gives the
 * controller the scene's widgets, and connects. Button clicks go to whichever protocol controller
 * is current at click time, and each handler checks it for null first. The stored hide_control
 * preference decides whether the control overlay is visible, and a hidden overlay lets the top bar
 * fade five seconds later. Network changes and regained focus run detection again, and OnDisable
 * removes what OnEnable registered, so toggling the component does not stack handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ControlController : MonoBehaviour
{
    /// <summary>
    /// Copied only into a JL_SYSAREN_Controller when SwitchHardware creates one; the Realtek
    /// controller never receives it.
    /// </summary>
    public string controlScene = "Control";

    public bool isDefaultVGA = true;

    /// <summary>
    /// Only a non-null result from GetInstance is cached, so if the singleton doesn't exist yet,
    /// the next access asks again.
    /// </summary>
    private JLRemoteDevice _remoteDevice;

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

    private NativeHelper nativeHelper;

    /// <summary>
    /// Deactivated and made transparent while the persisted hide_control value is 1, in OnEnable
    /// and in OnHideControlButtonClick alike.
    /// </summary>
    public CanvasGroup controlWrapper;    

    public GameObject wifiWarnnigDialog;

    /// <summary>
    /// Checked before showing or hiding the Wi-Fi warning so the dialog methods are not repeated.
    /// </summary>
    private bool wifiDialogShown;

    public Button showHideButton;

    public Sprite showSprite;
    public Sprite hideSprite;

    public CanvasGroup topBarGroup;
    public CanvasGroup borderGroup;

    /// <summary>
    /// Kept so OnTouchedMain can cancel a pending auto-hide when the user touches the screen first.
    /// </summary>
    public Coroutine hideCoroutine;

    /// <summary>
    /// SSID prefix for the second hardware type; DetectHardware compares it case-insensitively, so
    /// with a value of "ABC" an SSID of "abc_1234" matches.
    /// </summary>
    public string realtekWifiName;

    /// <summary>
    /// Parent for the live-view object that SwitchHardware creates for each hardware type.
    /// </summary>
    public Transform background;

    /// <summary>
    /// Prefabs come in pairs for each hardware type (device, protocol controller, live view);
    /// SwitchHardware instantiates only the set for the detected type.
    /// </summary>
    public GameObject jieLiDeviceObj;

    public GameObject jieLiProtocolObj;

    public GameObject jieLiRTViewObj;

    public GameObject realtekDeviceObj;

    public GameObject realtekprotocolObj;

    public GameObject realtekRTViewObj;

    #region protocol param
    //=================Joystick Api=========//
    public Joystick leftJoystick;
	public Joystick rightJoystick;
	
	//=================Button Api=========//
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

    //=================Seek bar=========//
    public Seekbar AILSeekbar;
	public Seekbar ELESeekbar;
	public Seekbar RUDDSeekbar;

    public GameObject gasJoystickGroup;
    public GameObject dirJoystickGroup;

    public UILineRenderer uiLineRenderer;
    public Image littleDrone;

    #endregion

    public Text unityFPSText;

    /// <summary>
    /// frames counts Updates since the level time stored in times; both are used only while the
    /// debug view is on.
    /// </summary>
    public int frames;
    public float times;

    public CustomDataClient dataClient;

    /// <summary>
    /// Null until SwitchHardware creates one, which is why every click handler checks it before
    /// forwarding.
    /// </summary>
    ProtocolController protocolController = null;
    public Text consoleText;

    private void Awake()
    {
        // The FPS readouts are debug-only; when the debug view is off, both texts are hidden here
        // and Update skips its counting.
        if (!App.showDebugView)
        {
            unityFPSText.gameObject.SetActive(false);
            fpsText.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        // Keeps the device screen awake while this control scene is running.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Umeng.GA.StartLevel("控制界面");
    }

    public NotificationCenter.Observer observer;
    private void OnEnable()
    {
        // Appends each "Message" notification as a new console line; OnDisable removes the
        // observer by the same event name.
        NotificationCenter.Instance.AddObserver("Message", (eventName, data) => {
            consoleText.text += data + "\n";
        });
        
        // Must be fetched before DetectHardware, which reads the SSID through it.
        nativeHelper = GetComponent<NativeHelper>();
        nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);
        HideWifiWarnningDialog();
        // An Unknown network falls back to the JieLi setup, so a controller and live view exist
        // anyway. Connect still gets the raw type and does nothing for Unknown.
        HardwardType type = DetectHardware();

        SwitchHardware(type == HardwardType.Realtek ? type : HardwardType.JieLi);
        Connect(type);
        
        // PlayerPrefs.GetInt returns 0 for a missing key, so the overlay is visible by default;
        // only a stored 1 hides it.
        int hidecontrol = PlayerPrefs.GetInt(Constants.SPKeys.hide_control);
        Debug.Log("hide = "+hidecontrol);
        if (hidecontrol == 1)
        {
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            showHideButton.GetComponentInChildren<Text>().text = "Off";
            // With the overlay hidden, the top bar and border also fade out after the delay in
            // ScheduleHideViews unless a touch cancels it.
            hideCoroutine = StartCoroutine(ScheduleHideViews());
        }
        else
        {
            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";
        }
        moreMenuGroup.SetActive(false);


		// The lambdas read protocolController when clicked, not when registered, so SwitchHardware
		// can replace the controller without registering them again.
		photoButton.onClick.AddListener(()=>
			{

			if(protocolController!= null)
			{
				protocolController.OnPhotoClick(photoButton);

			}
			});

		recordButton.onClick.AddListener(()=>
			{
			if(protocolController!= null)
			{
			protocolController.OnRecordClick(recordButton);

			}
			});

		takeOffButton.onClick.AddListener(()=>
			{
			if(protocolController!= null)
			{
			protocolController.TakeOff();

			}
			});

		landButton.onClick.AddListener(()=>
			{
			if(protocolController!= null)
			{
			protocolController.Land();

			}
			});

		turnOutButton.onClick.AddListener(()=>
			{
			if(protocolController!= null)
			{
			protocolController.TurnOut();

			}
			});

		stopButton.onClick.AddListener(()=>
			{
			if(protocolController!= null)
			{
			protocolController.Stop();

			}
			});

		staticHeightButton.onClick.AddListener(()=>
			{
			if(protocolController!= null)
			{
			protocolController.OnStaticHeightClick(staticHeightButton);

			}
			});

		gravityButton.onClick.AddListener(()=>
			{
			if(protocolController!= null)
			{
			protocolController.OnGravityClick(gravityButton);

			}
			});

        // The More button only opens and closes its menu locally and never reaches the protocol
        // controller.
        moreButton.onClick.AddListener(() => {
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

        // returnButton may be unassigned; Unity's bool conversion of a component is false when it
        // is missing or destroyed.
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
        // Removes the "Message" observer by event name, undoing the registration made in OnEnable.
        NotificationCenter.Instance.RemoveObserver("Message");
        // Clears every listener on the event, not only OnNetworkStateChanged, which matches the
        // single AddListener in OnEnable.
        GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
        // Lists the same 17 buttons OnEnable wires. returnButton is handled on its own because it
        // may be absent. RemoveAllListeners also drops any listeners other components added to
        // these buttons.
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

    private void OnApplicationFocus(bool focus)
    {
        Debug.Log("OnApplicationFocus "+focus);
        // Unlike OnNetworkStateChanged, this path doesn't call SwitchHardware; it reconnects
        // through whatever device and controller objects already exist.
        if (focus)
        {
            DetectHardware();
            if (App.hardware != HardwardType.Unknown)
            {
                Connect(App.hardware);
            }
        }
    }

    void Update()
    {
        if (App.showDebugView)
        {
            frames++;

            // Shows how many frames ran in the last second or more of level time. For example, 58
            // frames by the time 1.02 s have passed displays "Unity FPS: 58", then both counters
            // reset.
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
    /// Writes the result into App.hardware, shared state that OnApplicationFocus and OpenSetting
    /// read later. App.preWifiName is updated only when the network is recognised.
    /// </summary>
    private HardwardType DetectHardware()
    {
        App.currentWifiName = nativeHelper.GetWifiSSID();
        string currentSSId = nativeHelper.GetWifiSSID();
        Debug.Log("wifi name: " + currentSSId);
        // The App.isJLWifi test runs first, so an SSID that passes it is classed as JieLi even if
        // it also starts with realtekWifiName.
        if (isJLWifi(currentSSId))
        {
            Debug.Log("杰理的wifi");
            App.hardware = HardwardType.JieLi;

            App.preWifiName = nativeHelper.GetWifiSSID();
            
        }else if(currentSSId.ToLower().StartsWith(realtekWifiName.ToLower()))
        {
            Debug.Log("Realtek的wifi");
            App.hardware = HardwardType.Realtek;
            App.preWifiName = nativeHelper.GetWifiSSID();

        }
        else
        {
            Debug.Log("未知wifi ");
            // Clearing isConnected when a JieLi network is lost lets Connect call CreateClient
            // again once such a network returns.
            if (App.hardware == HardwardType.JieLi)
            {
                remoteDevice.isConnected = false;
            }
            App.hardware = HardwardType.Unknown;
        }
        return App.hardware;
        
    }

    /// <summary>
    /// Removes the other type's device singleton and creates the needed one if it is absent. It
    /// replaces protocolController only when it is not already the right class, so repeated calls
    /// with the same type just pass the shared widgets in again.
    /// </summary>
    private void SwitchHardware(HardwardType type)
    {
        if(type == HardwardType.JieLi)
        {
            if (RealtekRemoteDevice.GetInstance() != null)
            {
                RealtekRemoteDevice.GetInstance().Destroy();
            }

            if (JLRemoteDevice.GetInstance() == null)
            {
                GameObject.Instantiate(jieLiDeviceObj);
            }
            if (!(protocolController is JL_SYSAREN_Controller))
            {
                Realtek_SYSAREN_Controller realController = protocolController as Realtek_SYSAREN_Controller;
                if (realController != null)
                {
                    // Unity's Destroy takes effect at the end of the frame, so the old
                    // controller's live view and object are removed together before the
                    // replacement is in use.
                    Destroy(realController.rtPlayControl.gameObject);
                    Destroy(realController.gameObject);
                    // dataClient runs with the JL controller and is paused when switching to the
                    // Realtek controller.
                    dataClient.pause = false;
                }
                GameObject protocolObj = GameObject.Instantiate(jieLiProtocolObj);
                JL_SYSAREN_Controller jLController = protocolObj.GetComponent<JL_SYSAREN_Controller>();
                jLController.leftJoystick = leftJoystick;
                jLController.rightJoystick = rightJoystick;
                jLController.recodingGroup = recodingGroup;
                jLController.controlScene = controlScene;
                jLController.isDefaultVGA = isDefaultVGA;

                protocolController = jLController;

                GameObject rtObj = GameObject.Instantiate(jieLiRTViewObj);
                // SetParent keeps world placement by default, so offsets and scale are reset
                // afterwards. Zero offsets put the view's edges exactly on its anchor rectangle
                // inside background.
                rtObj.transform.SetParent(background);
                RectTransform rectTransform = rtObj.GetComponent<RectTransform>();
                rectTransform.offsetMin = new Vector2(0, 0);
                rectTransform.offsetMax = new Vector2(0, 0);
                rectTransform.localScale = new Vector3(1, 1, 1);

                jLController.rtPlayControl = rtObj.GetComponent<JLRTPlayControl>();
                jLController.rtPlayControl.fpsText = fpsText;
                // Only the Realtek controller receives usedTimeText and delayText; with the JL
                // controller they are hidden.
                usedTimeText.gameObject.SetActive(false);
                delayText.gameObject.SetActive(false);

                // The new JL controller starts paused when the overlay is stored as hidden,
                // matching what OnHideControlButtonClick does on later toggles.
                int hidecontrol = PlayerPrefs.GetInt(Constants.SPKeys.hide_control);
                if (hidecontrol == 1)
                {
                    jLController.pause = true;
                }
                else
                {
                    jLController.pause = false;
                }
            }
        }else if(type == HardwardType.Realtek)
        {
            if (JLRemoteDevice.GetInstance() != null)
            {
                JLRemoteDevice.GetInstance().Destroy();
            }

            if (RealtekRemoteDevice.GetInstance() == null)
            {
                GameObject.Instantiate(realtekDeviceObj);
                
            }
            if (!(protocolController is Realtek_SYSAREN_Controller))
            {
                JL_SYSAREN_Controller jLController = protocolController as JL_SYSAREN_Controller;
                if (jLController != null)
                {
                    Destroy(jLController.rtPlayControl.gameObject);
                    Destroy(jLController.gameObject);
                    // pause is set on the controller just scheduled for destruction, which still
                    // runs until the frame ends.
                    jLController.pause = true;
                    dataClient.pause = true;
                }
                GameObject protocolObj = GameObject.Instantiate(realtekprotocolObj);
                Realtek_SYSAREN_Controller realController = protocolObj.GetComponent<Realtek_SYSAREN_Controller>();
                realController.leftJoystick = leftJoystick;
                realController.rightJoystick = rightJoystick;
                realController.recodingGroup = recodingGroup;
                realController.usedTimeText = usedTimeText;
                realController.realtekWifiName = realtekWifiName;
                protocolController = realController;

                GameObject rtObj = GameObject.Instantiate(realtekRTViewObj);
                rtObj.transform.SetParent(background);
                RectTransform rectTransform = rtObj.GetComponent<RectTransform>();
                rectTransform.offsetMin = new Vector2(0, 0);
                rectTransform.offsetMax = new Vector2(0, 0);
                rectTransform.localScale = new Vector3(1, 1, 1);

                realController.rtPlayControl = rtObj.GetComponent<RealtekRTPlayControl>();
                realController.rtPlayControl.fpsText = fpsText;
                realController.rtPlayControl.delayText = delayText;

            }
        }

        // Runs on every call, even when the controller was kept, so the current controller always
        // holds these scene widgets.
        if (protocolController != null)
        {
            protocolController.recordButton = recordButton;

            protocolController.showHideButton = showHideButton;
            //=================Button Api=========//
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
            //=================Seek bar=========//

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
    /// For JieLi it creates a client only when the device reports it is not connected. For Realtek
    /// it pushes the time through SetTime and logs a non-empty error or the returned message.
    /// Unknown does nothing.
    /// </summary>
    private void Connect(HardwardType type)
    {
        if(type == HardwardType.JieLi)
        {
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
            if (RealtekRemoteDevice.GetInstance() != null)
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
    /// An unknown network only shows the warning and leaves the current controller in place; a
    /// recognised one switches hardware first, then connects.
    /// </summary>
    public void OnNetworkStateChanged()
    {
        string ssid = GetComponent<NativeHelper>().GetWifiSSID();
        Debug.Log("当前SSID " + ssid);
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
        LoadManager.Instance.Back();
    }

    public void OpenSimulatorScene()
    {
        LoadManager.Instance.LoadScene("Simulator");
    }

    /// <summary>
    /// Only Realtek hardware opens its own settings scene; JieLi and Unknown both load "Settings".
    /// </summary>
    public void OpenSetting()
    {
        if (App.hardware == HardwardType.JieLi)
        {
            Application.LoadLevel("Settings");
        }else if (App.hardware == HardwardType.Realtek)
        {
            Application.LoadLevel("RealtekSettings");
        }
        else
        {
            Application.LoadLevel("Settings");
        }
    }

    /// <summary>
    /// Flips the persisted hide_control value between 0 and 1 and updates the overlay and button
    /// label. Only a JL controller is paused and resumed here, but any controller is told the new
    /// state, which is read back from PlayerPrefs after the write.
    /// </summary>
    public void OnHideControlButtonClick()
    {
        int hidecontrol = PlayerPrefs.GetInt(Constants.SPKeys.hide_control);
        if (hidecontrol == 1)
        {
            PlayerPrefs.SetInt(Constants.SPKeys.hide_control, 0);
            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";
            if (protocolController is JL_SYSAREN_Controller)
            {
                JL_SYSAREN_Controller jLController = protocolController as JL_SYSAREN_Controller;
                jLController.pause = false;
            }

        }else
        {
            PlayerPrefs.SetInt(Constants.SPKeys.hide_control, 1);
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            // Hiding the overlay also schedules the top bar and border to fade after the
            // ScheduleHideViews delay.
            hideCoroutine = StartCoroutine(ScheduleHideViews());
            showHideButton.GetComponentInChildren<Text>().text = "Off";
            if (protocolController is JL_SYSAREN_Controller)
            {
                JL_SYSAREN_Controller jLController = protocolController as JL_SYSAREN_Controller;
                jLController.pause = true;
            }

        }
        if (protocolController != null)
        {
            protocolController.OnControlWrapperHide(PlayerPrefs.GetInt(Constants.SPKeys.hide_control) == 1);
        }
    }

    public void HideViews()
    {
        // Acts only while the overlay is hidden, so the top bar never fades while the full
        // controls are showing. Its buttons are disabled so they can't be tapped while invisible.
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 0;
            borderGroup.alpha = 0;

            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach(Button button in buttons)
            {
                button.interactable = false;
            }
        }
    }

    public void ShowViews()
    {
        // Uses the same guard as HideViews. In VR mode the show/hide button stays disabled while
        // the rest of the top bar is enabled again.
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 1;
            borderGroup.alpha = 1;

            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();

            foreach (Button button in buttons)
            {
                if (button == showHideButton)
                {
                    if (protocolController != null && protocolController.vrMode)
                    {
                        button.interactable = false;
                    }else
                    {
                        button.interactable = true;
                    }
                }
                else
                {
                    button.interactable = true;
                }
                 
            }
        }
    }

    public IEnumerator ScheduleHideViews()
    {
        // Waits five seconds of scaled game time before fading the views.
        yield return new WaitForSeconds(5);
        HideViews();
    }

    public void OnTouchedMain()
    {
        Debug.Log("OnTouchedMain");
        // Cancels a pending auto-hide so the toggle below isn't undone by it. The top bar's alpha,
        // 0 or 1, decides which way the toggle goes.
        if(hideCoroutine != null)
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
