/*
 * Turns on-screen joysticks, phone tilt, trim seekbars, voice commands and drawn paths into
 * channel bytes and flag bits on a shared protocol singleton, and sends that packet to the
 * connected device on a fixed timer. Start registers listeners on the remote device, stream
 * player, seekbars and path mover, then replays the saved UI state through property setters that
 * also update sprites and joystick behavior. Update recomputes AIL, ELE, THR and RUDD every frame
 * and sets or clears FLAG bits from the current modes. FixedUpdate serializes protocol.data as
 * space-separated hex every duration seconds. Momentary commands set a FLAG bit in a coroutine and
 * clear it later, and a flip is an arm-then-push gesture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

public class WelvaRel_SYSAREN_Controller : ProtocolController
{
    /// <summary>
    /// Compared against accumulated fixedDeltaTime, so the real send interval rounds up to a whole
    /// number of physics steps; with a 0.02 s fixed step a packet goes out every second step.
    /// </summary>
    public float duration = .04f; // 25帧
    /// <summary>
    /// Trim scale: each seekbar step shifts its channel byte by this much, so a trim of 3 adds 12
    /// before clamping.
    /// </summary>
    public int perParameters = 4;
    /// <summary>
    /// Fraction of the half range used for AIL and ELE, picked by speedIndex; 0.3 gives min
    /// 128-(int)38.4=90 and max (int)166.4=166.
    /// </summary>
    public float[] speedValues = new float[] { .3f, .6f, 1f };
    /// <summary>
    /// Length of the normalized stroke direction written into the right joystick while a drawn path
    /// is followed.
    /// </summary>
    public float drawModeDirectionScale = .4f;

    public JLRemoteDevice remoteDevice; // 远程设备
    public JLRTPlayControl rtPlayControl; // 实时流播放控制

    public Joystick leftJoystick;
    public Joystick rightJoystick;

    public GameObject toastPrefab;

    /// <summary>
    /// Anchor positions for the two joystick groups; Start swaps which group gets which according
    /// to rightHandMode.
    /// </summary>
    public Vector2 leftJoystickPostion;
    public Vector3 rightJoystickPostion;

    /// <summary>
    /// PlayerPrefs key read in Start for the initial speed index, with 2 (the 100% entry) as the
    /// default.
    /// </summary>
    public static string PREF_SPEED_INDEX = "jl_pref_speed_index";

    /// <summary>
    /// Single-bit masks for protocol.FLAG, 1 up to 128, so each fits in the byte cast used when
    /// they are set or cleared.
    /// </summary>
    static int TAKE_OFF = 1;
    static int LAND = TAKE_OFF << 1;
    static int STOP = TAKE_OFF << 2;
    static int TURN_OUT = TAKE_OFF << 3;
    static int NO_HEAD = TAKE_OFF << 4;
    static int RETURN_BACK = TAKE_OFF << 5;
    static int TURN_OUT2 = TAKE_OFF << 6;
    static int CORRECTION = TAKE_OFF << 7;

    /// <summary>
    /// Stores the index in the shared state, which Update uses to index speedValues, and relabels
    /// the button; a value outside 0..2 is stored but leaves the label unchanged.
    /// </summary>
    public int speedIndex {
        get { return uiState.speedIndex; }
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
    /// A missing "hide_control" key reads as 0, so controls count as shown; the mode setters skip
    /// joystick changes while this is true.
    /// </summary>
    bool isControlHide {
        get {
            return PlayerPrefs.GetInt("hide_control") == 1;
        }
    }
    /// <summary>
    /// Ensures the device-occupied dialog and its quit listener are added only once, however many
    /// such messages arrive.
    /// </summary>
    private bool dialogShown = false;

    /// <summary>
    /// Shared state object assigned in Start before any mode setter runs; every setter and Update
    /// dereference it.
    /// </summary>
    FYDUIState uiState;
    public GameObject recodingGroup;
    /// <summary>
    /// Keeps the RecordingCounter loop alive; clearing it ends the loop on its next half-second
    /// tick.
    /// </summary>
    bool recording;
    WelvaRel_SYSAREN_Protocol protocol;
    PocketSphinx pocketSphinx;
    /// <summary>
    /// Last partial recognition text; a final result is acted on only when it equals this value.
    /// </summary>
    string sphinxResult;

    /// <summary>
    /// Static height shows the take-off, land, stop and voice buttons. It lets the left stick
    /// spring back vertically to center, which gives THR (0+1)/2*256=128. Turning it off pins the
    /// stick at (0,-1), which gives THR 0, and stops any running voice recognition.
    /// </summary>
    public bool StaticHeightMode {
        get { return uiState.staticHeightMode; }
        set
        {
            uiState.staticHeightMode = value;
            landButton.gameObject.SetActive(uiState.staticHeightMode);
            takeOffButton.gameObject.SetActive(uiState.staticHeightMode);
            stopButton.gameObject.SetActive(uiState.staticHeightMode);
            voiceButton.gameObject.SetActive(uiState.staticHeightMode);

            if (uiState.staticHeightMode)
            {
                GetComponentInChild<Image>(staticHeightButton).sprite = openStaticHeightSprite;
                if (!isControlHide)
                {
                    leftJoystick.bounceVertical = true;
                    leftJoystick.InputVector = new Vector2(0, 0);
                }
            }
            else
            {
                GetComponentInChild<Image>(staticHeightButton).sprite = closeStaticHeightSprite;
                if (!isControlHide)
                {
                    leftJoystick.bounceVertical = false;
                    leftJoystick.InputVector = new Vector2(0, -1f);
                }
                if (pocketSphinx != null && pocketSphinx.isRecognizing)
                {
                    OnVoiceButtonClick(voiceButton);
                }
            }

            // Runs Update at once so the protocol bytes reflect the new throttle before the next
            // frame or send.
            Update();
        }
    }

    /// <summary>
    /// Drives the NO_HEAD bit, which Update sets or clears every frame, and the once-per-second
    /// beep in FixedUpdate.
    /// </summary>
    bool noHeadMode
    {
        get { return uiState.noHeadMode; }
        set
        {
            uiState.noHeadMode = value;
            if (noHeadMode)
            {
                GetComponentInChild<Image>(noHeadButton).sprite = openNoHeadSprite;
            }
            else
            {
                GetComponentInChild<Image>(noHeadButton).sprite = closeNoHeadSprite;
            }
        }
    }

    /// <summary>
    /// Indicator state for gyroscope calibration; AddFlag sets it back to false when the CORRECTION
    /// pulse ends, which lets the button start another calibration.
    /// </summary>
    bool EnableGyroscope
    {
        get { return uiState.enableGyroscope; }
        set
        {
            uiState.enableGyroscope = value;
            if (uiState.enableGyroscope)
            {
                GetComponentInChild<Image>(gyroscopeButton).sprite = openGyroscopeSprite;
            }
            else
            {
                GetComponentInChild<Image>(gyroscopeButton).sprite = closeGyroscopeSprite;
            }
        }
    }

    bool oneKeyReturn
    {
        get { return uiState.oneKeyReturn; }
        set
        {
            uiState.oneKeyReturn = value;
            // The state is stored even without a return button; only the sprite update is skipped.
            if (returnButton == null)
                return;
            if (uiState.oneKeyReturn)
            {
                returnButton.GetComponent<Image>().sprite = openOneKeyReturnSprite;
            }
            else
            {
                returnButton.GetComponent<Image>().sprite = closeOneKeyReturnSprite;
            }
        }
    }

    /// <summary>
    /// While on, Update writes phone tilt into the right joystick every frame, so touch input is
    /// turned off; turning it off restores touch and recenters the stick.
    /// </summary>
    public bool GravityMode
    {
        get { return uiState.gravityMode; }
        set
        {
            uiState.gravityMode = value;
            if (GravityMode)
            {
                GetComponentInChild<Image>(gravityButton).sprite = openGravitySprite;
                if (!isControlHide)
                {
                    rightJoystick.touchable = false;
                }
            }
            else
            {
                GetComponentInChild<Image>(gravityButton).sprite = closeGravitySprite;
                if (!isControlHide)
                {
                    rightJoystick.touchable = true;
                    rightJoystick.InputVector = new Vector2(0, 0);
                }
            }
            Update();
        }
    }

    void Start()
    {
        Umeng.GA.StartLevel("VGA模式");
        remoteDevice = JLRemoteDevice.GetInstance();
        protocol = WelvaRel_SYSAREN_Protocol.Instance;

        Debug.Log("persistentDataPath " + Application.persistentDataPath);
        Debug.Log(System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));

        // On a photo event, shows a one-second success toast both through a prefab instance and
        // through the static Toast helper.
        remoteDevice.onTakePhoto.AddListener(takePhotoListener = delegate {
            GameObject toast = GameObject.Instantiate(toastPrefab);
            Toast t = toast.GetComponent<Toast>();
            toast.GetComponentInChildren<Text>().text = I18n.Instance.s("takephotoSuccess");
            t.Show(1f);

            Toast.ShowToast(I18n.Instance.s("takephotoSuccess"), 1f);
        });
        recodingGroup.SetActive(false);

        // The socket is opened now if already connected; otherwise the onConnect listener opens
        // it.
        if (remoteDevice.isConnected)
        {
            dataClient.InitSocket();
        }
        // On connect, asks for the SD card state (the answer comes back through onReceive as
        // CMD_SDCARD_STATE) and opens the data socket.
        remoteDevice.onConnect.AddListener(connectListener = delegate {
            remoteDevice.GetSDCardState((msg) => {
            });
            dataClient.InitSocket();
        });
        remoteDevice.onError.AddListener(errorListener = delegate (string error) {
            Debug.Log("Jie Li client onError: " + error);
        });

        // SD card state replies become toasts. A connection reply saying the device is taken shows
        // a dialog once, and any button in it quits the app.
        remoteDevice.onReceive.AddListener(receiveListener = delegate (JLMessage msg) {
            if (msg.name.Equals(JLCommon.CMD_SDCARD_STATE))
            {
                if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_ONLINE))
                {
                    // 离线录像
                    ShowToast(I18n.Instance.s("SDCardOnline"));
                }
                else if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_OFFLINE))
                {
                    ShowToast(I18n.Instance.s("SDCardOffline"));
                }
                else
                {
                    ShowToast(I18n.Instance.s("SDCardError"));
                }
            }
            else if (msg.name.Equals(JLCommon.CMD_APP_REQUEST_CONNECTION))
            {
                if (msg.args[0].Equals(JLCommon.ARGS_DEVICE_HAS_TAKEN))
                {
                    if (!dialogShown)
                    {
                        dialogShown = true;
                        GetComponent<NativeHelper>().onClickIndex.AddListener(delegate (int index)
                        {
                            Application.Quit();
                        });
                        GetComponent<NativeHelper>().ShowDialog(string.Empty, "设备被其他人占用", "退出", null);
                    }
                }
            }
        });

        // A failed device verification shows an error dialog whose button quits; FixedUpdate also
        // sends nothing until the device is verified.
        remoteDevice.onVerifyDevcie.AddListener(verifyListener = delegate (bool isVerified) {
            Debug.Log("验证回调");
            if (!isVerified)
            {
                NotificationCenter.Instance.Post("RtMessage", "验证失败");
                GetComponent<NativeHelper>().onClickIndex.AddListener(delegate (int index)
                {
                    Application.Quit();
                });
                GetComponent<NativeHelper>().ShowDialog(I18n.Instance.s("Error"), I18n.Instance.s("UnknownDevice"), I18n.Instance.s("Close"), null);
            }
            else
            {
                NotificationCenter.Instance.Post("RtMessage", "验证成功");
            }
        });

        // When the stream opens, the size button is hidden if HD is unsupported; otherwise its
        // label names the mode a click switches to, which is the opposite of the current one.
        rtPlayControl.onRTStreamOpened.AddListener(delegate {
            if (!rtPlayControl.IsSupportHD)
            {
                sizeModeButton.gameObject.SetActive(false);
                NotificationCenter.Instance.Post("RtMessage", "不支持720");
            }
            else
            {
                if (rtPlayControl.SizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA))
                {
                    sizeModeButton.GetComponentInChildren<Text>().text = "720";

                    NotificationCenter.Instance.Post("RtMessage", "VGA");
                }
                else
                {
                    sizeModeButton.GetComponentInChildren<Text>().text = "VGA";
                    NotificationCenter.Instance.Post("RtMessage", "720");
                }
            }
        });
        // A second error listener: if the phone's Wi-Fi network is the device's, it recreates the
        // client and reloads the current scene, which runs Start again.
        remoteDevice.onError.AddListener(reconnectListener = delegate (string msg) {
            ShowToast("请靠近飞行器 " + msg);

            NativeHelper helper = GetComponent<NativeHelper>();
            string wifiName = helper.GetWifiSSID();
            if (App.isJLWifi(wifiName))
            {
                Debug.Log("Error 重新连接");
                remoteDevice.CreateClient();

                Application.LoadLevel(Application.loadedLevelName);
            }
        });

        // Removing the observer first stops a scene reload from stacking a second RtMessage
        // handler.
        NotificationCenter.Instance.RemoveObserver("RtMessage");
        NotificationCenter.Instance.AddObserver("RtMessage", delegate (string name, object msg)
        {
            ShowToast((string)msg);
        });

        // Must come before the setter calls below, because each one writes through uiState.
        uiState = FYDUIState.Instance;

        // Reassigning the saved values runs each setter, so sprites, button visibility and
        // joystick behavior match the stored state.
        StaticHeightMode = uiState.staticHeightMode;
        GravityMode = uiState.gravityMode;
        noHeadMode = uiState.noHeadMode;

        oneKeyReturn = uiState.oneKeyReturn;

        beingTurnOut = false;
        readyToTurnOut = false;

        speedIndex = PlayerPrefs.GetInt(PREF_SPEED_INDEX, 2);

        // Right-hand mode swaps the throttle and direction stick groups and mirrors the ELE
        // seekbar horizontally; left-hand mode keeps its x as is.
        if (uiState.rightHandMode)
        {
            gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightJoystickPostion;
            dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;

            Vector2 eleOldPosition = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(-eleOldPosition.x, eleOldPosition.y);
        }
        else
        {
            gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;
            dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightJoystickPostion;
            Vector2 eleOldPosition = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(eleOldPosition.x, eleOldPosition.y);
        }

        // Trims are restored only when saving parameters is enabled; otherwise the seekbars keep
        // their scene values.
        if (uiState.autoSaveParamters)
        {
            ELESeekbar.CurrentValue = uiState.ELESeekbarValue;
            AILSeekbar.CurrentValue = uiState.AILSeekbarValue;
            RUDDSeekbar.CurrentValue = uiState.RUDDSeekbarValue;
        }

        // Each trim change is stored for Update, and it plays the middle sound at 0 or at either
        // end; with maxValue 10, values 0, 10 and -10 play it and others play the turn sound.
        ELESeekbar.onValueChanged.AddListener(delegate (int value)
        {
            uiState.ELESeekbarValue = ELESeekbar.CurrentValue;

            if (value == 0 || value == ELESeekbar.maxValue || value == -ELESeekbar.maxValue)
            {
                AudioManager.Instance.PlayMiddle();
            }
            else
            {
                AudioManager.Instance.PlayTurn();
            }
        });
        AILSeekbar.onValueChanged.AddListener(delegate (int value)
        {
            uiState.AILSeekbarValue = AILSeekbar.CurrentValue;

            if (value == 0 || value == AILSeekbar.maxValue || value == -AILSeekbar.maxValue)
            {
                AudioManager.Instance.PlayMiddle();
            }
            else
            {
                AudioManager.Instance.PlayTurn();
            }
        });
        RUDDSeekbar.onValueChanged.AddListener(delegate (int value)
        {
            uiState.RUDDSeekbarValue = RUDDSeekbar.CurrentValue;

            if (value == 0 || value == RUDDSeekbar.maxValue || value == -RUDDSeekbar.maxValue)
            {
                AudioManager.Instance.PlayMiddle();
            }
            else
            {
                AudioManager.Instance.PlayTurn();
            }
        });

        // The path mover's events steer the right joystick while drawing mode follows a stroke.
        littleDrone.GetComponent<MoveOnPath>().onMoveStarted.AddListener(OnPathMoveStarted);
        littleDrone.GetComponent<MoveOnPath>().onMoveUpdate.AddListener(OnPathMoveUpdated);
        littleDrone.GetComponent<MoveOnPath>().onMoveEnded.AddListener(OnPathMoveEnded);


        // The drawing area is placed on the side where the direction stick sits in the chosen hand
        // mode.
        if (uiState.rightHandMode)
        {
            uiLineRenderer.rightAreaDraw = false;
        }
        else
        {
            uiLineRenderer.rightAreaDraw = true;
        }

        if (!drawingMode)
        {
            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);
        }

        SetupPocketSphinx();
        GetComponent<NativeHelper>().onNetWorkStateChanged.AddListener(OnNetworkStateChanged);

        // 检测飞机状态 是否处于录像
        if (remoteDevice.IsRecording)
        {
            recording = true;
            recodingGroup.GetComponent<RecordGroup>().recordingTime = remoteDevice.GetRecordingTime();
            recodingGroup.SetActive(true);
            recodingGroup.GetComponent<RecordGroup>().StartRecord();
            StartCoroutine(RecordingCounter());
        }
    }

    /// <summary>
    /// Loads the Chinese model for the zh-CN locale and the English model otherwise, then
    /// subscribes to partial and final results.
    /// </summary>
    void SetupPocketSphinx()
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
    /// Stores the lower-cased partial text, then restarts recognition; OnSphinxResult compares the
    /// final text against it.
    /// </summary>
    public void OnSphinxParticalResult(string result)
    {
        sphinxResult = result.ToLower();
        pocketSphinx.Stop();
        pocketSphinx.StartListening();
    }

    /// <summary>
    /// Keywords are checked in this order and the first match wins. Height commands push the left
    /// stick for 0.5 s, and direction commands push the right stick for RunAction's default 2 s.
    /// The stored partial is cleared in every case, so each command needs a fresh partial result.
    /// </summary>
    public void OnSphinxResult(string result)
    {
        result = result.ToLower();
        if (result.Equals(sphinxResult))
        {
            Debug.Log("Result: " + result);
            Toast.ShowToast(result, 1f);
            if (result.Contains("起飞") || result.Contains("一键起飞") || result.Contains("take off"))
            {
                TakeOff();
            }
            else if (result.Contains("降落") || result.Contains("一键降落") || result.Contains("landing"))
            {
                Land();
            }
            else if (result.Contains("停止") || result.Contains("紧急停止") || result.Contains("stop"))
            {
                Stop();
            }
            else if (result.Contains("高一点") || result.Contains("higher"))
            {
                RunAction(delegate {
                    leftJoystick.InputVector = new Vector2(0, 1);
                }, delegate {
                    leftJoystick.InputVector = new Vector2(0, 0);
                }, .5f);
            }
            else if (result.Contains("低一点") || result.Contains("lower"))
            {
                RunAction(delegate {
                    leftJoystick.InputVector = new Vector2(0, -1);
                }, delegate {
                    leftJoystick.InputVector = new Vector2(0, 0);
                }, .5f);
            }
            else if (result.Contains("向前") || result.Contains("forward"))
            {
                RunAction(delegate {
                    rightJoystick.InputVector = new Vector2(0, 1);
                }, delegate {
                    rightJoystick.InputVector = new Vector2(0, 0);
                });
            }
            else if (result.Contains("向左") || result.Contains("left"))
            {
                RunAction(delegate {
                    rightJoystick.InputVector = new Vector2(-1, 0);
                }, delegate {
                    rightJoystick.InputVector = new Vector2(0, 0);
                });
            }
            else if (result.Contains("向后") || result.Contains("backward"))
            {
                RunAction(delegate {
                    rightJoystick.InputVector = new Vector2(0, -1);
                }, delegate {
                    rightJoystick.InputVector = new Vector2(0, 0);
                });
            }
            else if (result.Contains("向右") || result.Contains("right"))
            {
                RunAction(delegate {
                    rightJoystick.InputVector = new Vector2(1, 0);
                }, delegate {
                    rightJoystick.InputVector = new Vector2(0, 0);
                });
            }
        }
        sphinxResult = string.Empty;
    }

    /// <summary>
    /// Runs action1, waits, then runs action2; overlapping calls are not cancelled, and each one
    /// resets its stick when its own wait ends.
    /// </summary>
    IEnumerator RunActionImpl(Action action1, Action action2, float waitBetween)
    {
        action1();
        yield return new WaitForSeconds(waitBetween);
        action2();
    }

    void RunAction(Action action1, Action action2, float waitBetween = 2f)
    {
        this.StartCoroutine(RunActionImpl(action1, action2, waitBetween));
    }

    /// <summary>
    /// Saves the shared state and detaches the recognizer callbacks so they no longer reach this
    /// disabled controller.
    /// </summary>
    void OnDisable()
    {
        uiState.Save();

        pocketSphinx.onParticalResult.RemoveListener(OnSphinxParticalResult);
        pocketSphinx.onResult.RemoveListener(OnSphinxResult);
        pocketSphinx.Stop();
    }

    public void OnNetworkStateChanged()
    {
    }

    /// <summary>
    /// Losing focus stops the stream and, if recording, the no-card recording and its indicator;
    /// regaining focus restarts only the stream.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            Debug.Log("后台返回，继续播放");
            rtPlayControl.StartRTPlay();
        }
        else
        {
            Debug.Log("退到后台停止播放");
            rtPlayControl.StopRTPlay();
            if (recording)
            {
                recording = false;
                remoteDevice.StopNoCardRecord();
                recodingGroup.SetActive(false);
                recodingGroup.GetComponent<RecordGroup>().StopRecord();
            }
        }
    }

    /// <summary>
    /// Maps stick positions to bytes. For AIL and ELE, (v+1)/2 scales the axis into min..max. At
    /// speed index 1, min is 128-(int)76.8=52 and max is (int)204.8=204, so a centered stick gives
    /// 1/2*152+52=128.
    /// </summary>
    void Update()
    {
        if (GravityMode)
        {
            // Raw accelerometer x and y become the right stick position directly, before AIL and
            // ELE are derived from it.
            float x = Input.acceleration.x;
            float y = Input.acceleration.y;
            float z = Input.acceleration.z;
            Debug.Log("x: " + x + " y: " + y + " z: " + z);
            rightJoystick.InputVector = new Vector2(x, y);
        }

        // Skipped during a flip so the forced extreme AIL or ELE value set below survives until
        // StartTurnOut ends.
        if (!beingTurnOut)
        {
            int min = 128 - (int)(128 * speedValues[speedIndex]);
            int max = (int)(128 + 128 * speedValues[speedIndex]);

            // Voice control uses a fixed narrower range around 128. Drawing mode is checked last,
            // so its 96..160 range wins when both apply.
            if (pocketSphinx != null && pocketSphinx.isRecognizing)
            {
                min = 77;
                max = 179;
            }

            if (drawingMode)
            {
                min = 96;
                max = 160;
            }
            int vAIL = (int)((rightJoystick.Horizontal() + 1) / 2 * (max - min) + min);
            int vELE = (int)((rightJoystick.Vertical() + 1) / 2 * (max - min) + min);

            // Trim is added first. Then any off-center value is pushed one step further from 128,
            // so 127 becomes 126 and 129 becomes 130. The result is clamped, so full right at 100%
            // gives 256+1=257, which becomes 255.
            vAIL += uiState.AILSeekbarValue * perParameters;
            if (vAIL < 128)
            {
                vAIL = vAIL - 1;
            }
            if (vAIL > 128)
            {
                vAIL = vAIL + 1;
            }
            if (vAIL > 255)
            {
                vAIL = 255;
            }
            else if (vAIL < 0)
            {
                vAIL = 0;
            }

            vELE += uiState.ELESeekbarValue * perParameters;
            if (vELE < 128)
            {
                vELE = vELE - 1;
            }
            if (vELE > 128)
            {
                vELE = vELE + 1;
            }
            if (vELE > 255)
            {
                vELE = 255;
            }
            else if (vELE < 0)
            {
                vELE = 0;
            }

            protocol.AIL = (byte)vAIL;
            protocol.ELE = (byte)vELE;
        }

        // Throttle has no speed scaling or trim: full up gives (1+1)/2*256=256, clamped to 255,
        // and full down gives 0.
        protocol.THR = (byte)Mathf.Clamp((int)((leftJoystick.Vertical() + 1) / 2 * 256), 0, 255);
        // Rudder uses the full 0..256 scale plus trim, with the same one-step push away from 128
        // and the same clamp as AIL and ELE.
        int vRUDD = (int)((leftJoystick.Horizontal() + 1) / 2 * 256);

        vRUDD += uiState.RUDDSeekbarValue * perParameters;
        if (vRUDD < 128)
        {
            vRUDD = vRUDD - 1;
        }
        if (vRUDD > 128)
        {
            vRUDD = vRUDD + 1;
        }
        if (vRUDD > 255)
        {
            vRUDD = 255;
        }
        else if (vRUDD < 0)
        {
            vRUDD = 0;
        }

        protocol.RUDD = (byte)vRUDD;

        // Once armed, the first stick push past 0.75 forces that channel to 0 or 255 and sets both
        // turn-out bits. Horizontal is tested first, so a diagonal push flips on AIL. StartTurnOut
        // clears the bits after 0.3 s.
        if (readyToTurnOut)
        {
            if (rightJoystick.Horizontal() >= .75)
            {
                protocol.AIL = (byte)(255);
                beingTurnOut = true;
            }
            else if (rightJoystick.Horizontal() <= -.75)
            {
                protocol.AIL = (byte)(0);
                beingTurnOut = true;
            }
            else if (rightJoystick.Vertical() >= .75)
            {
                protocol.ELE = (byte)(255);
                beingTurnOut = true;
            }
            else if (rightJoystick.Vertical() <= -.75)
            {
                protocol.ELE = (byte)(0);
                beingTurnOut = true;
            }
            if (beingTurnOut)
            {
                readyToTurnOut = false;
                protocol.FLAG |= (byte)TURN_OUT;
                protocol.FLAG |= (byte)TURN_OUT2;
                this.StartCoroutine(StartTurnOut());
            }
        }

        // Mode bits are rebuilt from state every frame, so toggling a mode reaches the next packet
        // without extra calls.
        if (noHeadMode)
        {
            protocol.FLAG |= (byte)NO_HEAD;
        }
        else
        {
            protocol.FLAG &= (byte)~NO_HEAD;
        }

        if (oneKeyReturn)
        {
            protocol.FLAG |= (byte)RETURN_BACK;
        }
        else
        {
            protocol.FLAG &= (byte)~RETURN_BACK;
        }


        // Pausing while in drawing mode leaves drawing mode through the same handler as its
        // button.
        if (pause && drawingMode)
        {
            OnDrawingModeButtonClick(drawingButton);
        }

        if (dataClient != null)
        {
            dataClient.pause = pause;
        }

    }

    /// <summary>
    /// Time accumulators for packet sending and for the no-head beep.
    /// </summary>
    float cost = 0;
    float costAudio = 0;
    /// <summary>
    /// Sends the packet when at least duration has passed. BitConverter gives "66-80" for bytes
    /// 0x66,0x80, and the join turns it into "66 80". The timer resets even when nothing is sent
    /// because the device is disconnected, paused or unverified.
    /// </summary>
    void FixedUpdate()
    {
        cost += Time.fixedDeltaTime;
        if (cost >= duration)
        {
            cost = 0;
            Debug.Log(protocol.ToString());
            if (remoteDevice != null && remoteDevice.isConnected && !pause)
            {
                string[] strArray = BitConverter.ToString(protocol.data).Split(new char[] { '-' });
                if (JLRemoteDevice.isVerified)
                {
                    dataClient.Send(string.Join(" ", strArray));
                }
            }
        }

        // costAudio keeps growing while no-head is off, so the first beep comes right after the
        // mode is turned on, then roughly every second.
        costAudio += Time.fixedDeltaTime;
        if (noHeadMode && costAudio >= 1)
        {
            costAudio = 0;
            AudioManager.Instance.PlayTurn();
        }
    }
    /// <summary>
    /// readyToTurnOut means the flip is armed by the button; beingTurnOut covers the 0.3 s pulse
    /// after a stick push.
    /// </summary>
    bool readyToTurnOut = false;
    bool beingTurnOut = false;
    /// <summary>
    /// Ends the flip pulse: clears both turn-out bits, lets Update compute AIL and ELE again, and
    /// resets the button sprite.
    /// </summary>
    IEnumerator StartTurnOut()
    {
        yield return new WaitForSeconds(.3f);
        protocol.FLAG &= (byte)~TURN_OUT;
        protocol.FLAG &= (byte)~TURN_OUT2;
        beingTurnOut = false;
        turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
    }

    /// <summary>
    /// Holds one FLAG bit for a second and then clears it. After a CORRECTION pulse it also turns
    /// off the gyroscope indicator.
    /// </summary>
    IEnumerator AddFlag(int flag)
    {
        protocol.FLAG |= (byte)flag;
        yield return new WaitForSeconds(1f);
        protocol.FLAG &= (byte)~flag;
        if (flag == CORRECTION)
        {
            EnableGyroscope = false;
        }
    }

    /// <summary>
    /// The take-off bit is pulsed only in static height mode; the base handler runs in every mode.
    /// </summary>
    public override void TakeOff()
    {
        base.TakeOff();
        if (StaticHeightMode)
        {
            StartCoroutine(AddFlag(TAKE_OFF));
        }
    }

    public override void Land()
    {
        base.Land();
        if (StaticHeightMode)
        {
            StartCoroutine(AddFlag(LAND));
        }
    }

    /// <summary>
    /// Toggles the armed state, and does nothing while a flip is running. Arming starts a 4 s
    /// timeout; disarming clears the bits and the sprite at once.
    /// </summary>
    public override void TurnOut()
    {
        base.TurnOut();
        if (beingTurnOut)
        {
            return;
        }
        readyToTurnOut = !readyToTurnOut;
        if (readyToTurnOut)
        {
            turnOutButton.GetComponent<Image>().sprite = openTurnOut;
            StartCoroutine(TurnOutReset());
        }
        else
        {
            protocol.FLAG &= (byte)~TURN_OUT;
            protocol.FLAG &= (byte)~TURN_OUT2;

            turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
        }
    }

    /// <summary>
    /// Disarms after 4 s unless a flip has started, so an unused arm does not stay active.
    /// </summary>
    IEnumerator TurnOutReset()
    {
        yield return new WaitForSeconds(4);
        if (!beingTurnOut)
        {
            protocol.FLAG &= (byte)~TURN_OUT;
            protocol.FLAG &= (byte)~TURN_OUT2;
            beingTurnOut = false;
            turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
            readyToTurnOut = false;
        }
    }

    /// <summary>
    /// In static height mode this pulses STOP and also leaves drawing mode, which recenters the
    /// right stick.
    /// </summary>
    public override void Stop()
    {
        base.Stop();
        Debug.Log("Stop");
        if (StaticHeightMode)
        {
            StartCoroutine(AddFlag(STOP));
            if (drawingMode)
            {
                OnDrawingModeButtonClick(drawingButton);
            }
        }
    }

    public void ShowToast(string text)
    {
    }

    public void OnRecordError(int state, string text)
    {
        ShowToast("录像出错");
        Debug.Log("state " + state + " text " + text);
    }

    /// <summary>
    /// With the SD card online the photo is taken on the card and its reply is shown as a toast;
    /// otherwise the device's plain TakePhoto is used.
    /// </summary>
    public override void OnPhotoClick(Button button)
    {
        base.OnPhotoClick(button);
        AudioManager.Instance.PlayerShutter();
        if (remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            remoteDevice.SDCardTakePhoto(delegate (JLMessage msg) {
                if (msg.args[0].Equals(JLCommon.ARGS_TAKE_PHOTO_SUCCESS))
                {
                    ShowToast(I18n.Instance.s("SDCSuc"));
                    GameObject toast = GameObject.Instantiate(toastPrefab);
                    Toast t = toast.GetComponent<Toast>();
                    toast.GetComponentInChildren<Text>().text = I18n.Instance.s("SDCSuc");
                    t.Show(1f);
                    Toast.ShowToast(I18n.Instance.s("SDCSuc"), 1f);
                }
                else
                {
                    ShowToast("错误：" + msg.args[1]);
                    GameObject toast = GameObject.Instantiate(toastPrefab);
                    Toast t = toast.GetComponent<Toast>();
                    toast.GetComponentInChildren<Text>().text = "错误：" + msg.args[1];
                    t.Show(1f);
                }
            });
        }
        else
        {
            remoteDevice.TakePhoto();
        }
    }



    /// <summary>
    /// Every 0.5 s, card recordings advance the shown time locally by 0.5, while other recordings
    /// copy the device's reported time.
    /// </summary>
    IEnumerator RecordingCounter()
    {
        while (recording)
        {
            if (recodingGroup.GetComponent<RecordGroup>().isCardRecord)
            {
                recodingGroup.GetComponent<RecordGroup>().recordingTime += 0.5f;
            }
            else
            {
                recodingGroup.GetComponent<RecordGroup>().recordingTime = remoteDevice.GetRecordingTime();
            }
            yield return new WaitForSeconds(.5f);
        }
    }

    /// <summary>
    /// The card path chooses start or stop from the device's card recording state. Start updates
    /// the UI only on a success reply, but stop resets it whatever the reply. The no-card path
    /// toggles on IsRecording and opens the stream first if needed.
    /// </summary>
    public void VALLATRODeviceRecord(Button button)
    {
        if (remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            recodingGroup.GetComponent<RecordGroup>().isCardRecord = true;
            if (!remoteDevice.sdCardRecordState.Equals(JLCommon.ARGS_IN_RECORDING))
            {
                remoteDevice.SDCardStartRecord(delegate (JLMessage msg) {
                    if (msg.args[0].Equals(JLCommon.ARGS_START_RECORD_SUCCESS))
                    {
                        ShowToast(I18n.Instance.s("SDCardStartRecord"));
                        recording = true;
                        recodingGroup.SetActive(true);
                        recodingGroup.GetComponent<RecordGroup>().StartRecord();
                        StartCoroutine(RecordingCounter());
                    }
                    else
                    {
                        ShowToast("错误: " + msg.args[1]);
                    }

                });
            }
            else
            {
                remoteDevice.SDCardStopRecord(delegate (JLMessage msg) {
                    if (msg.args[0].Equals(JLCommon.ARGS_STOP_RECORD_SUCCESS))
                    {
                        ShowToast(I18n.Instance.s("SDCardStopRecord"));
                    }
                    else
                    {
                        ShowToast("错误: " + msg.args[1]);
                    }
                    recording = false;
                    recodingGroup.GetComponent<RecordGroup>().recordingTime = 0f;
                    recodingGroup.SetActive(false);
                    recodingGroup.GetComponent<RecordGroup>().StopRecord();
                });
            }
        }
        else
        {
            recodingGroup.GetComponent<RecordGroup>().isCardRecord = false;
            if (!remoteDevice.IsRecording)
            {
                if (!rtPlayControl.IsRTStreamOpened)
                {
                    rtPlayControl.StartRTPlay();
                }
                remoteDevice.StartNoCardRecord();
                recording = true;
                ShowToast(I18n.Instance.s("StartRecord"));
                recodingGroup.SetActive(true);
                recodingGroup.GetComponent<RecordGroup>().StartRecord();
                StartCoroutine(RecordingCounter());
            }
            else
            {
                remoteDevice.StopNoCardRecord();
                recording = false;
                recodingGroup.GetComponent<RecordGroup>().recordingTime = 0f;
                ShowToast(I18n.Instance.s("StopRecord"));
                recodingGroup.SetActive(false);
                recodingGroup.GetComponent<RecordGroup>().StopRecord();
            }
        }
    }

    /// <summary>
    /// Devices matched by App.isVALLATRODevice use the card-aware path; others toggle no-card
    /// recording, opening the stream first so there is something to record.
    /// </summary>
    public override void OnRecordClick(Button button)
    {
        base.OnRecordClick(button);
        AudioManager.Instance.PlayTurn();
        if (App.isVALLATRODevice)
        {
            VALLATRODeviceRecord(button);
            return;
        }
        if (!remoteDevice.IsRecording)
        {
            if (!rtPlayControl.IsRTStreamOpened)
            {
                rtPlayControl.StartRTPlay();
            }
            remoteDevice.StartNoCardRecord();
            recording = true;
            ShowToast(I18n.Instance.s("StartRecord"));
            recodingGroup.SetActive(true);
            recodingGroup.GetComponent<RecordGroup>().StartRecord();
            StartCoroutine(RecordingCounter());
        }
        else
        {
            remoteDevice.StopNoCardRecord();
            recording = false;
            ShowToast(I18n.Instance.s("StopRecord"));
            recodingGroup.SetActive(false);
            recodingGroup.GetComponent<RecordGroup>().StopRecord();
        }
    }

    /// <summary>
    /// Toggles the live stream and shows a sprite matching the new state.
    /// </summary>
    public override void OnPreviewClick(Button button)
    {
        base.OnPreviewClick(button);
        if (rtPlayControl.IsRTStreamOpened)
        {
            rtPlayControl.StopRTPlay();
            button.GetComponent<Image>().sprite = closePreviewSprite;
        }
        else
        {
            rtPlayControl.StartRTPlay();
            button.GetComponent<Image>().sprite = openPreviewSprite;
        }
    }

    /// <summary>
    /// GetComponentsInChildren also returns a component on com's own object, so that one is
    /// skipped. Returns the first other match, or null when only com's object has one.
    /// </summary>
    public T GetComponentInChild<T>(Component com) where T : Component
    {
        T[] childs = com.GetComponentsInChildren<T>();
        foreach (T child in childs)
        {
            if (child.gameObject != com.gameObject)
            {
                return child;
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
        rtPlayControl.reverse = !rtPlayControl.reverse;
    }

    /// <summary>
    /// Entering VR hides the controls by clicking the show/hide button when its label reads "On",
    /// then locks it; leaving VR clicks it again when the label reads "Off" and unlocks it.
    /// </summary>
    public override void OnVRButtonClick(Button button)
    {
        Debug.Log("OnVRButtonClick");
        rtPlayControl.VRMode = !rtPlayControl.VRMode;
        vrMode = rtPlayControl.VRMode;
        if (vrMode)
        {
            if (showHideButton.GetComponentInChildren<Text>().text.Equals("On"))
            {
                showHideButton.onClick.Invoke();
                showHideButton.interactable = false;
            }
        }
        if (!vrMode)
        {
            if (showHideButton.GetComponentInChildren<Text>().text.Equals("Off"))
            {
                showHideButton.onClick.Invoke();
                showHideButton.interactable = true;
            }
        }
    }

    public override void OnNoHeadButtonClick(Button button)
    {
        Debug.Log("nohead");
        noHeadMode = !noHeadMode;
    }

    /// <summary>
    /// Starts a calibration pulse only when none is shown as running; AddFlag clears the indicator
    /// when the pulse ends.
    /// </summary>
    public override void OnGyroscopeButtonClick(Button button)
    {
        if (!EnableGyroscope)
        {
            EnableGyroscope = true;
            StartCoroutine(AddFlag(CORRECTION));
        }
    }

    /// <summary>
    /// Cycles 0, 1, 2 and back to 0 through the speedValues entries.
    /// </summary>
    public override void OnSpeedButtonClick(Button button)
    {
        speedIndex = (speedIndex + 1) % speedValues.Length;
    }

    /// <summary>
    /// Switches between VGA and 720P; UpdateChanged applies the new size to the stream.
    /// </summary>
    public override void OnSizeModeButtonClick(Button button)
    {
        if (rtPlayControl.SizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA))
        {
            rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_720P;
        }
        else
        {
            rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_VGA;
        }

        rtPlayControl.UpdateChanged();
    }

    /// <summary>
    /// Entering drawing mode stops the direction sticks from taking touches and hides them unless
    /// the debug view is on. Leaving it recenters the right stick and clears and hides the path and
    /// drone.
    /// </summary>
    public override void OnDrawingModeButtonClick(Button button)
    {
        drawingMode = !drawingMode;
        if (drawingMode)
        {
            if (!App.showDebugView)
            {
                dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 0;
            }
            dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = false;
            uiLineRenderer.gameObject.SetActive(true);
            littleDrone.gameObject.SetActive(true);
            button.GetComponent<Image>().sprite = openDrawingSprite;
        }
        else
        {
            if (!App.showDebugView)
            {
                dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 1;
            }
            dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
            rightJoystick.InputVector = new Vector2(0, 0);
            uiLineRenderer.Reset();
            littleDrone.GetComponent<MoveOnPath>().Hide();
            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);
            button.GetComponent<Image>().sprite = closeDrawingSprite;
        }
    }

    /// <summary>
    /// Previous path point; zero marks that no point has been seen since the move started.
    /// </summary>
    Vector2 prePoint = Vector2.zero;
    void OnPathMoveStarted()
    {
        prePoint = Vector2.zero;
    }

    /// <summary>
    /// The first update only records the point. Later ones steer along the step: from (10,10) to
    /// (13,14) the step (3,4) normalizes to (0.6,0.8), and scaled by 0.4 gives (0.24,0.32).
    /// </summary>
    void OnPathMoveUpdated(Vector2 point)
    {
        if (prePoint == Vector2.zero)
        {
            prePoint = point;
            return;
        }
        Vector2 direction = point - prePoint;
        direction = direction.normalized;

        rightJoystick.InputVector = direction * drawModeDirectionScale;
        prePoint = point;
    }

    void OnPathMoveEnded()
    {
        rightJoystick.InputVector = new Vector2(0, 0);
    }


    /// <summary>
    /// Toggles listening; starting it also shows the speech hint for 4 s through RunAction.
    /// </summary>
    public override void OnVoiceButtonClick(Button button)
    {
        if (pocketSphinx.isRecognizing)
        {
            pocketSphinx.Stop();
            button.GetComponent<Image>().sprite = openSpeechSprite;
        }
        else
        {
            pocketSphinx.StartListening();
            button.GetComponent<Image>().sprite = closeSpeechSprite;
            RunAction(delegate {
                speechText.gameObject.SetActive(true);
            }, delegate {
                speechText.gameObject.SetActive(false);
            }, 4f);
        }
    }

    public override void OnReturnBackButtonClick(Button button)
    {
        oneKeyReturn = !oneKeyReturn;

    }

    /// <summary>
    /// The mode setters skip joystick changes while controls are hidden, so showing the controls
    /// again restores the vertical spring-back and centered throttle in static height mode.
    /// </summary>
    public override void OnControlWrapperHide(bool isHide)
    {
        base.OnControlWrapperHide(isHide);
        if (!isHide)
        {
            if (StaticHeightMode)
            {
                leftJoystick.bounceVertical = true;
                leftJoystick.InputVector = new Vector2(0, 0);
            }
        }
    }
}
