/*
 * Turns the two on-screen joysticks, phone tilt, voice commands and a drawn path into the AIL,
 * ELE, THR and RUDD bytes and FLAG bits of a shared SYSAREN_Protocol frame, and streams that frame
 * to the connected device. Start wires device, video, recognizer and trim-seekbar events, then
 * restores each mode from the shared FYDUIState singleton through the property setters so buttons
 * and sticks match it. Update recomputes the channel bytes every frame, and FixedUpdate sends the
 * current frame every duration seconds. Flag bits are latched by TakeOff or pulsed by coroutines
 * that clear them after a delay, so the device sees them across several sends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class KG_SYSAREN_Controller : ProtocolController {

	public JLRemoteDevice remoteDevice;
	public JLRTPlayControl rtPlayControl;
	public Joystick leftJoystick;
	public Joystick rightJoystick;
	public GameObject toastPrefab;
	public Vector2 leftJoystickPostion;
	public Vector3 rightJoystickPostion;
	public string controlScene;
	public bool isDefaultVGA;
	// 起飞降落
	public Sprite startFlySprite;
	public Sprite stopFlySprite;

	private bool dialogShown;
	private FYDUIState uiState;
	public GameObject recodingGroup;
	private bool readyToTurnOut;
	private bool beingTurnOut;
	private SYSAREN_Protocol protocol;

	public static string PREF_SPEED_INDEX = "jl_pref_speed_index";
	/// <summary>
	/// With the default 0.04 s and a fixed step of 0.02 s, FixedUpdate sends on every second step,
	/// about 25 frames per second.
	/// </summary>
	public float duration = 0.04f;    // 协议发送间隔
	/// <summary>
	/// Each seekbar trim step shifts its channel by this many units, so a trim of 3 adds 12.
	/// </summary>
	public int perParameters = 4;   // 微调因子
	/// <summary>
	/// Indexed by speedIndex to narrow the AIL/ELE range around 128; OnSpeedButtonClick cycles
	/// through it and the setter labels only indexes 0 to 2.
	/// </summary>
	public float[] speedValues = new float[]{0.3f, 0.6f, 1.0f};
	public float drawModeDirectionScale = 0.4f;
	/// <summary>
	/// Must stay a valid index into speedValues, because Update reads speedValues[speedIndex] every
	/// frame.
	/// </summary>
	public int speedIndex {
		get {
			return uiState.speedIndex;
		}
		set {
			uiState.speedIndex = value;
			if (speedIndex == 0) {
                speedButton.GetComponentInChildren<Text>().text = "30%";
			} else if (speedIndex == 1) {
                speedButton.GetComponentInChildren<Text>().text = "60%";
			} else if (speedIndex == 2) {
                speedButton.GetComponentInChildren<Text>().text = "100%";
			}
		}
	}
	/// <summary>
	/// A missing "hide_control" preference reads as 0, so the controls count as shown unless it was
	/// stored as 1.
	/// </summary>
	private bool isControlHide {
		get {
			return PlayerPrefs.GetInt("hide_control") == 1;
		}
	}

	private bool _isStartFly;
	/// <summary>
	/// Only swaps the take-off button sprite; the START_FLY and STOP_FLY bits are set separately by
	/// the callers.
	/// </summary>
	private bool isStartFly {
		get {
			return _isStartFly;
		}
		set {
			_isStartFly = value;
			if (!isStartFly) {
				takeOffButton.GetComponent<Image>().sprite = startFlySprite;
			} else {
				takeOffButton.GetComponent<Image>().sprite = stopFlySprite;
			}
		}
	}

	private bool noHeadMode {
		get {
			return uiState.noHeadMode;
		}
		set {
			uiState.noHeadMode = value;
			if (noHeadMode) {
				GetComponentInChild<Image>(noHeadButton).sprite = openNoHeadSprite;
			} else {
				GetComponentInChild<Image>(noHeadButton).sprite = closeNoHeadSprite;
			}
		}
	}
	private bool EnableGyroscope {
		get {
			return uiState.enableGyroscope;
		}
		set {
			uiState.enableGyroscope = value;
			if (uiState.enableGyroscope) {
				GetComponentInChild<Image>(gyroscopeButton).sprite = openGyroscopeSprite;
			} else {
				GetComponentInChild<Image>(gyroscopeButton).sprite = closeGyroscopeSprite;
			}
		}
	}
	bool oneKeyReturn {
		get {
			return uiState.oneKeyReturn;
		}
		set {   
			uiState.oneKeyReturn = value;
            if (returnButton == null)
            {
                return;
            }
            if (uiState.oneKeyReturn)
            {
                returnButton.GetComponent<Image>().sprite = openOneKeyReturnSprite;
            }
            else { 
                returnButton.GetComponent<Image>().sprite = closeOneKeyReturnSprite;
            }
		}
	}
	/// <summary>
	/// Take-off and stop buttons are visible only in this mode. On, the throttle stick springs back
	/// to centre (THR 128); off, it is parked at the bottom (THR 0) and any running voice
	/// recognition is stopped. Update is called at once so the frame already holds the new stick
	/// values before the next send.
	/// </summary>
	public bool StaticHeightMode {
		get {
			return uiState.staticHeightMode;
		}
		set {
			uiState.staticHeightMode = value;
            takeOffButton.gameObject.SetActive(uiState.staticHeightMode);
            stopButton.gameObject.SetActive(uiState.staticHeightMode);
			if (uiState.staticHeightMode) {
				GetComponentInChild<Image>(staticHeightButton).sprite = openStaticHeightSprite;
				if (!isControlHide) {
					leftJoystick.bounceVertical = true;
					leftJoystick.InputVector = new Vector2(0, 0);
				}
			} else {
				GetComponentInChild<Image>(staticHeightButton).sprite = closeStaticHeightSprite;
				if (!isControlHide) {
					leftJoystick.bounceVertical = false;
					leftJoystick.InputVector = new Vector2(0, -1);
				}
                //如果打开了语音控制，关闭语音控制
                if (pocketSphinx != null && pocketSphinx.isRecognizing) {
                    OnVoiceButtonClick(voiceButton);
                }
			}
			this.Update();
		}
	}
	/// <summary>
	/// While on, the right stick ignores touch and Update feeds it the accelerometer x and y;
	/// turning it off hands the stick back to touch, recentred.
	/// </summary>
	public bool GravityMode{
		get {
			return uiState.gravityMode;
		}
		set {
			uiState.gravityMode = value;
			if (GravityMode) {
				GetComponentInChild<Image>(gravityButton).sprite = openGravitySprite;
				if (!isControlHide) {
					rightJoystick.touchable = false;
				}
			} else {
				GetComponentInChild<Image>(gravityButton).sprite = closeGravitySprite;
				if (!isControlHide) {
					rightJoystick.touchable = true;
					rightJoystick.InputVector = new Vector2(0, 0);
				}
			}
			this.Update();
		}
	}

	void Start ()
	{
		// Nothing after this point in Start runs before the device singleton and protocol instance
		// below are fetched, so they must stay first.
		Umeng.GA.StartLevel("VGA模式");
		Debug.Log("persistentDataPath " + Application.persistentDataPath);
		Debug.Log(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
		this.remoteDevice = JLRemoteDevice.GetInstance();
		this.protocol = SYSAREN_Protocol.Instance;
		if (!isDefaultVGA) {
			rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_720P;
			rtPlayControl.UpdateChanged();
		}
		this.remoteDevice.onTakePhoto.AddListener(takePhotoListener = () => {
			GameObject instance = GameObject.Instantiate(this.toastPrefab);
			Toast toast = instance.GetComponent<Toast>();
			instance.GetComponentInChildren<Text>().text = I18n.Instance.s("takephotoSuccess");
			toast.Show();
			Toast.ShowToast(I18n.Instance.s("takephotoSuccess"), 1);
		});
		this.recodingGroup.SetActive(false);
		if (remoteDevice.isConnected) {
			this.dataClient.InitSocket();
		}
		// Each new connection queries the SD card state, which arrives later through onReceive,
		// and reopens the data socket.
		this.remoteDevice.onConnect.AddListener(connectListener = () => {
			this.remoteDevice.GetSDCardState((msg) =>
			{
			});
			this.dataClient.InitSocket();
		});
		this.remoteDevice.onError.AddListener(errorListener = (error) => {
			Debug.Log("Jie Li client onError: " + error);
		});
		this.remoteDevice.onReceive.AddListener(receiveListener = (msg) => {
			if (msg.name.Equals(JLCommon.CMD_SDCARD_STATE)) {
				if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_ONLINE)) {
					this.ShowToast(I18n.Instance.s("SDCardOnline"));
				} else if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_OFFLINE)) {
					this.ShowToast(I18n.Instance.s("SDCardOffline"));
				} else {
					this.ShowToast(I18n.Instance.s("SDCardError"));
				}
			} else if (msg.name.Equals(JLCommon.CMD_APP_REQUEST_CONNECTION)) {
				if (msg.args[0].Equals(JLCommon.ARGS_DEVICE_HAS_TAKEN)) {
					// dialogShown keeps repeated "device taken" messages from stacking dialogs;
					// whichever dialog button is pressed quits the app.
					if (!dialogShown) {
						dialogShown = true;
						GetComponent<NativeHelper>().onClickIndex.AddListener((index) => {
							Application.Quit();
						});
						GetComponent<NativeHelper>().ShowDialog(string.Empty, "设备被其他人占用" , "退出", null);
					}
				}
			}
		});
		this.remoteDevice.onVerifyDevcie.AddListener(verifyListener = (isVerified)=>{
			Debug.Log("验证回调");
			if(!isVerified){
				NotificationCenter.Instance.Post("RtMessage", "验证失败");
				GetComponent<NativeHelper>().onClickIndex.AddListener((index)=>{
					Application.Quit();
				});
				GetComponent<NativeHelper>().ShowDialog(I18n.Instance.s("Error"), I18n.Instance.s("UnknownDevice"), I18n.Instance.s("Close"), null);
			} else {
				NotificationCenter.Instance.Post("RtMessage", "验证成功");
			}
		});
		rtPlayControl.onRTStreamOpened.AddListener(()=>{
			// The button text names the mode a press will switch to, so it reads 720 while
			// streaming VGA; without HD support the button is hidden.
			if(!rtPlayControl.IsSupportHD){
				sizeModeButton.gameObject.SetActive(false);
				NotificationCenter.Instance.Post("RtMessage", "不支持720");
			} else {
				if(rtPlayControl.SizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA)) {
					sizeModeButton.GetComponentInChildren<Text>().text = "720";
					NotificationCenter.Instance.Post("RtMessage", "VGA");
				} else { 
					sizeModeButton.GetComponentInChildren<Text>().text = "VGA";
					NotificationCenter.Instance.Post("RtMessage", "720");
				}
			}
		});
		// A second error handler: if the phone is still on a Wi-Fi network that App.isJLWifi
		// accepts, it rebuilds the client and reloads controlScene to reconnect.
		remoteDevice.onError.AddListener(reconnectListener = (msg)=>{
			ShowToast("请靠近飞行器 " + msg);
			NativeHelper helper = GetComponent<NativeHelper>();
			string wifi = helper.GetWifiSSID();
			if (App.isJLWifi(wifi))
			{
				Debug.Log("Error 重新连接");
				remoteDevice.CreateClient();
				Application.LoadLevel(controlScene);
			}
		});
		// Observers under "RtMessage" are cleared before adding this one, so reloading the scene
		// through the reconnect path leaves one handler.
		NotificationCenter.Instance.RemoveObserver("RtMessage");
		NotificationCenter.Instance.AddObserver("RtMessage", (name, msg) => {
			this.ShowToast((string)msg);
		});
		// uiState must be assigned before the mode setters below, which read and write it and
		// refresh the matching button sprites and sticks.
		this.uiState = FYDUIState.Instance;
		StaticHeightMode = uiState.staticHeightMode;
		GravityMode = uiState.gravityMode;
		noHeadMode = uiState.noHeadMode;
		oneKeyReturn = uiState.oneKeyReturn;
		this.beingTurnOut = false;
		this.readyToTurnOut = false;
		speedIndex = PlayerPrefs.GetInt(PREF_SPEED_INDEX, 2);
		// Right-hand mode swaps the throttle and direction stick groups and mirrors the ELE
		// seekbar horizontally; the left-hand branch writes its position back unchanged.
		if (uiState.rightHandMode) {
			this.gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightJoystickPostion;
			this.dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;
			// 微调控制
			Vector2 seekBarVector2 = this.ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
			this.ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(-seekBarVector2.x, seekBarVector2.y);
		} else {
			this.gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;
			this.dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightJoystickPostion;
			// 微调控制
			Vector2 seekBarVector2 = this.ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
			this.ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(seekBarVector2.x, seekBarVector2.y);
		}
		if (uiState.autoSaveParamters) {
			this.ELESeekbar.CurrentValue = this.uiState.ELESeekbarValue;
			this.AILSeekbar.CurrentValue = this.uiState.AILSeekbarValue;
			this.RUDDSeekbar.CurrentValue = this.uiState.RUDDSeekbarValue;
		}

		// Each trim seekbar copies its value into uiState for Update to use; reaching 0 or either
		// end plays the middle sound, other steps the turn sound.
		this.ELESeekbar.onValueChanged.AddListener((value) => {
			uiState.ELESeekbarValue = this.ELESeekbar.CurrentValue;
			if (value == 0 || value == this.ELESeekbar.maxValue || value == -this.ELESeekbar.maxValue){
				AudioManager.Instance.PlayMiddle();
			} else {
				AudioManager.Instance.PlayTurn();
			}
		});
		this.AILSeekbar.onValueChanged.AddListener((value) => {
			uiState.AILSeekbarValue = this.AILSeekbar.CurrentValue;
			if (value == 0 || value == this.AILSeekbar.maxValue || value == -this.AILSeekbar.maxValue){
				AudioManager.Instance.PlayMiddle();
			} else {
				AudioManager.Instance.PlayTurn();
			}
		});
		this.RUDDSeekbar.onValueChanged.AddListener((value) => {
			uiState.RUDDSeekbarValue = this.RUDDSeekbar.CurrentValue;
			if (value == 0 || value == this.RUDDSeekbar.maxValue || value == -this.RUDDSeekbar.maxValue){
				AudioManager.Instance.PlayMiddle();
			} else {
				AudioManager.Instance.PlayTurn();
			}
		});
		// 测试画点对象
		this.littleDrone.GetComponent<MoveOnPath>().onMoveStarted.AddListener(this.OnPathMoveStarted);
		this.littleDrone.GetComponent<MoveOnPath>().onMoveUpdate.AddListener(this.OnPathMoveUpdated);
		this.littleDrone.GetComponent<MoveOnPath>().onMoveEnded.AddListener(this.OnPathMoveEnded);
		// The drawing area is placed on the side opposite rightHandMode, matching the direction
		// stick it replaces.
		if (uiState.rightHandMode) {
			this.uiLineRenderer.rightAreaDraw = false;
		} else {
			this.uiLineRenderer.rightAreaDraw = true;
		}
		if (!drawingMode) {
			this.uiLineRenderer.gameObject.SetActive(false);
			this.littleDrone.gameObject.SetActive(false);
		}
		SetupPocketSphinx();
		this.GetComponent<NativeHelper>().onNetWorkStateChanged.AddListener(this.OnNetworkStateChanged);
		// If the device is already recording when the scene loads, the timer resumes from the
		// device's reported recording time.
		if (remoteDevice.IsRecording) {
			recording = true;
			recodingGroup.GetComponent<RecordGroup>().recordingTime = remoteDevice.GetRecordingTime();
			recodingGroup.SetActive(true);
			recodingGroup.GetComponent<RecordGroup>().StartRecord();
			StartCoroutine(RecordingCounter());

		}
	}

	/// <summary>
	/// The recognizer model follows the UI locale: Chinese for ZH_CN, English for any other.
	/// </summary>
	private void SetupPocketSphinx()
	{
		pocketSphinx = PocketSphinx.Instance;
		if (I18n.Instance.CurrentLocale == I18n.ZH_CN)
		{
			Debug.Log("使用中文语音识别");
			pocketSphinx.Setup("zh-ptm");
		}
		else
		{
			Debug.Log("使用英文语音识别");
			pocketSphinx.Setup("en");
		}
		pocketSphinx.onParticalResult.AddListener(OnSphinxParticalResult);
		pocketSphinx.onResult.AddListener(OnSphinxResult);
	}

	/// <summary>
	/// A partial result is kept in lowercase and listening restarts; OnSphinxResult acts only on a
	/// final result equal to this stored text.
	/// </summary>
	public void OnSphinxParticalResult(string result)
	{
		this.sphinxResult = result.ToLower();
		pocketSphinx.Stop();
		pocketSphinx.StartListening();
	}
	public void OnSphinxResult(string result)
	{
		result = result.ToLower();
		// sphinxResult is cleared after every final result, so each command needs a fresh matching
		// partial first. Checks run in order and the first match wins, e.g. "stop" is handled
		// before any direction word.
		if (result.Equals(this.sphinxResult))
		{
			Debug.Log("Result: " + result);
			Toast.ShowToast(result);
			// 起飞
			if (result.Contains("起飞") || result.Contains("一键起飞") || result.Contains("take off"))
			{
				TakeOff();
			}
			// 降落
			else if (result.Contains("降落") || result.Contains("一键降落") || result.Contains("landing"))
			{
				Land();
			}
			// 停止
			else if (result.Contains("停止") || result.Contains("紧急停止") || result.Contains("stop"))
			{
				Stop();
			}
			else if (result.Contains("高一点") || result.Contains("higher"))
			{
				// Height commands push the throttle stick fully up or down for 0.5 s and then
				// recentre it; direction commands below hold the right stick for 2 s.
				this.RunAction(()=>{
					leftJoystick.InputVector = new Vector2(0, 1);
				}, ()=>{
					leftJoystick.InputVector = new Vector2(0, 0);
				}, 0.5f);
			}
			else if (result.Contains("低一点") || result.Contains("lower"))
			{
				this.RunAction(()=>{
					leftJoystick.InputVector = new Vector2(0, -1);
				}, ()=>{
					leftJoystick.InputVector = new Vector2(0, 0);
				}, 0.5f);
			}
			else if (result.Contains("向前") || result.Contains("forward"))
			{
				this.RunAction(()=>{
					rightJoystick.InputVector = new Vector2(0, 1);
				}, ()=>{
					rightJoystick.InputVector = new Vector2(0, 0);
				}, 2f);
			}
			else if (result.Contains("向左") || result.Contains("left"))
			{
				this.RunAction(()=>{
					rightJoystick.InputVector = new Vector2(-1, 0);
				}, ()=>{
					rightJoystick.InputVector = new Vector2(0, 0);
				}, 2f);
			}
			else if (result.Contains("向后") || result.Contains("backward"))
			{
				this.RunAction(()=>{
					rightJoystick.InputVector = new Vector2(0, -1);
				}, ()=>{
					rightJoystick.InputVector = new Vector2(0, 0);
				}, 2f);
			}
			else if (result.Contains("向右") || result.Contains("right"))
			{
				this.RunAction(()=>{
					rightJoystick.InputVector = new Vector2(1, 0);
				}, ()=>{
					rightJoystick.InputVector = new Vector2(0, 0);
				}, 2f);
			}
		}
		this.sphinxResult = string.Empty;
	}

	/// <summary>
	/// Runs action1 at once and action2 after waitBetween seconds, as a coroutine owned by this
	/// component.
	/// </summary>
	private IEnumerator RunActionImpl(Action action1, Action action2, float waitBetween)
	{
		action1();
		yield return new WaitForSeconds(waitBetween);
		action2();
	}
	private void RunAction(Action action1, Action action2, float waitBetween)
	{
		this.StartCoroutine(RunActionImpl(action1, action2, waitBetween));
	}

	/// <summary>
	/// Saves uiState and detaches both recognizer handlers so they are not added twice when Start
	/// runs again.
	/// </summary>
	void OnDisable()
	{
		this.uiState.Save();
		pocketSphinx.onParticalResult.RemoveListener(OnSphinxParticalResult);
		pocketSphinx.onResult.RemoveListener(OnSphinxResult);
		pocketSphinx.Stop();
	}

	public void OnNetworkStateChanged()
	{
	}
	/// <summary>
	/// Losing focus stops the live stream and any no-card recording; regaining it restarts the
	/// stream but not the recording.
	/// </summary>
	void OnApplicationFocus(bool focus) {
		// 进入后台, 停止录像播放
		if (focus) {
			Debug.Log("后台返回，继续播放");
			rtPlayControl.StartRTPlay();
		} else {
			Debug.Log("退到后台停止播放");
			rtPlayControl.StopRTPlay();
			if (recording) {
				recording = false;
				remoteDevice.StopNoCardRecord();
				recodingGroup.SetActive(false);
				recodingGroup.GetComponent<RecordGroup>().StopRecord();
			}
		}
	}

	void Update()
	{
		if (GravityMode) {
			float x = Input.acceleration.x;
			float y = Input.acceleration.y;
			float z = Input.acceleration.z;
			Debug.Log("x: " + x + " y: " + y + " z: " + z);
			this.rightJoystick.InputVector = new Vector2(x, y);
		}
		// beingTurnOut freezes AIL and ELE at their last values. Example at speedIndex 1 (0.6):
		// min 52, max 204, so Horizontal 0 gives 128 and Horizontal 1 gives 204. Voice recognition
		// narrows this to 77..179, and drawing mode, checked last, to 96..160.
		if (!this.beingTurnOut) {
			int minValue = 128 - (int)(128 * speedValues[speedIndex]);
			int maxValue = 128 + (int)(128 * speedValues[speedIndex]);
			if (pocketSphinx != null && pocketSphinx.isRecognizing)
			{
				minValue = 128 - (int)(128 * 0.4f);
				maxValue = 128 + (int)(128 * 0.4f);
			}
			if (drawingMode) {
				minValue = 128 - (int)(128 * 0.25f);
				maxValue = 128 + (int)(128 * 0.25f);
			}
			// Stick position in -1..1 is mapped linearly onto min..max, then trim × perParameters
			// is added; e.g. trim 3 adds 12.
			int finalAIL = (int) ((this.rightJoystick.Horizontal() + 1) / 2 * (maxValue - minValue) + minValue) + uiState.AILSeekbarValue * perParameters;
			int finalELE = (int) ((this.rightJoystick.Vertical() + 1) / 2 * (maxValue - minValue) + minValue) + uiState.ELESeekbarValue * perParameters;
			// Values below 128 step down one and values above step up one, so after this step the
			// output skips 127 and 129: 204 becomes 205, while 128 stays 128. The clamp then keeps
			// the byte in 0..255.
			if (finalAIL < 128) {
				finalAIL--;
			}
			if (finalAIL > 128) {
				finalAIL++;
			}
			if (finalAIL > 255) {
				finalAIL = 255;
			} else if (finalAIL < 0) {
				finalAIL = 0;
			}
			if (finalELE < 128) {
				finalELE--;
			}
			if (finalELE > 128) {
				finalELE++;
			}
			if (finalELE > 255) {
				finalELE = 255;
			} else if (finalELE < 0) {
				finalELE = 0;
			}
			this.protocol.AIL = (byte)finalAIL;
			this.protocol.ELE = (byte)finalELE;
			Debug.Log("AIL = " + finalAIL + "ELE = " + finalELE);
		}
		// Throttle maps -1..1 onto 0..256 and is clamped, so full up (256) sends 255 and centre
		// sends 128.
		this.protocol.THR = (byte)Mathf.Clamp((int)((this.leftJoystick.Vertical() + 1) / 2 * 256), 0, 255);
		// 拨轮给值
		int finalRUDD = (int)((this.leftJoystick.Horizontal() + 1) / 2 * 256) + uiState.RUDDSeekbarValue * perParameters;
		if (finalRUDD < 128) {
			finalRUDD--;
		}
		if (finalRUDD > 128) {
			finalRUDD++;
		}
		if (finalRUDD > 255) {
			finalRUDD = 255;
		} else if (finalRUDD < 0) {
			finalRUDD = 0;
		}
		this.protocol.RUDD = (byte)finalRUDD;
		// NO_HEAD is rewritten every frame from noHeadMode, so the bit always follows the mode.
		if (noHeadMode) {
			protocol.FLAG |= (byte)NO_HEAD;
		} else {
			protocol.FLAG &= (byte)~NO_HEAD;
		}
		// 切换后台，手动暂停显示绘制页面
		if (pause && drawingMode) {
			OnDrawingModeButtonClick(drawingButton);
		}
		if (dataClient != null) {
			dataClient.pause = pause;
		}
	}

    private float cost = 0f;
	private float costAudio = 0f;
    /// <summary>
    /// cost restarts at 0 after each send, so any surplus over duration is dropped. Frames are sent
    /// only when connected, not paused and verified.
    /// </summary>
    void FixedUpdate()
	{
        cost += Time.fixedDeltaTime;
        if (cost >= duration)
		{
            cost = 0f;
            if (this.remoteDevice != null && this.remoteDevice.isConnected && !this.pause)
            {
				// BitConverter gives hex pairs joined by dashes, e.g. "0A-FF"; they are re-joined
				// with spaces, "0A FF", before sending.
				string[] protocols = System.BitConverter.ToString(protocol.data).Split('-');
				if (JLRemoteDevice.isVerified) {
					dataClient.Send(string.Join(" ", protocols));
				}
			}
        }
		// costAudio keeps growing while no-head mode is off, so the first turn sound comes on the
		// first fixed step after the mode is turned on, then about once a second.
		costAudio += Time.fixedDeltaTime;
		if (noHeadMode && costAudio >= 1) {
			costAudio = 0f;
			AudioManager.Instance.PlayTurn();
		}
    }
	/// <summary>
	/// Clears TURN_OUT after 0.3 s and lets Update drive AIL and ELE again.
	/// </summary>
	private IEnumerator StartTurnOut()
	{
		yield return new WaitForSeconds(0.3f);
		this.protocol.FLAG &= (byte)~TURN_OUT;
		this.beingTurnOut = false;
		this.turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
	}

	/// <summary>
	/// Flags sit in bits 1 to 6 of the FLAG byte (values 2 to 64); bit 0 is not assigned here.
	/// </summary>
	private static int FIRST_BIT = 1;
	private static int START_FLY = FIRST_BIT << 1;
	private static int STOP_FLY = FIRST_BIT << 2;
	private static int STOP1 = FIRST_BIT << 3;
	private static int STOP2 = FIRST_BIT << 4;
	private static int NO_HEAD = FIRST_BIT << 5;
	private static int TURN_OUT = FIRST_BIT << 6;
	/// <summary>
	/// Holds a flag bit for one second, so at the default 0.04 s about 25 frames carry it.
	/// </summary>
	private IEnumerator AddFlag(int flag)
	{
		protocol.FLAG |= (byte)flag;
		yield return new WaitForSeconds(1f);
		protocol.FLAG &= (byte)~flag;
	}
	/// <summary>
	/// STOP1 and STOP2 are held together for one second; afterwards the state is left as landed,
	/// with STOP_FLY latched and START_FLY cleared.
	/// </summary>
	private IEnumerator StopFlag()
	{
		protocol.FLAG |= (byte)STOP1;
		protocol.FLAG |= (byte)STOP2;
		yield return new WaitForSeconds(1f);
		protocol.FLAG &= (byte)~STOP1;
		protocol.FLAG &= (byte)~STOP2;
		isStartFly = false;
		protocol.FLAG |= (byte)STOP_FLY;
		protocol.FLAG &= (byte)~START_FLY;
	}

	/// <summary>
	/// Each call flips between take-off and stop; START_FLY and STOP_FLY are never set together and
	/// stay latched until the next toggle.
	/// </summary>
	public override void TakeOff() {
		base.TakeOff();
		isStartFly = !isStartFly;
		if (isStartFly) {
			protocol.FLAG |= (byte)START_FLY;
			protocol.FLAG &= (byte)~STOP_FLY;
		} else {
			protocol.FLAG |= (byte)STOP_FLY;
			protocol.FLAG &= (byte)~START_FLY;
		}
	}
	public override void Land() {
		base.Land();
	}
	public override void TurnOut() {
		base.TurnOut();
		this.StartCoroutine(TurnOutReset());
	}
	/// <summary>
	/// TURN_OUT is held 0.6 s, about 15 sends at the default interval.
	/// </summary>
	IEnumerator TurnOutReset () {
		protocol.FLAG |= (byte)TURN_OUT;
		yield return new WaitForSeconds(0.6f);
		protocol.FLAG &= (byte)~TURN_OUT;
	}
	/// <summary>
	/// Takes effect only in static height mode, where it also leaves drawing mode so path steering
	/// cannot move the stick afterwards.
	/// </summary>
	public override void Stop() {
		base.Stop();
		Debug.Log("Stop");
		if (StaticHeightMode) {
			this.StartCoroutine(StopFlag());
			if (drawingMode) {
				this.OnDrawingModeButtonClick(drawingButton);
			}
			return;
		}
	}

	public void ShowToast(string text)
	{
	}

	private bool recording = false;
	public void OnRecordError(int state, string text)
	{
		ShowToast("录像出错");
		Debug.Log("state " + state + " text " + text);
	}

	public override void OnPhotoClick (Button button) {
		ShowToast("录像出错");
		base.OnPhotoClick(button);
		AudioManager.Instance.PlayerShutter();
		if (this.remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE)) {
			// SD卡拍照
			this.remoteDevice.SDCardTakePhoto((msg) => {
				if (msg.args[0].Equals(JLCommon.ARGS_TAKE_PHOTO_SUCCESS)) {
					this.ShowToast(I18n.Instance.s("SDCSuc"));
					GameObject instance = GameObject.Instantiate(this.toastPrefab);
					Toast toast = instance.GetComponent<Toast>();
					instance.GetComponentInChildren<Text>().text = I18n.Instance.s("SDCSuc");
					toast.Show();
					Toast.ShowToast(I18n.Instance.s("SDCSuc"), 1);
				} else {
					//SD卡拍照失败
					this.ShowToast("error：" + msg.args[1]);
					GameObject instance = GameObject.Instantiate(this.toastPrefab);
					Toast toast = instance.GetComponent<Toast>();
					instance.GetComponentInChildren<Text>().text = "错误：" + msg.args[1];
					toast.Show();
				}
			});
		} else {
			// 原来的拍照
			this.remoteDevice.TakePhoto();
		}
	}
	/// <summary>
	/// Ticks every 0.5 s while recording: card recording advances a local timer, otherwise the time
	/// is polled from the device. The loop ends at the first wake-up after recording turns false.
	/// </summary>
	private IEnumerator RecordingCounter()
	{
		while (recording) {
			if (recodingGroup.GetComponent<RecordGroup>().isCardRecord) {
				recodingGroup.GetComponent<RecordGroup>().recordingTime += 0.5f;
			} else {
				recodingGroup.GetComponent<RecordGroup>().recordingTime = remoteDevice.GetRecordingTime();
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	// 飞行器录像
	public void VALLATRODeviceRecord(Button button) {
		if (this.remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE)) {
			// SD卡录像
			recodingGroup.GetComponent<RecordGroup>().isCardRecord = true;
			if (!this.remoteDevice.sdCardRecordState.Equals(JLCommon.ARGS_IN_RECORDING)) {
				this.remoteDevice.SDCardStartRecord((msg) => {
					if (msg.args[0].Equals(JLCommon.ARGS_START_RECORD_SUCCESS)) {
						ShowToast(I18n.Instance.s("SDCardStartRecord"));
						recording = true;
						recodingGroup.SetActive(true);
						recodingGroup.GetComponent<RecordGroup>().StartRecord();
						StartCoroutine(RecordingCounter());
					} else {
						ShowToast("错误: " + msg.args[1]);
					}
				});
			} else {
				this.remoteDevice.SDCardStopRecord((msg) => {
					if (msg.args[0].Equals(JLCommon.ARGS_STOP_RECORD_SUCCESS)) {
						ShowToast(I18n.Instance.s("SDCardStopRecord"));
					} else {
						ShowToast("错误: " + msg.args[1]);
					}
					recording = false;
					recodingGroup.GetComponent<RecordGroup>().recordingTime = 0;
					recodingGroup.SetActive(false);
					recodingGroup.GetComponent<RecordGroup>().StopRecord();
				});
			}
		} else {
			// 原来的录像
			recodingGroup.GetComponent<RecordGroup>().isCardRecord = false;
			if (!this.remoteDevice.IsRecording) {
				if (!this.rtPlayControl.IsRTStreamOpened) {
					this.rtPlayControl.StartRTPlay();
				}
				this.remoteDevice.StartNoCardRecord();
				recording = true;
				ShowToast(I18n.Instance.s("StartRecord"));
				recodingGroup.SetActive(true);
				recodingGroup.GetComponent<RecordGroup>().StartRecord();
				StartCoroutine(RecordingCounter());
			} else {
				this.remoteDevice.StopNoCardRecord();
				recording = false;
				recodingGroup.GetComponent<RecordGroup>().recordingTime = 0;
				ShowToast(I18n.Instance.s("StopRecord"));
				recodingGroup.SetActive(false);
				recodingGroup.GetComponent<RecordGroup>().StopRecord();
			}
		}
	}
	// 录像按钮
	public override void OnRecordClick (Button button) {
		base.OnRecordClick(button);
		AudioManager.Instance.PlayTurn();
		// Devices flagged by App.isVALLATRODevice take the SD-card-aware path; all others always
		// record without the card.
		if (App.isVALLATRODevice) {
			this.VALLATRODeviceRecord(button);
			return;
		}
		if (!this.remoteDevice.IsRecording) {
			if (!this.rtPlayControl.IsRTStreamOpened) {
				this.rtPlayControl.StartRTPlay();
			}
			this.remoteDevice.StartNoCardRecord();
			recording = true;
			ShowToast(I18n.Instance.s("StartRecord"));
			recodingGroup.SetActive(true);
			recodingGroup.GetComponent<RecordGroup>().StartRecord();
			StartCoroutine(RecordingCounter());
		} else {
			this.remoteDevice.StopNoCardRecord();
			recording = false;
			ShowToast(I18n.Instance.s("StopRecord"));
			recodingGroup.SetActive(false);
			recodingGroup.GetComponent<RecordGroup>().StopRecord();
		}
	}

	public override void OnPreviewClick (Button button) {
		base.OnPreviewClick(button);
		if (this.rtPlayControl.IsRTStreamOpened) {
			this.rtPlayControl.StopRTPlay();
			button.GetComponent<Image>().sprite = closePreviewSprite;
		} else {
			this.rtPlayControl.StartRTPlay();
			button.GetComponent<Image>().sprite = openPreviewSprite;
		}
	}

	/// <summary>
	/// Returns the first T among com's children whose GameObject differs from com's own, or null if
	/// none; this skips the button's own Image and finds the icon image beneath it.
	/// </summary>
	public T GetComponentInChild<T>(Component com) where T : Component {
		T[] components = com.GetComponentsInChildren<T>();
		foreach (T component in components) {
			if (component.gameObject != com.gameObject) {
				return component;
			}
		}
		return null;
	}


	public override void OnStaticHeightClick(Button button)
	{
		StaticHeightMode = !StaticHeightMode;
	}
	
	public override void OnGravityClick(Button button)
	{
		GravityMode = !GravityMode;
	}

	public override void OnRevButtonClick(Button button)
	{
		this.rtPlayControl.reverse = !rtPlayControl.reverse;
	}

	public override void OnVRButtonClick(Button button)
	{
		Debug.Log("OnVRButtonClick");
		this.rtPlayControl.VRMode = !this.rtPlayControl.VRMode;
		this.vrMode = this.rtPlayControl.VRMode;

		// 打开VR模式，关闭摇杆
		if (this.vrMode && this.showHideButton.GetComponentInChildren<Text>().text.Equals("On")) {
			this.showHideButton.onClick.Invoke();
			this.showHideButton.interactable = false;
		}
		// 关闭VR模式，打开摇杆
		if (!this.vrMode && this.showHideButton.GetComponentInChildren<Text>().text.Equals("Off")) {
			this.showHideButton.onClick.Invoke();
			this.showHideButton.interactable = true;
		}
	}
	
	// 无头模式按钮
	public override void OnNoHeadButtonClick(Button button)
	{
		Debug.Log("nohead");
		this.noHeadMode = !noHeadMode;
		// Turning no-head mode off also leaves the craft flagged as landed, like the end of
		// StopFlag.
		if (!noHeadMode) {
			isStartFly = false;
			protocol.FLAG |= (byte)STOP_FLY;
			protocol.FLAG &= (byte)~START_FLY;
		}
	}
	
	// 陀螺仪按钮
	public override void OnGyroscopeButtonClick(Button button)
	{
		// This only turns the gyroscope on; no path here turns it back off.
		if (!EnableGyroscope) {
			EnableGyroscope = !EnableGyroscope;
		}
	}

	public override void OnSpeedButtonClick(Button button)
	{
		// Cycles 0, 1, 2, 0 with three speed values.
		speedIndex = (speedIndex + 1) % speedValues.Length;
	}

	public override void OnSizeModeButtonClick(Button button)
	{
		if (this.rtPlayControl.SizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA)) {
			this.rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_720P;
		} else {
			this.rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_VGA;
		}
		// The new size only takes effect through UpdateChanged.
		this.rtPlayControl.UpdateChanged();
	}

	public override void OnDrawingModeButtonClick(Button button)
	{
		drawingMode = !drawingMode;
		// In drawing mode the direction stick stays hidden unless the debug view is on, and stops
		// catching touches so the drawing surface under it receives them; leaving recentres the
		// stick and clears the path.
		if (drawingMode) {
			if (!App.showDebugView) {
				this.dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 0;
			}
			this.dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = false;
			this.uiLineRenderer.gameObject.SetActive(true);
			this.littleDrone.gameObject.SetActive(true);
			
			button.GetComponent<Image>().sprite = openDrawingSprite;
		} else {
			if (!App.showDebugView) {
				this.dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 1;
			}
			this.dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
			rightJoystick.InputVector = new Vector2(0, 0);
			this.uiLineRenderer.Reset();
			this.littleDrone.GetComponent<MoveOnPath>().Hide();
			this.uiLineRenderer.gameObject.SetActive(false);
			this.littleDrone.gameObject.SetActive(false);
			
			button.GetComponent<Image>().sprite = closeDrawingSprite;
		}
	}

	Vector2 prePoint;
	private PocketSphinx pocketSphinx;
	private string sphinxResult;
	private void OnPathMoveStarted()
	{
		this.prePoint = Vector2.zero;
	}

	/// <summary>
	/// Vector2.zero marks "no previous point", so the first update only records it, and a real
	/// point at (0,0) is also treated as a start. Example: (10,10) to (13,14) gives direction
	/// (0.6,0.8), times 0.4 is (0.24,0.32); a repeated point gives a zero vector.
	/// </summary>
	private void OnPathMoveUpdated(Vector2 point)
	{
		if (this.prePoint == Vector2.zero)
		{
			this.prePoint = point;
			return;
		}
		Vector2 curPoint = point;
		Vector2 dir = curPoint - this.prePoint;
		dir = dir.normalized;
		this.rightJoystick.InputVector = dir * this.drawModeDirectionScale;

		this.prePoint = point;
	}

	private void OnPathMoveEnded()
	{
		this.rightJoystick.InputVector = new Vector2(0, 0);
	}

	public override void OnVoiceButtonClick(Button button)
	{
		if (this.pocketSphinx.isRecognizing)
		{
			this.pocketSphinx.Stop();
			button.GetComponent<Image>().sprite = openSpeechSprite;
		}
		else
		{
			// The speech hint is shown for 4 s each time listening starts.
			this.pocketSphinx.StartListening();
			button.GetComponent<Image>().sprite = closeSpeechSprite;
			this.RunAction(()=>{
				this.speechText.gameObject.SetActive(true);
			}, ()=>{
				this.speechText.gameObject.SetActive(false);
			}, 4);
		}
	}

	public override void OnReturnBackButtonClick(Button button)
	{
		oneKeyReturn = !oneKeyReturn;
	}

	public override void OnControlWrapperHide(bool isHide)
	{
		base.OnControlWrapperHide(isHide);
		// Controls shown again in static height mode get the centre-return throttle back.
		if (!isHide && StaticHeightMode)
		{
			this.leftJoystick.bounceVertical = true;
			this.leftJoystick.InputVector = new Vector2(0, 0);
		}
	}
}
