/*
 * Turns the on-screen joysticks, trim seekbars, phone tilt, voice commands and finger-drawn paths
 * into one control packet held by the protocol singleton, and streams that packet to the remote
 * device. Update rebuilds the AIL, ELE, THR and RUDD bytes and the FLAG bits every frame, and
 * FixedUpdate sends protocol.data as space-separated hex every duration seconds, but only while
 * connected, verified and not paused. The mode toggles keep their values in the shared FYDUIState
 * singleton, and their setters also update button sprites and joystick behaviour. One-shot
 * commands set a FLAG bit and a coroutine clears it after a delay. Start wires up the device,
 * stream and notification listeners and restores the saved UI state; the button handlers drive
 * photos, two kinds of recording, preview, resolution, drawing and voice modes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using LitJson;

/// <summary>
/// Fields such as dataClient, pause, drawingMode, vrMode and the button, sprite and seekbar
/// references are not declared in this class and come from ProtocolController.
/// </summary>
public class HD_SYSAREN_Controller : ProtocolController {

    public JLRemoteDevice remoteDevice;
    public JLRTPlayControl rtPlayControl;

    public Joystick leftJoystick;
    public Joystick rightJoystick;

    public GameObject toastPrefab;

    /// <summary>
    /// Anchored positions for the throttle (gas) group and the direction group; Start swaps them
    /// when right-hand mode is on. The Vector3 loses its z when assigned to anchoredPosition.
    /// </summary>
    public Vector2 leftJoystickPostion;
    public Vector3 rightJoystickPostion;


    public CanvasGroup bottomWrapper; 
    public Button bottomReturnButton;
    public Image voiceImg;

    bool dialogShown = false;
    public GameObject cardRecodingGroup ;

    FYDUIState uiState;

	public GameObject recodingGroup;
    /// <summary>
    /// Send interval in seconds for FixedUpdate. With a 0.02 s fixed timestep the packet goes out
    /// every second step, about 25 times a second.
    /// </summary>
    public float duration = 0.04f;

    /// <summary>
    /// Multiplier for seekbar trims added to stick bytes; a trim of 5 shifts the byte by 15.
    /// </summary>
    public int perParameters = 3;

    /// <summary>
    /// Length of the right-stick vector while following a drawn path, so drawn flight stays at 40%
    /// deflection.
    /// </summary>
    public float drawModeDirectionScale = 0.4f;

    /// <summary>
    /// Time accumulated since the last packet send; reset to 0 on each send.
    /// </summary>
    private float cost;

    private float costAudio;
    /// <summary>
    /// Bit masks for protocol.FLAG. TURN_OUT and TURN_OUT2 are always set and cleared together.
    /// </summary>
    private static int TAKE_OFF = 0x01;
    private static int LAND = 0x02;
    private static int STOP = 0x04;
    private static int TURN_OUT = 0x08;
    private static int NO_HEAD = 0x10;
    private static int RETURN_BACK = 0x20;
    private static int CORRECTION = 0x80;
    private static int TURN_OUT2 = 0x40;
    /// <summary>
    /// readyToTurnOut means the flip button is armed and waiting for a hard stick push;
    /// beingTurnOut means a flip is running, and while it is true Update leaves AIL and ELE alone
    /// so the forced extreme value is kept.
    /// </summary>
    private bool readyToTurnOut;
    private bool beingTurnOut;

    /// <summary>
    /// PlayerPrefs key for the speed index; Start reads it with a default of 2 (100%).
    /// </summary>
    public static string PREF_SPEED_INDEX = "jl_pref_speed_index";

    /// <summary>
    /// True while any recording runs; RecordingCounter loops until it turns false.
    /// </summary>
    private bool recording = false;
    private bool startStaticHeight = false;
    private bool startCancleStaticHeight = false;
    private SYSAREN_Protocol protocol;
    /// <summary>
    /// Previous point of the drawn path; Vector2.zero serves as "no point yet".
    /// </summary>
    private Vector2 prePoint;
    private PocketSphinx pocketSphinx;
    /// <summary>
    /// Lower-cased last partial voice result; a final result only counts when it equals this.
    /// </summary>
    private string sphinxResult;
    /// <summary>
    /// isRecord and isCardRecord keep the normal and card record buttons mutually exclusive: each
    /// handler returns early while the other flag is set.
    /// </summary>
    private bool isRecord;
    private bool isCardRecord;

    /// <summary>
    /// Index into speedValues, stored in uiState. The setter relabels the speed button for 0, 1 and
    /// 2; any other value is stored but leaves the label unchanged.
    /// </summary>
    public int speedIndex{
        get{
            return uiState.speedIndex;
        }
        set{
            uiState.speedIndex = value;
            if(speedIndex == 0){
                speedButton.GetComponentInChildren<Text>().text = "30%";
            }else if(speedIndex == 1){
                speedButton.GetComponentInChildren<Text>().text = "60%";
            }else if(speedIndex == 2){
                speedButton.GetComponentInChildren<Text>().text = "100%";
            }
        }
    }

    /// <summary>
    /// Fraction of the stick's half-range used for AIL and ELE. At 0.3 the range is 128±38, so
    /// 90..166; at 0.6 it is 52..204; at 1 it is 0..256 before clamping.
    /// </summary>
    public float[] speedValues = new float[]{0.3f,0.6f,1};

    /// <summary>
    /// True when PlayerPrefs "hide_control" is 1. The mode setters then leave the joysticks
    /// untouched.
    /// </summary>
    bool isControlHide {
        get{
            return PlayerPrefs.GetInt("hide_control") == 1;
        }
    }
    /// <summary>
    /// Update copies this into the NO_HEAD bit every frame; the setter only stores it and swaps the
    /// icon.
    /// </summary>
    bool noHeadMode {
        get{
            return uiState.noHeadMode;
        }
        set{
            uiState.noHeadMode = value;
            if(noHeadMode){
                GetComponentInChild<Image>(noHeadButton).sprite = openNoHeadSprite;
            }else{
                GetComponentInChild<Image>(noHeadButton).sprite = closeNoHeadSprite;
            }
        }
    }

    /// <summary>
    /// Set by the gyroscope button and cleared by AddFlag when the CORRECTION pulse ends, so a
    /// second press during the pulse does nothing.
    /// </summary>
    bool EnableGyroscope {
        get{
            return uiState.enableGyroscope;
        }
        set{
            uiState.enableGyroscope = value;
        }
    }

    /// <summary>
    /// Mirrored into the RETURN_BACK bit each frame. Update clears it as soon as the right stick
    /// leaves the centre.
    /// </summary>
    bool oneKeyReturn {
        get{
            return uiState.oneKeyReturn;
        }
        set{
            uiState.oneKeyReturn = value;
            if(oneKeyReturn){
                GetComponentInChild<Image>(returnButton).sprite = openOneKeyReturnSprite;
            }else{
                GetComponentInChild<Image>(returnButton).sprite = closeOneKeyReturnSprite;
            }
        }
    }

    /// <summary>
    /// Static height mode shows the take-off, land and stop buttons and makes TakeOff, Land and
    /// Stop pulse their flag bits. When it is on, the left stick springs back vertically to centre
    /// (throttle 128). When it is off, the stick stays where it is and starts at the bottom
    /// (throttle 0).
    /// </summary>
    public bool StaticHeightMode { 
        get
        {
            return uiState.staticHeightMode;
        }
        set
        {
            uiState.staticHeightMode = value;
            landButton.gameObject.SetActive(uiState.staticHeightMode);
            takeOffButton.gameObject.SetActive(uiState.staticHeightMode);
            stopButton.gameObject.SetActive(uiState.staticHeightMode);
            if(uiState.staticHeightMode){
                GetComponentInChild<Image>(staticHeightButton).sprite = openStaticHeightSprite;
                if(!isControlHide)
                {
                    leftJoystick.bounceVertical = true;
                    leftJoystick.InputVector = new Vector2(0, 0);
                }
            }else{
                GetComponentInChild<Image>(staticHeightButton).sprite = closeStaticHeightSprite;
                if(!isControlHide)
                {
                    leftJoystick.bounceVertical = false;
                    leftJoystick.InputVector = new Vector2(0, -1);
                }

                // Turning the mode off also ends an active voice session by toggling it through
                // OnVoiceButtonClick.
                if(pocketSphinx != null && pocketSphinx.isRecognizing){
                    OnVoiceButtonClick(voiceButton);
                }
            }
            // Calling Update here recomputes the packet bytes and flags right away instead of
            // waiting for the next frame.
            Update();
        }
    }

    /// <summary>
    /// In gravity mode the right stick cannot be touched and Update feeds it from the
    /// accelerometer. Leaving the mode makes it touchable again and centres it.
    /// </summary>
    public bool GravityMode { 
        get {
            return uiState.gravityMode;
        }
        set {
            uiState.gravityMode = value;
            if (GravityMode) {
                gravityButton.GetComponent<Image>().sprite = openGravitySprite;
                if(!isControlHide)
                {
                    rightJoystick.touchable = false;
                }
            }
            else
            {
                gravityButton.GetComponent<Image>().sprite = closeGravitySprite;
                if(!isControlHide)
                {
                    rightJoystick.touchable = true;
                    rightJoystick.InputVector = new Vector2(0, 0);
                }

            }
            Update();
        }
    }

    /// <summary>
    /// Order matters: listeners are registered first, then uiState is loaded, and only after that
    /// are the setters replayed, because each setter writes into uiState.
    /// </summary>
    void Start () {
        //+++ Analutics +++ 
        Umeng.GA.StartLevel("VGA模式");


        remoteDevice = JLRemoteDevice.GetInstance();
        protocol = SYSAREN_Protocol.Instance;

        Debug.Log ("persistentDataPath " + Application.persistentDataPath);
        // The stream starts by requesting 720P; UpdateChanged applies the new size mode.
        rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_720P;
        rtPlayControl.UpdateChanged ();
        Debug.Log(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));

        remoteDevice.onTakePhoto.AddListener (
            takePhotoListener = () => {
                GameObject g = Instantiate(toastPrefab);
                Toast toast = g.GetComponent<Toast> ();
                g.GetComponentInChildren<Text>().text = I18n.Instance.s("takephotoSuccess");
                toast.Show(1);
                Toast.ShowToast(I18n.Instance.s("takephotoSuccess"),1);
            }
        );

        recodingGroup.SetActive(false);
        cardRecodingGroup.SetActive(false);

        // If already connected, the data socket opens now; otherwise the onConnect listener opens
        // it.
        if (remoteDevice.isConnected) {
            dataClient.InitSocket ();
        }


        remoteDevice.onConnect.AddListener (
            connectListener = () => {
                // The callback ignores the reply.
                remoteDevice.GetSDCardState(delegate(JLMessage msg){
                });
                dataClient.InitSocket ();
            }
        );

        remoteDevice.onError.AddListener(
            errorListener = (error)=>{
                Debug.Log("Jie Li client onError: " +error);
            }
        );

        remoteDevice.onReceive.AddListener (
            receiveListener = (msg) => {
                //sd卡状态
                if (msg.name.Equals (JLCommon.CMD_SDCARD_STATE)) {
                    // When the SD card goes offline or reports any other state during a recording,
                    // OnRecordClick toggles recording off. That call returns without doing
                    // anything while a card recording is active.
                    if (msg.args [0].Equals (JLCommon.ARGS_SDCARD_ONLINE)) {
                        ShowToast (I18n.Instance.s("SDCardOnline"));
                    }else if(msg.args[0].Equals(JLCommon.ARGS_SDCARD_OFFLINE)){
                        ShowToast (I18n.Instance.s("SDCardOffline"));
                        if(recording){
                            OnRecordClick(recordButton);
                        }
                    }else{
                        ShowToast (I18n.Instance.s("SDCardError"));
                        
                        if(recording){
                            OnRecordClick(recordButton);
                        }
                    }
                }
                //设备被占用
                else if (msg.name.Equals (JLCommon.CMD_APP_REQUEST_CONNECTION)) {
                    if (msg.args [0].Equals (JLCommon.ARGS_DEVICE_HAS_TAKEN)) {
		                // dialogShown makes the "device occupied" dialog appear only once, and any
		                // button in it quits the application.
		                if (!dialogShown) {
		                    dialogShown = true;
		                    GetComponent<NativeHelper> ().onClickIndex.AddListener (
		                        (index) => {
		                            Application.Quit();
		                        }
		                    );
		                    GetComponent<NativeHelper> ().ShowDialog ("", "设备被其他人占用", "退出", null);
		                }
                    }
                }

            }
        );


        remoteDevice.onVerifyDevcie.AddListener (verifyListener = (isVerified) => {
            Debug.Log("验证回调");
            // On a failed verification, a dialog is shown in which any button quits the
            // application; success only posts a toast.
            if (!isVerified) {
                NotificationCenter.Instance.Post ("RtMessage", "验证失败");
                GetComponent<NativeHelper> ().onClickIndex.AddListener (
                    (index) => {
                        Application.Quit ();
                    }
                );
                GetComponent<NativeHelper> ().ShowDialog (I18n.Instance.s("Error"), I18n.Instance.s("UnknownDevice"), I18n.Instance.s("Close"), null);
            } else {
                NotificationCenter.Instance.Post ("RtMessage", "验证成功");
            }
        });

        rtPlayControl.onRTStreamOpened.AddListener(()=>{
            // The size button label names the mode it will switch to. It shows "720" while
            // streaming VGA and "VGA" while streaming 720P, and it is hidden when the device
            // cannot stream HD.
            if(!rtPlayControl.IsSupportHD){
                sizeModeButton.gameObject.SetActive(false);
                NotificationCenter.Instance.Post("RtMessage", "不支持720");
            }else if(rtPlayControl.SizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA)){
                sizeModeButton.GetComponentInChildren<Text>().text = "720";
                NotificationCenter.Instance.Post("RtMessage", "VGA");
            }else{
                sizeModeButton.GetComponentInChildren<Text>().text = "VGA";
                NotificationCenter.Instance.Post("RtMessage", "720");
            }
        });

        // A second onError listener: every error shows a toast and then recreates the client to
        // reconnect.
        remoteDevice.onError.AddListener(
            reconnectListener = (msg)=>{
                ShowToast("请靠近飞行器 "+msg);
                remoteDevice.CreateClient();
            }
        );


        NotificationCenter.Instance.RemoveObserver ("RtMessage");
        NotificationCenter.Instance.AddObserver ("RtMessage", (string name, object msg) => {
            ShowToast ((string)msg);
        });

        // Each mode property is assigned its own stored value so that its setter runs and brings
        // sprites and joysticks in line with the saved state.
        uiState = FYDUIState.Instance;

        StaticHeightMode = uiState.staticHeightMode;

        GravityMode = uiState.gravityMode;

        noHeadMode = uiState.noHeadMode;

        oneKeyReturn = uiState.oneKeyReturn;

        beingTurnOut = false;

        readyToTurnOut = false;

        speedIndex = PlayerPrefs.GetInt(PREF_SPEED_INDEX,2);


        // Right-hand mode swaps the two joystick groups and mirrors the ELE seekbar across x. The
        // else branch writes back the unchanged position.
        if (uiState.rightHandMode) {
            gasJoystickGroup.GetComponent<RectTransform> ().anchoredPosition = rightJoystickPostion;
            dirJoystickGroup.GetComponent<RectTransform> ().anchoredPosition = leftJoystickPostion;
            Vector2 ELESeekbarPosition = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(-ELESeekbarPosition.x,ELESeekbarPosition.y);
        } else {
            gasJoystickGroup.GetComponent<RectTransform> ().anchoredPosition = leftJoystickPostion;
            dirJoystickGroup.GetComponent<RectTransform> ().anchoredPosition = rightJoystickPostion;
            Vector2 ELESeekbarPosition = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(ELESeekbarPosition.x,ELESeekbarPosition.y);
        }

        // Saved trims are restored only when autoSaveParamters is set; otherwise the seekbars keep
        // their scene values while Update still reads the trims from uiState.
        if(uiState.autoSaveParamters){
            ELESeekbar.CurrentValue = uiState.ELESeekbarValue;
            AILSeekbar.CurrentValue = uiState.AILSeekbarValue;
            RUDDSeekbar.CurrentValue = uiState.RUDDSeekbarValue;
        }

        // Each seekbar writes its value into uiState, which Update adds to the stick bytes. The
        // "middle" sound plays at centre or at either end, and the turn sound plays otherwise.
        ELESeekbar.onValueChanged.AddListener((value)=>{
            uiState.ELESeekbarValue = ELESeekbar.CurrentValue;
            if(value == 0 || value == ELESeekbar.maxValue || value == - ELESeekbar.maxValue){
                AudioManager.Instance.PlayMiddle();
            }else{
                AudioManager.Instance.PlayTurn();
            }
        });

        AILSeekbar.onValueChanged.AddListener((value)=>{
            uiState.AILSeekbarValue = AILSeekbar.CurrentValue;
            if(value == 0 || value== AILSeekbar.maxValue || value == - AILSeekbar.maxValue){
                AudioManager.Instance.PlayMiddle();
            }else{
                AudioManager.Instance.PlayTurn();
            }
        });

        RUDDSeekbar.onValueChanged.AddListener((value)=>{
            uiState.RUDDSeekbarValue = RUDDSeekbar.CurrentValue;
            if(value == 0 || value == RUDDSeekbar.maxValue || value == - RUDDSeekbar.maxValue){
                AudioManager.Instance.PlayMiddle();
            }else{
                AudioManager.Instance.PlayTurn();
            }
        });

        // Path-following events from the little drone steer the right stick in drawing mode.
        littleDrone.GetComponent<MoveOnPath>().onMoveStarted.AddListener(OnPathMoveStarted);
        littleDrone.GetComponent<MoveOnPath>().onMoveUpdate.AddListener(OnPathMoveUpdated);
        littleDrone.GetComponent<MoveOnPath>().onMoveEnded.AddListener(OnPathMoveEnded);

        if(uiState.rightHandMode){
            uiLineRenderer.rightAreaDraw = false;
        }else{
            uiLineRenderer.rightAreaDraw = true;
        }

        if(!drawingMode){
            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);
        }
        
        SetupPocketSphinx();

        GetComponent<NativeHelper>().onNetWorkStateChanged.AddListener(OnNetworkStateChanged);

        // If the device is already recording, the recording UI is resumed. The normal group takes
        // its time from the device, the card group restarts at 0, and RecordingCounter uses the
        // normal group because isCardRecord is still false here.
        if(remoteDevice.IsRecording){
            recording = true;
            recodingGroup.GetComponent<RecordGroup>().recordingTime = remoteDevice.GetRecordingTime();
            recodingGroup.SetActive(true);
            recodingGroup.GetComponent<RecordGroup>().StartRecord();
            cardRecodingGroup.GetComponent<RecordGroup>().recordingTime = 0;
            cardRecodingGroup.SetActive(true);
            cardRecodingGroup.GetComponent<RecordGroup>().StartRecord();
			StartCoroutine(RecordingCounter());
        }
    }

    /// <summary>
    /// Chooses the Chinese recognition model for the zh-CN locale and the English one for every
    /// other locale, then subscribes to partial and final results.
    /// </summary>
    void SetupPocketSphinx(){
        pocketSphinx = PocketSphinx.Instance;
        if(I18n.Instance.CurrentLocale == I18n.ZH_CN){
            Debug.Log("使用中文语音识别");
            pocketSphinx.Setup("zh-ptm");
        }else{
            Debug.Log("使用英文语音识别");
            pocketSphinx.Setup ("en");
        }
        pocketSphinx.onParticalResult.AddListener(OnSphinxParticalResult);
        pocketSphinx.onResult.AddListener(OnSphinxResult);
    }

    /// <summary>
    /// A partial result is remembered lower-cased, and listening is restarted. The final result
    /// that follows is acted on only if it matches this text.
    /// </summary>
    public void OnSphinxParticalResult(string result){
        sphinxResult = result.ToLower();
        pocketSphinx.Stop();
        pocketSphinx.StartListening();
    }

    /// <summary>
    /// Keywords are substring tests checked in fixed order, and the first match wins; for example
    /// "take off" is checked before "stop". Height commands push the left stick for 0.5 s and
    /// direction commands push the right stick fully for 2 s, each followed by a return to 0.
    /// sphinxResult is cleared at the end, so every final result needs a fresh partial.
    /// </summary>
    public void OnSphinxResult(string result){
        result = result.ToLower();
        if(result.Equals(sphinxResult)){
            Debug.Log("Result: "+result);
            Toast.ShowToast(result,1);
            if(result.Contains("起飞") || result.Contains("一键起飞") || result.Contains("take off")){
                TakeOff();
            }else if(result.Contains("降落") || result.Contains("一键降落") || result.Contains("landing")){
                Land();
            }else if(result.Contains("停止") ||result.Contains("紧急停止") || result.Contains("stop")){
                Stop();
            }else if(result.Contains("高一点") || result.Contains("higher")){
                RunAction(()=>{
                    leftJoystick.InputVector = new Vector2(0,1);
                },()=>{
                    leftJoystick.InputVector = new Vector2(0,0);
                },0.5f);
            }else if(result.Contains("低一点") || result.Contains("lower")){
                RunAction(()=>{
                    leftJoystick.InputVector = new Vector2(0,-1);
                },()=>{
                    leftJoystick.InputVector = new Vector2(0,0);
                },0.5f);
            }else if(result.Contains("向前") || result.Contains("forward")){
                RunAction(()=>{
                    rightJoystick.InputVector = new Vector2(0,1);
                },()=>{
                    rightJoystick.InputVector = new Vector2(0,0);
                },2);
            }else if(result.Contains("向左") || result.Contains("left")){
                RunAction(()=>{
                    rightJoystick.InputVector = new Vector2(-1,0);
                },()=>{
                    rightJoystick.InputVector = new Vector2(0,0);
                },2);
            }else if(result.Contains("向后") || result.Contains("backward")){
                RunAction(()=>{
                    rightJoystick.InputVector = new Vector2(0,-1);
                },()=>{
                    rightJoystick.InputVector = new Vector2(0,0);
                },2);
            }else if(result.Contains("向右") || result.Contains("right")){
                RunAction(()=>{
                    rightJoystick.InputVector = new Vector2(1,0);
                },()=>{
                    rightJoystick.InputVector = new Vector2(0,0);
                },2);
            }

        }
        sphinxResult = string.Empty;
    }

    /// <summary>
    /// Runs action1, waits waitBetween seconds of scaled time, then runs action2. Overlapping calls
    /// are not cancelled, so each reset runs on its own schedule.
    /// </summary>
    IEnumerator RunActionImpl(System.Action action1, System.Action action2, float waitBetween){
        action1();
        yield return new WaitForSeconds(waitBetween);
        action2();
    }

    void RunAction(System.Action action1, System.Action action2, float waitBetween){
        StartCoroutine(RunActionImpl(action1,action2,waitBetween));
    }

    /// <summary>
    /// Saves UI state, stops recording and detaches voice. If connected, verified and not paused,
    /// it then sends the current packet with STOP set three times in a row. Finally it clears STOP
    /// so the shared protocol object does not keep the bit.
    /// </summary>
    void OnDisable () {
        uiState.Save ();
        if (recording) {
            OnRecordClick (recordButton);
        }
        pocketSphinx.onParticalResult.RemoveListener(OnSphinxParticalResult);
        pocketSphinx.onResult.RemoveListener(OnSphinxResult);
        pocketSphinx.Stop();
        protocol.FLAG |= (byte)STOP;
        if (remoteDevice != null && remoteDevice.isConnected && !pause) {
            // BitConverter gives "AA-BB-CC"; splitting on '-' and joining with spaces turns this
            // into "AA BB CC", the text form dataClient sends.
            string[] sArray = BitConverter.ToString (protocol.data).Split (new char[]{ '-' });
            if(JLRemoteDevice.isVerified) {
                dataClient.Send (string.Join (" ", sArray));
                dataClient.Send (string.Join (" ", sArray));
                dataClient.Send (string.Join (" ", sArray));
            }
        }
        protocol.FLAG &= (byte)~STOP;
    }

    /// <summary>
    /// A network change stops no-card recording and hides and stops both recording groups.
    /// </summary>
    public void OnNetworkStateChanged ()
    {
        if (recording) {
            recording = false;
            remoteDevice.StopNoCardRecord ();
			recodingGroup.SetActive (false);
			recodingGroup.GetComponent<RecordGroup> ().StopRecord ();
			cardRecodingGroup.SetActive (false);
			cardRecodingGroup.GetComponent<RecordGroup> ().StopRecord ();
        }
    }

    /// <summary>
    /// Losing focus stops the video stream and any no-card recording and calls Stop, which only
    /// pulses STOP in static height mode. Regaining focus restarts the stream.
    /// </summary>
    void OnApplicationFocus (bool focus)
    {
        if (focus) {
            Debug.Log ("后台返回，继续播放");
            rtPlayControl.StartRTPlay ();
        } else {
            Debug.Log ("退到后台停止播放");
            rtPlayControl.StopRTPlay ();

            if (recording) {
                recording = false;
                remoteDevice.StopNoCardRecord ();
				recodingGroup.SetActive (false);
				recodingGroup.GetComponent<RecordGroup> ().StopRecord ();
				cardRecodingGroup.SetActive (false);
				cardRecodingGroup.GetComponent<RecordGroup> ().StopRecord ();
            }
            Stop();
        }
    }

    /// <summary>
    /// Builds the stick bytes each frame. For example, at speedIndex 1 the range is 52..204, so a
    /// centred stick gives (0+1)/2*152+52 = 128 and a full right push gives 204. The trim times
    /// perParameters is added and the result is clamped to 0..255.
    /// </summary>
    void Update () {

        if (GravityMode)
        {
            float x = Input.acceleration.x;
            float y = Input.acceleration.y;
            float z = Input.acceleration.z;
            Debug.Log("x: "+x+" y: "+y+" z: "+z);
            rightJoystick.InputVector = new Vector2(x,y);
        }

        if (!beingTurnOut) {

            int min = 128 - (int)(128 * speedValues[speedIndex]);
            int max = 128 + (int)(128 * speedValues[speedIndex]);
            // Voice mode narrows the range to 77..179, and drawing mode, checked afterwards,
            // overrides it with 96..160.
            if(pocketSphinx != null && pocketSphinx.isRecognizing){
                min = 128 - 51;
                max = 128 + 51;
            }

            if(drawingMode){
                min = 96;
                max = 160;
            }

            int ail = (int)(((rightJoystick.Horizontal()+1)/2)*(max - min) + min);
            int ele = (int)(((rightJoystick.Vertical()+1)/2)*(max - min) + min);
            ail += uiState.AILSeekbarValue*perParameters;
            if(ail > 255){
                ail = 255;
            }else if(ail < 0){
                ail = 0;
            }
            ele += uiState.ELESeekbarValue*perParameters;
            if(ele > 255){
                ele = 255;
            }else if(ele < 0){
                ele = 0;
            }
            protocol.AIL = (byte)ail;
            protocol.ELE = (byte)ele;
        }

        // Throttle maps -1..1 to 0..256: centre gives 128, and full up gives 256, clamped to 255.
        // Rudder uses the same mapping plus its trim and is then clamped.
        protocol.THR = (byte)Mathf.Clamp((int)(((leftJoystick.Vertical()+1)/2) * 256), 0, 255);
        int rudd = (int)(((leftJoystick.Horizontal()+1)/2) * 256);
        rudd += uiState.RUDDSeekbarValue*perParameters;
        if(rudd > 255){
            rudd = 255;
        }else if(rudd < 0){
            rudd = 0;
        }
        protocol.RUDD = (byte)rudd;
        Debug.Log("x = %f" + rightJoystick.Horizontal());
        Debug.Log("y = %f" + rightJoystick.Vertical());

        if (oneKeyReturn) {
            if (rightJoystick.Horizontal () != 0 || rightJoystick.Vertical () != 0) {
                oneKeyReturn = false;
                Debug.Log ("stop one key return");
            }
        }

        // While armed, the first axis past ±0.75, tested in the order right, left, forward, back,
        // forces AIL or ELE to 0xFF or 0x00. It then sets both turn-out bits and starts the 0.3 s
        // StartTurnOut.
        if (readyToTurnOut) {
            if (rightJoystick.Horizontal () >= 0.75f) {
                protocol.AIL = 0xff;
                beingTurnOut = true;
            } else if (rightJoystick.Horizontal () <= -0.75f) {
                protocol.AIL = 0x00;
                beingTurnOut = true;
            } else if (rightJoystick.Vertical () >= 0.75f) {
                protocol.ELE = 0xff;
                beingTurnOut = true;
            } else if (rightJoystick.Vertical () <= -0.75f) {
                protocol.ELE = 0x00;
                beingTurnOut = true;
            }

            if (beingTurnOut) {
                readyToTurnOut = false;
                protocol.FLAG |= (byte)TURN_OUT;
                protocol.FLAG |= (byte)TURN_OUT2;
                StartCoroutine (StartTurnOut ());
            }
        }

        // NO_HEAD and RETURN_BACK are rewritten every frame from the mode values, so setting them
        // elsewhere has no lasting effect.
        if (noHeadMode) {
            protocol.FLAG |= (byte)NO_HEAD;
        } else {
            protocol.FLAG &= (byte)~NO_HEAD;
        }

        if (oneKeyReturn) {
            protocol.FLAG |= (byte)RETURN_BACK;
        } else {
            protocol.FLAG &= (byte)~RETURN_BACK;
        }

        // Drawing mode is switched off whenever the controller is paused.
        if(pause && drawingMode){
            OnDrawingModeButtonClick(drawingButton);
        }
    }

    /// <summary>
    /// Adds up fixed-step time and sends one packet each time it reaches duration; nothing is sent
    /// while disconnected, unverified or paused.
    /// </summary>
    void FixedUpdate () {
        cost += Time.fixedDeltaTime;
        if (cost >= duration) {
            cost = 0;
            Debug.Log (protocol.ToString ());
            if (remoteDevice != null && remoteDevice.isConnected && !pause) {
                string[] sArray = BitConverter.ToString (protocol.data).Split (new char[]{ '-' });
                if(JLRemoteDevice.isVerified) {
                    dataClient.Send (string.Join (" ", sArray));
                }
            }
        }

        costAudio += Time.fixedDeltaTime;
        if (noHeadMode && costAudio >= 1.0f) {
            costAudio = 0;
        }
    }

    /// <summary>
    /// Ends a flip after 0.3 s: clears both turn-out bits, lets Update compute AIL and ELE again,
    /// and resets the button icon.
    /// </summary>
    private IEnumerator StartTurnOut () {
        yield return new WaitForSeconds (0.3f);
        protocol.FLAG &= (byte)~TURN_OUT;
        protocol.FLAG &= (byte)~TURN_OUT2;
        beingTurnOut = false;
        GetComponentInChild<Image>(turnOutButton).sprite = closeTurnOut;
    }

    /// <summary>
    /// Holds the given bit in FLAG for 1 s, then clears it. If two pulses of the same bit overlap,
    /// the first to finish clears it for both. The end of a CORRECTION pulse re-enables the
    /// gyroscope button.
    /// </summary>
    IEnumerator AddFlag (int flag) {
        protocol.FLAG |= (byte)flag;
        yield return new WaitForSeconds (1.0f);
        protocol.FLAG &= (byte)~flag;
        if (flag == CORRECTION) {
            EnableGyroscope = false;
        }
    }

    /// <summary>
    /// Outside static height mode only the base handler runs and no flag is pulsed.
    /// </summary>
    public override void TakeOff () {
        base.TakeOff();
        if (StaticHeightMode) {
            StartCoroutine (AddFlag (TAKE_OFF));
        }
    }

    public override void Land () {
        base.Land();
        if (StaticHeightMode) {
            StartCoroutine (AddFlag (LAND));
        }
    }

    /// <summary>
    /// Ignored while a flip is running. Otherwise each press toggles the armed state: arming starts
    /// a 4 s timeout, and disarming clears both turn-out bits.
    /// </summary>
    public override void TurnOut () {
        base.TurnOut();
        if (beingTurnOut) {
            return;
        }
        readyToTurnOut = !readyToTurnOut;
        if (readyToTurnOut) {
            GetComponentInChild<Image>(turnOutButton).sprite = openTurnOut;
            StartCoroutine (TurnOutReset ());
        } else {
            protocol.FLAG &= (byte)~TURN_OUT;
            protocol.FLAG &= (byte)~TURN_OUT2;
            GetComponentInChild<Image>(turnOutButton).sprite = closeTurnOut;
        }
    }

    /// <summary>
    /// After 4 s it disarms and resets the icon, unless a flip is running at that moment.
    /// </summary>
    private IEnumerator TurnOutReset () {
        yield return new WaitForSeconds (4.0f);
        if (!beingTurnOut) {
            protocol.FLAG &= (byte)~TURN_OUT;
            protocol.FLAG &= (byte)~TURN_OUT2;
            beingTurnOut = false;
            GetComponentInChild<Image>(turnOutButton).sprite = closeTurnOut;
            readyToTurnOut = false;
        }
    }

    /// <summary>
    /// In static height mode this pulses STOP for 1 s and also leaves drawing mode if it is on.
    /// </summary>
    public override void Stop () {
        base.Stop();
        Debug.Log("Stop");
        if (StaticHeightMode) {
            StartCoroutine (AddFlag (STOP));
            if(drawingMode){
                OnDrawingModeButtonClick(drawingButton);
            }
        }
    }

    public void ShowToast (string text) {
        Toast.ShowToast (text, 1);
    }

    public void OnRecordError (int state, string text) {
        ShowToast ("录像出错");
        Debug.Log ("state " + state + " text " + text);
    }

    /// <summary>
    /// With the SD card online the photo goes to the card and the callback reports success or the
    /// error text in args[1]. Otherwise TakePhoto is used, and its success toast comes from the
    /// onTakePhoto listener set in Start.
    /// </summary>
    public override void OnPhotoClick (Button button) {
        base.OnPhotoClick(button);
        AudioManager.Instance.PlayerShutter();
        if (remoteDevice.sdCardState.Equals (JLCommon.ARGS_SDCARD_ONLINE)) {
            remoteDevice.SDCardTakePhoto (delegate(JLMessage msg) {
                if (msg.args [0].Equals (JLCommon.ARGS_TAKE_PHOTO_SUCCESS)) {
                    ShowToast (I18n.Instance.s("SDCSuc"));
                }else {
                    ShowToast ("错误：" + msg.args [1]);
                }
            });
        } else {
            remoteDevice.TakePhoto ();
        }
    }

    /// <summary>
    /// The group is picked once, when the coroutine starts. Card groups advance their own time by
    /// 0.5 each tick, while others copy the device's recording time every 0.5 s.
    /// </summary>
    IEnumerator RecordingCounter () {
		RecordGroup group = (isCardRecord ? cardRecodingGroup : recodingGroup).GetComponent<RecordGroup> ();
		while (recording) {
			if (group.isCardRecord) {
				group.recordingTime += 0.5f;
			} else {
				group.recordingTime = remoteDevice.GetRecordingTime ();
			}
			yield return new WaitForSeconds (0.5f);
		}
	}

    /// <summary>
    /// Always uses the normal recording group. With the SD card online it starts or stops a card
    /// recording based on sdCardRecordState, and the UI changes only inside the device callback.
    /// Without a card it toggles no-card recording, opening the live stream first if it is closed.
    /// </summary>
    public void VALLATRODeviceRecord(Button button){
        if (remoteDevice.sdCardState.Equals (JLCommon.ARGS_SDCARD_ONLINE)) {
			recodingGroup.GetComponent<RecordGroup> ().isCardRecord = true;
			if (!remoteDevice.sdCardRecordState.Equals (JLCommon.ARGS_IN_RECORDING)) {
				remoteDevice.SDCardStartRecord (delegate(JLMessage msg) {
					if (msg.args [0].Equals (JLCommon.ARGS_START_RECORD_SUCCESS)) {
						ShowToast (I18n.Instance.s("SDCardStartRecord"));
						recording = true;
						recodingGroup.SetActive (true);
						recodingGroup.GetComponent<RecordGroup> ().StartRecord ();
						StartCoroutine (RecordingCounter ());
					} else {
						ShowToast ("错误: " + msg.args [1]);
					}

				});
			} else {
				remoteDevice.SDCardStopRecord (delegate(JLMessage msg) {
					if (msg.args [0].Equals (JLCommon.ARGS_STOP_RECORD_SUCCESS)) {
						ShowToast (I18n.Instance.s("SDCardStopRecord"));
					} else {
						ShowToast ("错误: " + msg.args [1]);
					}
					recording = false;
					isRecord = false;
					recodingGroup.GetComponent<RecordGroup> ().recordingTime = 0;
					recodingGroup.SetActive (false);
					recodingGroup.GetComponent<RecordGroup> ().StopRecord ();
				});
			}
		} else {
			recodingGroup.GetComponent<RecordGroup> ().isCardRecord = false;
			if (!remoteDevice.IsRecording) {
				if (!rtPlayControl.IsRTStreamOpened) {
					rtPlayControl.StartRTPlay ();
				}
				remoteDevice.StartNoCardRecord ();
				recording = true;
				ShowToast (I18n.Instance.s("StartRecord"));
				recodingGroup.SetActive (true);
				recodingGroup.GetComponent<RecordGroup> ().StartRecord ();
				StartCoroutine (RecordingCounter ());
			} else {
				remoteDevice.StopNoCardRecord ();
				recording = false;
				isRecord = false;
				recodingGroup.GetComponent<RecordGroup> ().recordingTime = 0;
				ShowToast (I18n.Instance.s("StopRecord"));
				recodingGroup.SetActive (false);
				recodingGroup.GetComponent<RecordGroup> ().StopRecord ();
			}
		}
    }

    /// <summary>
    /// Does nothing while a card recording is active. Only VALLATRO devices go on to
    /// VALLATRODeviceRecord; on other devices only the base handler runs and isRecord stays set.
    /// </summary>
    public override void OnRecordClick (Button button) {
        if (isCardRecord) {
            return;
        }
        isRecord = true;
        base.OnRecordClick(button);
        AudioManager.Instance.PlayTurn();
        if(App.isVALLATRODevice){
            VALLATRODeviceRecord(button);
            return;
        }
    }

    /// <summary>
    /// Needs the SD card online and no normal recording in progress. isCardRecord is set at once
    /// and is cleared only in the stop callback.
    /// </summary>
    public void OnCardRecordClick (Button button) {
        if (!remoteDevice.sdCardState.Equals (JLCommon.ARGS_SDCARD_ONLINE)) {
        	return;
        }
        if (isRecord) {
			return;
        }

        isCardRecord = true;
        AudioManager.Instance.PlayTurn();
		if (remoteDevice.sdCardState.Equals (JLCommon.ARGS_SDCARD_ONLINE)) {
			cardRecodingGroup.GetComponent<RecordGroup> ().isCardRecord = true;
			if (!remoteDevice.sdCardRecordState.Equals (JLCommon.ARGS_IN_RECORDING)) {
				remoteDevice.SDCardStartRecord (delegate(JLMessage msg) {
					if (msg.args [0].Equals (JLCommon.ARGS_START_RECORD_SUCCESS)) {
						ShowToast (I18n.Instance.s("SDCardStartRecord"));
						recording = true;
						cardRecodingGroup.SetActive (true);
						cardRecodingGroup.GetComponent<RecordGroup> ().StartRecord ();
						StartCoroutine (RecordingCounter ());
					} else {
						ShowToast ("错误: " + msg.args [1]);
					}
				});
			} else {
				remoteDevice.SDCardStopRecord (delegate(JLMessage msg) {
					if (msg.args [0].Equals (JLCommon.ARGS_STOP_RECORD_SUCCESS)) {
						ShowToast (I18n.Instance.s("SDCardStopRecord"));
					} else {
						ShowToast ("错误: " + msg.args [1]);
					}
					recording = false;
                    isCardRecord = false;
					cardRecodingGroup.GetComponent<RecordGroup> ().recordingTime = 0;
					cardRecodingGroup.SetActive (false);
					cardRecodingGroup.GetComponent<RecordGroup> ().StopRecord ();
				});
			}
		}
    }

    /// <summary>
    /// Toggles the live stream and shows the icon for the new state.
    /// </summary>
    public override void OnPreviewClick (Button button) {
        base.OnPreviewClick (button);
        if (rtPlayControl.IsRTStreamOpened) {
            rtPlayControl.StopRTPlay ();
            button.GetComponent<Image> ().sprite = closePreviewSprite;
        } else {
            rtPlayControl.StartRTPlay ();
            button.GetComponent<Image> ().sprite = openPreviewSprite;
        }
    }

    /// <summary>
    /// Returns the first T found in com's children that is not on com's own GameObject, or null.
    /// This is how the icon image inside a button is reached instead of the button's background
    /// image.
    /// </summary>
    public T GetComponentInChild<T>(Component com) where T : Component {
        T[] childrens = com.GetComponentsInChildren<T>();
        foreach(T children in childrens){
            if (children.gameObject != com.gameObject){
                return children;
            }
        }
        return null;
    }

    public override void OnStaticHeightClick (Button button) {
        StaticHeightMode = !StaticHeightMode;
    }
    public override void OnGravityClick (Button button) {
        GravityMode = !GravityMode;
    }

    public override void OnRevButtonClick (Button button) {
        rtPlayControl.reverse = !rtPlayControl.reverse;
    }
        /// <summary>
        /// The show/hide button is clicked on both transitions and is locked while VR mode is on.
        /// </summary>
        public override void OnVRButtonClick (Button button) {
        Debug.Log("OnVRButtonClick");
        rtPlayControl.VRMode = !rtPlayControl.VRMode;
        vrMode = rtPlayControl.VRMode;
        if(vrMode){
            showHideButton.onClick.Invoke();
            showHideButton.interactable = false;
        }
        if(!vrMode){
            showHideButton.onClick.Invoke();
            showHideButton.interactable = true;
        }
    }

    public override void OnNoHeadButtonClick(Button button){
        Debug.Log("nohead");
        noHeadMode = !noHeadMode;
    }

    /// <summary>
    /// Starts a 1 s CORRECTION pulse only when no correction is already running.
    /// </summary>
    public override void OnGyroscopeButtonClick(Button button){
        if(!EnableGyroscope){
            EnableGyroscope = true;
            StartCoroutine (AddFlag (CORRECTION));
        }
    }
    

    /// <summary>
    /// Cycles 0 → 1 → 2 → 0.
    /// </summary>
    public override void OnSpeedButtonClick(Button button){
        speedIndex = (speedIndex+1)%speedValues.Length;
    }

    /// <summary>
    /// Switches between VGA and 720P; the button label is then updated by the onRTStreamOpened
    /// listener registered in Start.
    /// </summary>
    public override void OnSizeModeButtonClick(Button button){
        if(rtPlayControl.SizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA)){
            rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_720P;
        }else{
            rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_VGA;
        }
        rtPlayControl.UpdateChanged();
    }

    /// <summary>
    /// Turning drawing mode on hides the direction stick (unless the debug view is on) and stops it
    /// catching touches so the line renderer gets them. It also shows the path drone and swaps the
    /// bottom bar for the return button. Turning it off centres the right stick, clears the path
    /// and hides the drone.
    /// </summary>
    public override void OnDrawingModeButtonClick(Button button){
        drawingMode = !drawingMode;
        if(drawingMode){
            if(!App.showDebugView){
                dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 0;
            }
            dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = false;
            uiLineRenderer.gameObject.SetActive(true);
            littleDrone.gameObject.SetActive(true);
            bottomWrapper.gameObject.SetActive(false);
            bottomReturnButton.gameObject.SetActive(true);
        }else{
            if(!App.showDebugView){
                dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 1;
            }
            dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
            rightJoystick.InputVector = new Vector2(0,0);
            uiLineRenderer.Reset();
            littleDrone.GetComponent<MoveOnPath>().Hide();
            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);
            bottomWrapper.gameObject.SetActive(true);
        }
    }

    void OnPathMoveStarted(){
        prePoint = Vector2.zero;
    }

    /// <summary>
    /// The first update after a start only records the point. Later ones steer along the unit
    /// direction between points: from (10,10) to (13,14) the difference (3,4) becomes (0.6,0.8),
    /// then (0.24,0.32) after scaling. A repeated point gives a zero vector.
    /// </summary>
    void OnPathMoveUpdated(Vector2 point){
        if(prePoint == Vector2.zero){
            prePoint = point;
            return;
        }
        Vector2 direction = point - prePoint;
        direction = direction.normalized;
        rightJoystick.InputVector = direction * drawModeDirectionScale;
        prePoint = point;
    }

    void OnPathMoveEnded(){
        rightJoystick.InputVector = new Vector2(0,0);
    }

    /// <summary>
    /// Toggles listening. Starting shows the microphone image and the return button and hides the
    /// bottom bar; stopping brings the bottom bar back.
    /// </summary>
    public override void OnVoiceButtonClick(Button button){
        if(pocketSphinx.isRecognizing){
            pocketSphinx.Stop();
            bottomWrapper.gameObject.SetActive(true);
        }else{
            // 显示
            voiceImg.gameObject.SetActive(true);
            bottomReturnButton.gameObject.SetActive(true);
            bottomWrapper.gameObject.SetActive(false);
            
            pocketSphinx.StartListening();

            RunAction(()=>{

            },()=>{

            },4f);
        }
    }

    public override void OnReturnBackButtonClick(Button button){
        oneKeyReturn = !oneKeyReturn;
    }


    /// <summary>
    /// Leaves both voice and drawing modes. It sets drawingMode directly and repeats the "off"
    /// steps of OnDrawingModeButtonClick instead of toggling it.
    /// </summary>
    public void OnBottomReturnButtonClick(Button button){
        pocketSphinx.Stop();

        bottomWrapper.gameObject.SetActive(true);
        voiceImg.gameObject.SetActive(false);
        bottomReturnButton.gameObject.SetActive(false);

        drawingMode = false;
           if(!App.showDebugView){
                dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 1;
            }
            dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
            rightJoystick.InputVector = new Vector2(0,0);
            uiLineRenderer.Reset();
            littleDrone.GetComponent<MoveOnPath>().Hide();
            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);
    }
}
