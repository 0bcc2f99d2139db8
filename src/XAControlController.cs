/*
 * Runs the flight-control screen. On enable it reads the SSID to classify the network as JieLi,
 * Realtek or unknown into the shared App.hardware. It then builds the device, protocol
 * controller and live-view prefabs (Realtek on a Realtek network, JieLi on any other),
 * connects, restores the saved hide-controls setting and wires
 * every button to the protocol controller, which carries out the drone commands. Network-change
 * events and regained focus rerun detection and connection, and SwitchHardware hands the
 * controller all of the screen's UI references. When controls are hidden, the top bar and border
 * fade five seconds later, and a touch on the main area toggles them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class XAControlController : MonoBehaviour
{

	/// <summary>
	/// Cache behind the remoteDevice property, which fetches the singleton only while this is null.
	/// </summary>
	private JLRemoteDevice _remoteDevice = null;//设备对象，SDK接口

	public CanvasGroup controlWrapper;

	NativeHelper nativeHelper;

	private JLRemoteDevice remoteDevice
	{
		get
		{
			if (_remoteDevice == null) {
				_remoteDevice = JLRemoteDevice.GetInstance ();
			}
			return _remoteDevice;
		}
	}

	public GameObject wifiWarnnigDialog;
	/// <summary>
	/// Checked before showing or hiding the Wi-Fi warning dialog.
	/// </summary>
	bool wifiDialogShown = false;

	//show or hide button 
	public Button showHideButton;
	//2 sprites for show and hide
	public Sprite showSprite,hideSprite;

	public CanvasGroup topBarGroup;
	public CanvasGroup borderGroup;
	/// <summary>
	/// Handle to the pending five-second hide, kept so a touch on the main area can cancel it.
	/// </summary>
	public Coroutine hideCoroutine;

	//realtek wifiName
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

	//more menu button
	public Button moreButton;
	public GameObject moreMenuGroup;
	public Button revButton;
	public Button vrButton;
	public Button noHeadButton;
	public Button gyroscopeButton;
	public Button simulatorButton;
	public Button sizeModeButton;
	//voice ctrl button
	public Button voiceButton;
	//draw ctrl button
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
	/// Frames counted since times, the level time of the last FPS label refresh. Both are used only
	/// in debug view.
	/// </summary>
	public int frames;
	public float times;

	public CustomDataClient dataClient;

	/// <summary>
	/// Null until SwitchHardware builds it. Every button handler tests it, so a tap while it is
	/// missing does nothing.
	/// </summary>
	ProtocolController protocolController;
	public Text consoleText;

	void Awake()
	{
		// Both FPS labels stay visible only in debug view. Update counts frames only under the
		// same flag.
		if (!App.showDebugView) {
			unityFPSText.gameObject.SetActive (false);
			fpsText.gameObject.SetActive (false);
		}
	}

	// Use this for initialization
	void Start()
	{
		// Keeps the screen awake for as long as the app runs after this screen starts.
		UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Umeng.GA.StartLevel("控制界面");
	}

	public NotificationCenter.Observer observer;

	void OnEnable()
	{
		// Appends each "Message" payload as a new console line. The payload is cast to string, so
		// any other payload type throws InvalidCastException.
		NotificationCenter.Instance.AddObserver("Message", (eventName, data) =>{
			consoleText.text = consoleText.text + (string)data +"\n";
		});

		nativeHelper = GetComponent<NativeHelper>();
		// OnDisable removes every listener on this event, not only this one.
		nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);

		HideWifiWarnningDialog();
		// DetectHardware records its result in App.hardware. The first build below is the Realtek
		// stack on a Realtek network and the JieLi stack on any other.
		HardwardType wifi = DetectHardware();

		SwitchHardware(wifi == HardwardType.Realtek ? wifi : HardwardType.JieLi);
		Connect(wifi);
	

		// PlayerPrefs.GetInt returns 0 for a missing key, so on first launch the controls are
		// shown. The key holds 1 while the controls are hidden.
		int hide = PlayerPrefs.GetInt("hide_control");
		Debug.Log("hide = "+hide);
		if(hide == 1){
			controlWrapper.alpha = 0;
			controlWrapper.gameObject.SetActive(false);
			showHideButton.GetComponentInChildren<Text>().text = "Off";
			// Starts the delayed fade of the top bar and border, which OnTouchedMain can cancel.
			hideCoroutine = StartCoroutine(ScheduleHideViews());
		}else{
			controlWrapper.alpha = 1;
			controlWrapper.gameObject.SetActive(true);
			showHideButton.GetComponentInChildren<Text>().text = "On";
		}


		//init more menu 
		moreMenuGroup.SetActive (false);

		// Each handler passes its own button to the controller along with the action.
		photoButton.onClick.AddListener (()=>{
			if (protocolController != null) {
				protocolController.OnPhotoClick (photoButton);
			}
		});
			
		recordButton.onClick.AddListener (()=>{
			if (protocolController != null) {
				protocolController.OnRecordClick (recordButton);
			}
		});

		takeOffButton.onClick.AddListener (()=>{
			if (protocolController != null) {
				protocolController.TakeOff ();
			}
		});

		landButton.onClick.AddListener (()=>{
			if (protocolController != null) {
				protocolController.Land ();
			}
		});

		turnOutButton.onClick.AddListener (()=>{
			if (protocolController != null) {
				protocolController.TurnOut ();
			}
		});

		stopButton.onClick.AddListener (() => {
			if (protocolController != null) {
				protocolController.Stop ();
			}
		});

		staticHeightButton.onClick.AddListener (()=>{
			if (protocolController != null) {
				protocolController.OnStaticHeightClick (staticHeightButton);
			}
		});

		gravityButton.onClick.AddListener (()=>{
			if (protocolController != null) {
				protocolController.OnGravityClick (gravityButton);
			}
		});

		// The More menu is toggled locally and never involves the protocol controller.
		moreButton.onClick.AddListener(()=>{
			if(moreMenuGroup.activeSelf){
				moreMenuGroup.SetActive(false);
			}else{
				moreMenuGroup.SetActive(true);
			}
		});

		revButton.onClick.AddListener (() => {
			if (protocolController != null) {
				protocolController.OnRevButtonClick (revButton);
			}
		});
		vrButton.onClick.AddListener (()=>{
			if (protocolController != null) {
				protocolController.OnVRButtonClick (vrButton);
			}
		});
		noHeadButton.onClick.AddListener (()=>{
			if (protocolController != null) {
				protocolController.OnNoHeadButtonClick (noHeadButton);
			}
		});
		gyroscopeButton.onClick.AddListener (()=>{
			if (protocolController != null) {
				protocolController.OnGyroscopeButtonClick (gyroscopeButton);
			}
		});
		speedButton.onClick.AddListener (()=>{
			if (protocolController != null) {
				protocolController.OnSpeedButtonClick (speedButton);
			}
		});

		sizeModeButton.onClick.AddListener (()=> {
			if (protocolController != null) {
				protocolController.OnSizeModeButtonClick (sizeModeButton);
			}
		});
		drawingButton.onClick.AddListener (()=>{
			if (protocolController != null) {
				protocolController.OnDrawingModeButtonClick (drawingButton);
			}
		});
		voiceButton.onClick.AddListener (()=> {
			if (protocolController != null) {
				protocolController.OnVoiceButtonClick (voiceButton);
			}
		});

		// The return button is optional. Unity's object truth test skips wiring when it is
		// unassigned.
		if(returnButton){
			returnButton.onClick.AddListener(()=>{
				if(protocolController != null){
					protocolController.OnReturnBackButtonClick(returnButton);
				}
			});
		}


	}

	void OnDisable()
	{
		NotificationCenter.Instance.RemoveObserver ("Message");
		GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
		foreach(Button button in new Button[] { photoButton, recordButton, takeOffButton, landButton, turnOutButton, stopButton, staticHeightButton,
			gravityButton, moreButton, revButton, vrButton, noHeadButton, gyroscopeButton, speedButton,
			sizeModeButton, drawingButton, voiceButton }){
			button.onClick.RemoveAllListeners();
		}
		if(returnButton){
			returnButton.onClick.RemoveAllListeners();
		}
	}

	void OnApplicationFocus(bool focus)
	{
		Debug.Log("OnApplicationFocus " + focus);
		if(focus){
			// On regaining focus this re-detects and connects only to a known type. Unlike
			// OnNetworkStateChanged, it does not call SwitchHardware, so no objects are rebuilt.
			DetectHardware();

			if(App.hardware != HardwardType.Unknown){
				Connect(App.hardware);
			}
		}
	}

	void Update()
	{
		if (App.showDebugView) {
			frames++;
			// The label refreshes once per second of level time. For example, 60 frames counted by
			// the time timeSinceLevelLoad passes times + 1 shows "Unity FPS: 60", then both
			// counters restart.
			if(Time.timeSinceLevelLoad - times >= 1){
				unityFPSText.text = "Unity FPS: "+frames;
				frames = 0;
				times = Time.timeSinceLevelLoad;
			}
		}
	}

	private bool isJLWifi(string wifiName)
	{
		return App.isJLWifi (wifiName);
	}

	private HardwardType DetectHardware()
	{
		// currentWifiName is recorded even for unknown networks, while preWifiName is updated only
		// when a known type is found.
		App.currentWifiName = nativeHelper.GetWifiSSID();

		string wifiName = nativeHelper.GetWifiSSID();

		Debug.Log("wifi name: "+wifiName);

		// The JieLi test runs first, so an SSID that would pass both tests is treated as JieLi.
		if(isJLWifi(wifiName)){
			Debug.Log("杰理的wifi");
			App.hardware = HardwardType.JieLi;
			App.preWifiName = nativeHelper.GetWifiSSID();
		}else if(wifiName.ToLower().StartsWith(realtekWifiName.ToLower())){
			Debug.Log("Realtek的wifi");
			App.hardware = HardwardType.Realtek;
			App.preWifiName = nativeHelper.GetWifiSSID();
		}else{
			Debug.Log("未知wifi ");
			// Leaving a JieLi network marks the device disconnected, so the next Connect(JieLi)
			// calls CreateClient again.
			if(App.hardware == HardwardType.JieLi){
				remoteDevice.isConnected = false;
			}
			App.hardware = HardwardType.Unknown;
		}
		return App.hardware;
	}

	private void SwitchHardware(HardwardType type)
	{
		// Only one vendor's device object is kept alive: the other vendor's instance is destroyed
		// before this one is created if missing.
		if(type == HardwardType.JieLi){
			
			if(RealtekRemoteDevice.GetInstance() != null){
				RealtekRemoteDevice.GetInstance().Destroy();
			}

			if(JLRemoteDevice.GetInstance() == null){
				//create device sdk
				GameObject.Instantiate(jieLiDeviceObj);
			}

			// A controller and live view are built only when none of this type exists yet; the
			// other type's controller and live view are destroyed first.
			if(!(protocolController is MELVATIA_SYSAREN_Controller)){
				Realtek_SYSAREN_Controller realtekController = protocolController as Realtek_SYSAREN_Controller;
				if (realtekController != null) {
					Destroy(realtekController.rtPlayControl.gameObject);
					Destroy(realtekController.gameObject);
					dataClient.pause = false;
				}

				GameObject protocolObj = GameObject.Instantiate(jieLiProtocolObj);
				MELVATIA_SYSAREN_Controller melvaTiaController = protocolObj.GetComponent<MELVATIA_SYSAREN_Controller>();

				melvaTiaController.leftJoystick = leftJoystick;
				melvaTiaController.rightJoystick = rightJoystick;
				melvaTiaController.recodingGroup = recodingGroup;

				this.protocolController = melvaTiaController;

				GameObject rtViewObj = GameObject.Instantiate(jieLiRTViewObj);
				// The live view goes under background. Zero offsets make it fill its anchors, and
				// the scale is reset because SetParent keeps world scale by default.
				rtViewObj.transform.SetParent(background);
				RectTransform rect = rtViewObj.GetComponent<RectTransform>();
				rect.offsetMin = new Vector2(0,0);
				rect.offsetMax = new Vector2(0,0);
				rect.localScale = new Vector3(1,1,1);
				melvaTiaController.rtPlayControl = rtViewObj.GetComponent<JLRTPlayControl>() ;
				melvaTiaController.rtPlayControl.fpsText = fpsText;

				// The JieLi path hides the recording-time and delay labels, while the Realtek path
				// hands them to its controller.
				usedTimeText.gameObject.SetActive(false);
				delayText.gameObject.SetActive(false);

				// pause mirrors the saved hide setting, so the JieLi controller starts paused when
				// the controls are hidden.
				int hide = PlayerPrefs.GetInt("hide_control");
				if(hide == 1){
					melvaTiaController.pause = true;
				}else{
					melvaTiaController.pause = false;
				}
			}

		}else if(type == HardwardType.Realtek){
			
			if(JLRemoteDevice.GetInstance() != null){
				JLRemoteDevice.GetInstance().Destroy();
			}
			if(RealtekRemoteDevice.GetInstance() == null){
				GameObject.Instantiate(realtekDeviceObj);
			}
			if(!(protocolController is Realtek_SYSAREN_Controller)){
				MELVATIA_SYSAREN_Controller jieLiController = protocolController as MELVATIA_SYSAREN_Controller;
				if (jieLiController != null) {
					Destroy(jieLiController.rtPlayControl.gameObject);
					Destroy(jieLiController.gameObject);
					jieLiController.pause = true;
					dataClient.pause = true;
				}

				GameObject protocolObj = GameObject.Instantiate(realtekprotocolObj);
				Realtek_SYSAREN_Controller realtekController = protocolObj.GetComponent<Realtek_SYSAREN_Controller>();

				realtekController.leftJoystick = leftJoystick;
				realtekController.rightJoystick = rightJoystick;
				realtekController.recodingGroup = recodingGroup;
				realtekController.usedTimeText = this.usedTimeText;
				realtekController.realtekWifiName = this.realtekWifiName;

				this.protocolController = realtekController;

				GameObject rtViewObj = GameObject.Instantiate(realtekRTViewObj);
				rtViewObj.transform.SetParent(background);
				RectTransform rect = rtViewObj.GetComponent<RectTransform>();
				rect.offsetMin = new Vector2(0,0);
				rect.offsetMax = new Vector2(0,0);
				rect.localScale = new Vector3(1,1,1);
				realtekController.rtPlayControl = rtViewObj.GetComponent<RealtekRTPlayControl>() ;
				realtekController.rtPlayControl.fpsText = fpsText;
				realtekController.rtPlayControl.delayText = delayText;
			}
		}

		// This runs on every call, even when the controller already existed, so it always holds
		// the current UI references.
		if(protocolController != null){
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

	private void Connect(HardwardType type)
	{
		//如果是从Realtek-> 杰理的wifi
		if(type == HardwardType.JieLi){
			// CreateClient is skipped while already connected, so repeated focus and network
			// events do not open a second client.
			if(!remoteDevice.isConnected){
				remoteDevice.CreateClient ();
				if (wifiDialogShown) {
					HideWifiWarnningDialog ();
				}
			}
		}else if(type == HardwardType.Realtek){
			if(wifiDialogShown){
				HideWifiWarnningDialog();
			}
			// For Realtek, connecting means sending SetTime. The callback logs the error when it
			// is non-empty and the message otherwise.
			if(RealtekRemoteDevice.GetInstance() != null){
				RealtekRemoteDevice.GetInstance().SetTime(delegate(string error,string msg) {
					if(!string.IsNullOrEmpty(error)){
						Debug.LogError(error);
					}else{
						Debug.Log("设置时间:"+ msg);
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

	public void OnNetworkStateChanged(){

		String wifiName = GetComponent<NativeHelper>().GetWifiSSID();
		Debug.Log("当前SSID "+wifiName);
		HardwardType wifi = DetectHardware ();

		// On an unknown network the current controller and device are left in place. Only a known
		// type triggers a rebuild and connect.
		if (wifi == HardwardType.Unknown) {
			if (wifiDialogShown == false) {
				ShowWifiWarnningDialog ();
			}
		} else {
			SwitchHardware (wifi);
			Connect (wifi);
		}
	}

	public void OpenMediaBrowserScene()
	{
		LoadManager.Instance.LoadSceneSync("MediaBrowser");
	}

	public void OnBack(){
		LoadManager.Instance.Back(false);
	}

	public void OpenSimulatorScene(){
		LoadManager.Instance.LoadScene("Simulator");
	}

	public void OpenSetting(){
		// Unknown hardware falls back to the same Settings scene as JieLi. Unlike the other
		// navigation, this loads through Application.LoadLevel.
		if(App.hardware == HardwardType.JieLi){
			Application.LoadLevel("Settings");
		}else if(App.hardware == HardwardType.Realtek){
			Application.LoadLevel("RealtekSettings");
		}else{
			Application.LoadLevel("Settings");
		}
	}

	public void OnHideControlButtonClick(){
		// Flips the saved flag and applies it. For example, a stored 1 becomes 0, the wrapper is
		// shown with "On", a JieLi controller is unpaused and OnControlWrapperHide(false) is sent.
		// Showing does not stop a pending hide timer.
		int hide = PlayerPrefs.GetInt("hide_control");
		if(hide == 1){
			PlayerPrefs.SetInt("hide_control",0);
			controlWrapper.alpha = 1;
			controlWrapper.gameObject.SetActive(true);
			showHideButton.GetComponentInChildren<Text>().text = "On";
			if(protocolController is MELVATIA_SYSAREN_Controller){
				MELVATIA_SYSAREN_Controller xaController = protocolController as MELVATIA_SYSAREN_Controller;
				xaController.pause = false;
			}
		}else{
			PlayerPrefs.SetInt("hide_control",1);
			controlWrapper.alpha = 0;
			controlWrapper.gameObject.SetActive(false);
			hideCoroutine = StartCoroutine(ScheduleHideViews());
			showHideButton.GetComponentInChildren<Text>().text = "Off";
			// Pause exists only on the JieLi controller; a Realtek controller learns the state
			// through OnControlWrapperHide alone.
			if( protocolController is MELVATIA_SYSAREN_Controller){
				MELVATIA_SYSAREN_Controller xaController = protocolController as MELVATIA_SYSAREN_Controller;
				xaController.pause = true;
			}

		}
			
		if (protocolController != null) {
			protocolController.OnControlWrapperHide (PlayerPrefs.GetInt ("hide_control") == 1);
		}

	}

	public void HideViews(){
		// Acts only while the control wrapper is hidden, so a timer that fires after the controls
		// are shown again changes nothing.
		if(!controlWrapper.gameObject.activeSelf){
			topBarGroup.alpha = 0;
			borderGroup.alpha = 0;
			// The top-bar buttons are disabled so that invisible buttons cannot be tapped. The
			// border is only faded.
			Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
			foreach(Button btn in buttons){
				btn.interactable = false;
			}
		}
	}

	public void ShowViews(){
		if(!controlWrapper.gameObject.activeSelf){
			topBarGroup.alpha = 1;
			borderGroup.alpha = 1;
			Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
			foreach(Button btn in buttons){
				// In VR mode the show/hide button stays disabled even when the bar is revealed.
				if(btn == showHideButton && protocolController!=null && protocolController.vrMode){
					btn.interactable = false;
				}else{
					btn.interactable = true;
				}
			}
		}
	}

	public IEnumerator ScheduleHideViews(){
		// WaitForSeconds counts scaled time, so a changed Time.timeScale stretches or shortens
		// this delay.
		yield return new WaitForSeconds(5);
		HideViews();
	}

	public void OnTouchedMain(){
		Debug.Log("OnTouchedMain");
		// A touch cancels any pending timed hide, then toggles visibility using the top bar's
		// alpha as the current state.
		if(hideCoroutine!=null){
			StopCoroutine(hideCoroutine);
		}
		if(topBarGroup.alpha == 0){
			ShowViews();
		}else{
			HideViews();
		}
	}

}
