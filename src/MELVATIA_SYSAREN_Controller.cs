/*
 * Turns touch, tilt, voice and drawn-path input into a stick-and-flag packet for the drone and
 * sends it over a socket at a fixed interval, while also driving live video, photos and
 * recordings. Every frame, Update maps both joysticks, the trim seekbars and the speed level into
 * the AIL, ELE, THR and RUDD bytes and the FLAG bits of the shared SYSAREN_Protocol instance.
 * FixedUpdate then serializes that packet as spaced hex and sends it once the device is connected
 * and verified. Mode properties write through to the FYDUIState singleton and swap button sprites,
 * so Start must assign uiState before any of them is used. Short-lived commands are coroutines
 * that set a flag or stick value and clear it after a delay. Voice results and path following
 * write the joysticks' InputVector, so they reach the drone through the same Update mapping.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MELVATIA_SYSAREN_Controller : ProtocolController
{
    /// <summary>
    /// Seconds between packets in FixedUpdate; it is also copied to dataClient.duration every
    /// frame.
    /// </summary>
    public float duration = 0.03f;
    /// <summary>
    /// Stick units added per trim step of the AIL and ELE seekbars; RUDD trim uses a fixed 2 per
    /// step instead.
    /// </summary>
    public int perParameters = 4;
    /// <summary>
    /// Fraction of the 0–255 stick range that AIL and ELE may use, indexed by speedIndex; 0.8 gives
    /// 26..230 around the 128 center.
    /// </summary>
    public float[] speedValues = new float[] { 0.8f, 0.9f, 1f };
    /// <summary>
    /// Same as speedValues but for the yaw channel; 0.2 at speed 0 gives 103..153.
    /// </summary>
    public float[] rotateValues = new float[] { 0.2f, 0.3f, 1f };
    /// <summary>
    /// Length of the right-stick vector produced while following a drawn path.
    /// </summary>
    public float drawModeDirectionScale = 0.4f;

    public JLRemoteDevice remoteDevice;
    public JLRTPlayControl rtPlayControl;
    public Joystick leftJoystick;
    public Joystick rightJoystick;

    public GameObject toastPrefab;

    /// <summary>
    /// Anchored positions that Start swaps between the gas and direction groups according to
    /// rightHandMode; the Vector3's z is dropped when it is assigned to anchoredPosition.
    /// </summary>
    public Vector2 leftJoystickPostion;
    public Vector3 rightJoystickPostion;

    public bool isButterfly;

    /// <summary>
    /// Makes sure the device-occupied dialog and its quit listener are added only once.
    /// </summary>
    private bool dialogShown;

    public static string PREF_SPEED_INDEX = "jl_pref_speed_index";

    /// <summary>
    /// FLAG bits: shifting 0x01 gives TAKE_OFF 2, LAND 4, STOP 8, RETURN_BACK 16, NO_HEAD 32,
    /// TURN_OUT 64 and CORRECTION 128. Each fits the single FLAG byte, is set with |= and is
    /// cleared with &amp;= ~bit.
    /// </summary>
    private static int NULL_START = 0x01;

    private static int TAKE_OFF = NULL_START << 1;
    private static int LAND = NULL_START << 2;
    private static int STOP = NULL_START << 3;
    private static int RETURN_BACK = NULL_START << 4;
    private static int NO_HEAD = NULL_START << 5;
    private static int TURN_OUT = NULL_START << 6;
    private static int CORRECTION = NULL_START << 7;

    private FYDUIState uiState;

    public GameObject recodingGroup;

    /// <summary>
    /// Shared packet whose fields Update writes and FixedUpdate sends.
    /// </summary>
    private SYSAREN_Protocol protocol;
    private PocketSphinx pocketSphinx;
    /// <summary>
    /// Last partial voice result, lowercased; a final result is acted on only when it equals this
    /// value.
    /// </summary>
    private string sphinxResult;
    /// <summary>
    /// beginRotate is true during the 0.4 s full-yaw burst; readyRotate records that a burst has
    /// already started since the yaw value last sat in the 123–131 band.
    /// </summary>
    private bool beginRotate;
    private bool readyRotate;

    /// <summary>
    /// Stored in uiState; the setter also labels the speed button, and only indexes 0..2 change the
    /// label.
    /// </summary>
    public int speedIndex
    {
        get
        {
            return uiState.speedIndex;
        }
        set
        {
            uiState.speedIndex = value;
            if (speedIndex == 0)
            {
                speedButton.GetComponentInChildren<Text>().text = "30%";
            }
            else if (speedIndex == 1)
            {
                speedButton.GetComponentInChildren<Text>().text = "60%";
            }
            else if (speedIndex == 2)
            {
                speedButton.GetComponentInChildren<Text>().text = "100%";
            }
        }
    }

    /// <summary>
    /// Read from PlayerPrefs on every access; a missing key returns 0, so the controls count as
    /// shown. While they are hidden, the mode setters leave the joysticks untouched.
    /// </summary>
    private bool isControlHide
    {
        get
        {
            return PlayerPrefs.GetInt("hide_control") == 1;
        }
    }

    /// <summary>
    /// Writes through to uiState and swaps the button sprite. Update turns this value into the
    /// NO_HEAD bit, and FixedUpdate plays a tick about once a second while it is on.
    /// </summary>
    private bool noHeadMode
    {
        get
        {
            return uiState.noHeadMode;
        }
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
    /// True while gyro calibration runs; AddFlag(CORRECTION) turns it off after one second, and
    /// taps on the button are ignored until then.
    /// </summary>
    private bool EnableGyroscope
    {
        get
        { return uiState.enableGyroscope; }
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

    /// <summary>
    /// Drives the RETURN_BACK bit in Update; the sprite change is skipped when returnButton is not
    /// assigned.
    /// </summary>
    private bool oneKeyReturn
    {
        get
        { return uiState.oneKeyReturn; }
        set
        {
            uiState.oneKeyReturn = value;
            if (returnButton == null)
            {
                return;
            }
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
    /// Altitude-hold mode: the take-off, land, stop and voice buttons are shown only in this mode.
    /// The left stick then springs back to center (0,0), so THR rests at 128. Otherwise it stays
    /// where it was released and is set to the bottom (0,-1), which gives THR 0.
    /// </summary>
    public bool StaticHeightMode
    {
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
                    leftJoystick.InputVector = new Vector2(0, -1);
                }
                // Leaving altitude-hold switches voice recognition off through the button handler,
                // so the button sprite follows.
                if (pocketSphinx != null && pocketSphinx.isRecognizing)
                {
                    OnVoiceButtonClick(voiceButton);
                }
            }
            // Runs one Update immediately, so the protocol bytes reflect the new stick state
            // before the next frame.
            Update();
        }
    }

    /// <summary>
    /// Tilt steering: the right stick is made untouchable and Update feeds the accelerometer's x
    /// and y into it; turning the mode off recenters the stick.
    /// </summary>
    public bool GravityMode
    {
        get
        {
            return uiState.gravityMode;
        }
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

    /// <summary>
    /// Registers the device, stream and UI listeners, restores saved modes and trims from
    /// FYDUIState, and lays out the controls for the chosen hand. It also resumes the recording UI
    /// if the device is already recording.
    /// </summary>
    void Start()
    {

        Umeng.GA.StartLevel("VGA模式");
        remoteDevice = JLRemoteDevice.GetInstance();

        protocol = SYSAREN_Protocol.Instance;
        Debug.Log("persistentDataPath " + Application.persistentDataPath);
        Debug.Log(System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
        remoteDevice.onTakePhoto.AddListener(takePhotoListener = () =>
        {
            GameObject toastObject = Instantiate(toastPrefab);
            Toast toast = toastObject.GetComponent<Toast>();
            toastObject.GetComponentInChildren<Text>().text = I18n.Instance.s("takephotoSuccess");
            toast.Show(1f);
            Toast.ShowToast(I18n.Instance.s("takephotoSuccess"), 1f);
        });

         recodingGroup.SetActive(false);

        // If the device is already connected when the scene loads, the data socket is opened here;
        // otherwise the onConnect listener opens it.
        if (remoteDevice.isConnected)
        {
            dataClient.InitSocket();
        }

        remoteDevice.onConnect.AddListener(connectListener = () =>
        {
            // On every connect, the SD card state is requested before the data socket is opened.
            remoteDevice.GetSDCardState((JLMessage msg) =>
            {

            });
            dataClient.InitSocket();
        });

        remoteDevice.onError.AddListener(errorListener = (error) =>
        {
            Debug.Log("Jie Li client onError: " + error);
        });

        remoteDevice.onReceive.AddListener(receiveListener = (JLMessage msg) =>
        {
            // SD card messages map args[0] to an online toast, an offline toast, or, for any other
            // value, an error toast.
            if (msg.name.Equals(JLCommon.CMD_SDCARD_STATE))
            {
                if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_ONLINE))
                {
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
                // When another phone holds the device, the dialog is shown once, and choosing any
                // of its buttons quits the app.
                if (msg.args[0].Equals(JLCommon.ARGS_DEVICE_HAS_TAKEN) && !dialogShown)
                {
                    dialogShown = true;
                    GetComponent<NativeHelper>().onClickIndex.AddListener((index) => {
                        Application.Quit();
                     });
                    GetComponent<NativeHelper>().ShowDialog(string.Empty, "设备被其他人占用", "退出", null);
                }
            }
        });

        // A failed verification shows a dialog whose button quits the app; FixedUpdate sends
        // nothing until JLRemoteDevice.isVerified is true.
        remoteDevice.onVerifyDevcie.AddListener(verifyListener = (isVerified) =>
        {
            Debug.Log("验证回调");
            if (!isVerified)
            {
                NotificationCenter.Instance.Post("RtMessage", "验证失败");
                GetComponent<NativeHelper>().onClickIndex.AddListener((index) => {
                        Application.Quit();
                });
                GetComponent<NativeHelper>().ShowDialog(I18n.Instance.s("Error"), I18n.Instance.s("UnknownDevice"), I18n.Instance.s("Close"), null);
            }
            else
            {
                NotificationCenter.Instance.Post("RtMessage", "验证成功");
            }
        });

        // When the stream opens, the size button is hidden if HD is not supported. Otherwise its
        // label names the mode a tap switches to, for example "720" while the stream is in VGA.
        rtPlayControl.onRTStreamOpened.AddListener(() =>
        {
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

        // On a connection error, if App.isJLWifi says the phone is still on the drone's WiFi, the
        // client is recreated and the current control scene is loaded again.
        remoteDevice.onError.AddListener(reconnectListener = (string msg) =>
        {
            ShowToast("请靠近飞行器 " + msg);
            NativeHelper nativeHelper = GetComponent<NativeHelper>();
            string ssid = nativeHelper.GetWifiSSID();
            if (App.isJLWifi(ssid))
            {
                Debug.Log("Error 重新连接");
                remoteDevice.CreateClient();
                Application.LoadLevel(Application.loadedLevelName);
            }
        });

        // Removing the observer before adding it keeps a single "RtMessage" observer when this
        // scene loads again.
        NotificationCenter.Instance.RemoveObserver("RtMessage");
        NotificationCenter.Instance.AddObserver("RtMessage", (name, msg) =>
        {
            ShowToast((string)msg);
        });

        // uiState must be set before the mode setters below, which write to it; assigning each
        // mode to itself reapplies its sprite and joystick state.
        uiState = FYDUIState.Instance;
        StaticHeightMode = uiState.staticHeightMode;
        GravityMode = uiState.gravityMode;
        noHeadMode = uiState.noHeadMode;
        oneKeyReturn = uiState.oneKeyReturn;

        // Speed always starts at the lowest level on entry, whatever value was saved.
        uiState.speedIndex = 0;

        beingTurnOut = false;
        readyToTurnOut = false;

        beginRotate = false;
        readyRotate = false;

        speedIndex = uiState.speedIndex;

        // Right-hand mode swaps the gas and direction groups and mirrors the ELE seekbar
        // horizontally; the left-hand branch keeps the seekbar's position.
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

        // Trims are restored only when auto-save is on; otherwise the seekbars keep their
        // defaults.
        if (uiState.autoSaveParamters)
        {
            ELESeekbar.CurrentValue = uiState.ELESeekbarValue;
            AILSeekbar.CurrentValue = uiState.AILSeekbarValue;
            RUDDSeekbar.CurrentValue = uiState.RUDDSeekbarValue;
        }

        // Each trim change is saved to uiState. One sound marks the center and both ends (0 or
        // ±maxValue), and another marks every other step.
        ELESeekbar.onValueChanged.AddListener((int value) =>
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

        AILSeekbar.onValueChanged.AddListener((int value) =>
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

        RUDDSeekbar.onValueChanged.AddListener((int value) =>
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

        // These path-follow callbacks steer the right stick while a drawn path is being flown.
        littleDrone.GetComponent<MoveOnPath>().onMoveStarted.AddListener(OnPathMoveStarted);
        littleDrone.GetComponent<MoveOnPath>().onMoveUpdate.AddListener(OnPathMoveUpdated);
        littleDrone.GetComponent<MoveOnPath>().onMoveEnded.AddListener(OnPathMoveEnded);

        // rightAreaDraw is true when the direction stick is on the right, which is whenever
        // right-hand mode is off.
        if (uiState.rightHandMode)
        {
            uiLineRenderer.rightAreaDraw = false;
        }
        else
        {
            uiLineRenderer.rightAreaDraw = true;
        }

        // Unless drawing mode is already on, the path line and the drone marker are hidden.
        if (!drawingMode)
        {
            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);
        }

        SetupPocketSphinx();
        GetComponent<NativeHelper>().onNetWorkStateChanged.AddListener(OnNetworkStateChanged);

        // Entering while the device is recording resumes the timer from the device's own recording
        // time.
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
    /// Picks the Chinese model for the ZH_CN locale and the English model otherwise, then
    /// subscribes to partial and final results.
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
    /// Each partial hypothesis is stored lowercased, and the recognizer is stopped and restarted;
    /// OnSphinxResult acts only on a final result that matches it.
    /// </summary>
    public void OnSphinxParticalResult(string result)
    {
        sphinxResult = result.ToLower();
        pocketSphinx.Stop();
        pocketSphinx.StartListening();
    }
    /// <summary>
    /// Matches keywords in order, and the first hit wins: take-off, land, stop, then climb,
    /// descend, forward, left, backward and right, with each Chinese phrase paired with an English
    /// word. Take-off, land and stop go through the same handlers as the buttons, so they send
    /// flags only in altitude-hold.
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
                // Climb and descend push the left stick fully up or down for 0.5 s and then center
                // it; the movement commands below push the right stick for 2 s.
                RunAction(() =>
                {
                    leftJoystick.InputVector = new Vector2(0, 1);
                }, () =>
                {
                    leftJoystick.InputVector = new Vector2(0, 0);
                }, 0.5f);
            }
            else if (result.Contains("低一点") || result.Contains("lower"))
            {
                RunAction(() =>
                {
                    leftJoystick.InputVector = new Vector2(0, -1);
                }, () =>
                {
                    leftJoystick.InputVector = new Vector2(0, 0);
                }, 0.5f);
            }
            else if (result.Contains("向前") || result.Contains("forward"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(0, 1);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2f);
            }
            else if (result.Contains("向左") || result.Contains("left"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(-1, 0);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2f);
            }
            else if (result.Contains("向后") || result.Contains("backward"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(0, -1);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2f);
            }
            else if (result.Contains("向右") || result.Contains("right"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(1, 0);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2f);
            }
        }
        // Cleared after every final result, so a later final result needs a fresh matching
        // partial.
        sphinxResult = string.Empty;
    }

    /// <summary>
    /// Runs action1, waits waitBetween seconds, then runs action2. If the coroutine stops in
    /// between, for example because the object is disabled, action2 never runs and the stick stays
    /// deflected.
    /// </summary>
    IEnumerator RunActionImpl(System.Action action1, System.Action action2, float waitBetween)
    {
        action1();
        yield return new WaitForSeconds(waitBetween);
        action2();
    }

    private void RunAction(System.Action action1, System.Action action2, float waitBetween)
    {
        StartCoroutine(RunActionImpl(action1, action2, waitBetween));
    }

    /// <summary>
    /// Saves the UI state and detaches the voice handlers, so the singleton recognizer no longer
    /// calls into this object after it is disabled.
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
    /// Losing focus stops the live stream and any phone-side recording; regaining focus restarts
    /// the stream but not the recording.
    /// </summary>
    private void OnApplicationFocus(bool focus)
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

    void Update()
    {
        if (GravityMode)
        {
            float x = Input.acceleration.x;
            float y = Input.acceleration.y;
            float z = Input.acceleration.z;
            Debug.Log("x: " + x + " y: " + y + " z: " + z);
            rightJoystick.InputVector = new Vector2(x, y);
        }

        // During a flip, the forced AIL or ELE value set by the flip branch below is kept instead
        // of being recomputed.
        if (!beingTurnOut)
        {
            // Range around 128 for the current speed level. Voice control narrows it to 77..179
            // and drawing mode to 96..160, and drawing mode takes precedence because it is checked
            // last.
            int min = 128 - (int)(128 * speedValues[speedIndex]);
            int max = 128 + (int)(128 * speedValues[speedIndex]);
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

            // Maps the stick's -1..1 to min..max: at speed 0 (26..230), a centered stick gives
            // 0.5*204+26 = 128, and full right gives 230.
            int aileron = (int)(((rightJoystick.Horizontal() + 1) / 2) * (max - min) + min);
            int elevator = (int)(((rightJoystick.Vertical() + 1) / 2) * (max - min) + min);

            // Adds the trim, then offsets the result: AILSeekbarValue 2 adds 8, giving 136, and
            // any value off center is pushed one further out, to 137. The result is clamped to
            // 0..255 before the byte cast.
            aileron += uiState.AILSeekbarValue * perParameters;
            if (aileron < 128)
            {
                aileron--;
            }
            if (aileron > 128)
            {
                aileron++;
            }
            if (aileron > 255)
                aileron = 255;
            else if (aileron < 0)
                aileron = 0;

            elevator += uiState.ELESeekbarValue * perParameters;
            if (elevator < 128)
            {
                elevator--;
            }
            if (elevator > 128)
            {
                elevator++;
            }
            if (elevator > 255)
                elevator = 255;
            else if (elevator < 0)
                elevator = 0;

            protocol.AIL = (byte)aileron;
            protocol.ELE = (byte)elevator;
        }

        // Yaw range per speed level: rotateValues[0] = 0.2 gives 103..153.
        int minRotate = 128 - (int)(128 * rotateValues[speedIndex]);
        int maxRotate = 128 + (int)(128 * rotateValues[speedIndex]);
        Debug.Log("rotateValues [speedIndex]" + rotateValues[speedIndex]);

        Debug.Log("mino = " + minRotate + "maxo = " + maxRotate);

        // Throttle uses the full range without speed scaling: a stick at -1 gives 0, and a
        // centered stick gives 128.
        protocol.THR = (byte)Mathf.Clamp((int)(((leftJoystick.Vertical() + 1) / 2) * 256), 0, 255);

        // For example, at speed 0 a left-stick x of 0.3 gives 0.65*50+103 = 135, which counts as
        // clockwise.
        int rudder = (int)(((leftJoystick.Horizontal() + 1) / 2) * (maxRotate - minRotate) + minRotate);

        Debug.Log("RUDDsss = " + rudder);

        bool isCW = false;

        if ( rudder > 128)
        {
            isCW = true;
        }

        // Within 123..131 the yaw counts as centered and both burst flags are reset, which re-arms
        // the burst.
        if ( rudder >= 123 && rudder <= 131)
        {
            readyRotate = false;
            beginRotate = false;
        }

        // When armed, any yaw value other than exactly 128 starts a 0.4 s burst at full yaw;
        // readyRotate then blocks another burst until the flags are reset.
        if (!beginRotate && rudder != 128 && !readyRotate)
        {
            readyRotate = true;
            StartCoroutine(StartRotate());
        }

        // Small clockwise deflections are raised by 12 and capped at 150, and small anticlockwise
        // ones are lowered by 12 with a floor of 104; for example, 135 becomes 147.
        if (rudder <= 150 && rudder > 128)
        {
            rudder = rudder + 12;
            if (rudder >= 150)
            {
                rudder = 150;
            }
        }

        if (rudder < 128 && rudder >= 104)
        {
            rudder = rudder - 12;
            if (rudder <= 104)
            {
                rudder = 104;
            }
        }

        // RUDD trim adds 2 per step, followed by the same one-step push away from 128 and the same
        // 0..255 clamp as AIL; 147 with no trim becomes 148.
        rudder += uiState.RUDDSeekbarValue * 2;
        if (rudder < 128)
        {
            rudder --;
        }
        if (rudder > 128)
        {
            rudder ++;
        }
        if (rudder > 255)
            rudder = 255;
        else if (rudder < 0)
            rudder = 0;

        // During a burst, the full-scale value for the stick's direction replaces the computed
        // one.
        if (beginRotate)
        {
            if (isCW)
            {
                protocol.RUDD = 255;
            }
            else
            {
                protocol.RUDD = 0;
            }
        }
        else
        {
            protocol.RUDD = (byte)rudder;
        }

        Debug.Log("RUDD = " + protocol.RUDD);

        // While a flip is armed, the TURN_OUT bit is held. The first right-stick axis past ±0.75,
        // with horizontal checked first, forces AIL or ELE to 0 or 255, disarms the flip and
        // starts StartTurnOut, which clears the bit 0.3 s later.
        if (readyToTurnOut)
        {
            if (rightJoystick.Horizontal() >= 0.75f)
            {
                protocol.AIL = 255;
                beingTurnOut = true;
            }
            else if (rightJoystick.Horizontal() <= -0.75f)
            {
                protocol.AIL = 0;
                beingTurnOut = true;
            }
            else if (rightJoystick.Vertical() >= 0.75f)
            {
                protocol.ELE = 255;
                beingTurnOut = true;
            }
            else if (rightJoystick.Vertical() <= -0.75f)
            {
                protocol.ELE = 0;
                beingTurnOut = true;
            }

            protocol.FLAG |= (byte)TURN_OUT;

            if (beingTurnOut)
            {
                readyToTurnOut = false;
                StartCoroutine(StartTurnOut());
            }
        }
        else if (!beingTurnOut)
        {
            protocol.FLAG &= (byte)~TURN_OUT;
        }

        // The NO_HEAD and RETURN_BACK bits are rewritten from their modes every frame.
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

        // Pausing leaves drawing mode through its button handler, so the path stops steering.
        if (pause && drawingMode)
        {
            OnDrawingModeButtonClick(drawingButton);
        }

        // Keeps the data client's pause state and send interval in step with this controller.
        if (dataClient != null)
        {
            dataClient.pause = pause;
            dataClient.duration = duration;
        }
    }

    /// <summary>
    /// Holds beginRotate for 0.4 s; meanwhile Update sends full RUDD in the stick's direction.
    /// </summary>
    IEnumerator StartRotate()
    {
        beginRotate = true;
        yield return new WaitForSeconds(0.4f);
        beginRotate = false;
    }

    /// <summary>
    /// cost and costAudio accumulate fixed-step time for the packet interval and the headless-mode
    /// tick.
    /// </summary>
    float cost;
    float costAudio;

    /// <summary>
    /// readyToTurnOut means a flip is armed; beingTurnOut is true from the flip trigger until
    /// StartTurnOut clears it. recording tracks any active recording and ends RecordingCounter's
    /// loop when it turns false.
    /// </summary>
    bool readyToTurnOut;
    bool beingTurnOut;
    bool recording;

    /// <summary>
    /// With duration 0.03 and a 0.02 s fixed step, cost reaches 0.04 on the second step, so a
    /// packet goes out every other step; cost then resets to 0, and the overshoot is dropped.
    /// </summary>
    void FixedUpdate()
    {
        cost += Time.fixedDeltaTime;
        if (cost >= duration)
        {
            cost = 0;
            if (remoteDevice != null && remoteDevice.isConnected && !pause)
            {
                // BitConverter.ToString yields hex pairs joined by dashes, such as "0A-FF", which
                // are sent here as "0A FF".
                string[] ss = System.BitConverter.ToString(protocol.data).Split(new char[] {'-'});
                if (JLRemoteDevice.isVerified)
                {
                    dataClient.Send(string.Join(" ", ss));
                }
            }
        }

        costAudio += Time.fixedDeltaTime;
        // While headless mode is on, a turn sound plays once costAudio reaches one second.
        if (noHeadMode && costAudio >= 1)
        {
            costAudio = 0;
            AudioManager.Instance.PlayTurn();
        }
    }

    /// <summary>
    /// Ends a flip by clearing the bit and beingTurnOut and resetting the button sprite, so a new
    /// flip can be armed.
    /// </summary>
    IEnumerator StartTurnOut()
    {
        yield return new WaitForSeconds(0.3f);
        protocol.FLAG &= (byte)~TURN_OUT;
        beingTurnOut = false;
        turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
    }

    /// <summary>
    /// Pulses a FLAG bit for one second; if two pulses of the same bit overlap, the bit is cleared
    /// when the first one ends.
    /// </summary>
    IEnumerator AddFlag(int flag)
    {
        protocol.FLAG |= (byte)flag;
        yield return new WaitForSeconds(1);
        protocol.FLAG &= (byte)~flag;
        if (flag == CORRECTION)
        {
            EnableGyroscope = false;
        }
    }

    /// <summary>
    /// The base call always runs, but the TAKE_OFF flag is pulsed only in altitude-hold.
    /// </summary>
    public override void TakeOff()
    {
        base.TakeOff();
        if (StaticHeightMode)
        {
            StartCoroutine(AddFlag(TAKE_OFF));
        }
    }

    /// <summary>
    /// As with TakeOff, the LAND flag is pulsed only in altitude-hold.
    /// </summary>
    public override void Land()
    {
        base.Land();
        if (StaticHeightMode)
        {
            StartCoroutine(AddFlag(LAND));
        }
    }

    /// <summary>
    /// Toggles the flip arm and is ignored while a flip is running; Update performs the flip
    /// itself.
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
        }
        else
        {
            turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
        }
    }

    /// <summary>
    /// In altitude-hold, stop pulses the STOP flag and also leaves drawing mode.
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
    /// Plays the shutter sound, then takes the photo on the card when it is online and reports
    /// either success or the error text in args[1]. Otherwise it asks the device for a phone-side
    /// photo, whose success toast comes from onTakePhoto.
    /// </summary>
    public override void OnPhotoClick(Button button)
    {
        base.OnPhotoClick(button);
        AudioManager.Instance.PlayerShutter();
        if (remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            remoteDevice.SDCardTakePhoto((JLMessage msg) =>
            {
                if (msg.args[0].Equals(JLCommon.ARGS_TAKE_PHOTO_SUCCESS))
                {
                    ShowToast(I18n.Instance.s("SDCSuc"));
                    GameObject toastObject = Instantiate(toastPrefab);
                    Toast toast = toastObject.GetComponent<Toast>();
                    toastObject.GetComponentInChildren<Text>().text = I18n.Instance.s("SDCSuc");
                    toast.Show(1f);
                    Toast.ShowToast(I18n.Instance.s("SDCSuc"), 1f);
                }
                else
                {
                    ShowToast("错误：" + msg.args[1]);
                    GameObject toastObject = Instantiate(toastPrefab);
                    Toast toast = toastObject.GetComponent<Toast>();
                    toastObject.GetComponentInChildren<Text>().text = "错误：" + msg.args[1];
                    toast.Show(1f);
                }
            });
        }
        else
        {
            remoteDevice.TakePhoto();
        }
    }

    /// <summary>
    /// Every 0.5 s while recording: card recordings count time locally, and phone recordings read
    /// the device's time.
    /// </summary>
    private IEnumerator RecordingCounter()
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
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// With the card online, toggles card recording according to the card's recording state.
    /// Otherwise it toggles phone-side recording, opening the live stream first if it is closed.
    /// </summary>
    public void VALLATRODeviceRecord(Button button)
    {
        if (remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            recodingGroup.GetComponent<RecordGroup>().isCardRecord = true;
            if (!remoteDevice.sdCardRecordState.Equals(JLCommon.ARGS_IN_RECORDING))
            {
                remoteDevice.SDCardStartRecord((JLMessage msg) =>
                {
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
                recodingGroup.GetComponent<RecordGroup>().isCardRecord = false;
                remoteDevice.SDCardStopRecord((JLMessage msg) =>
                {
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
    /// Only VALLATRO devices record through this controller; other devices only get the click sound.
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

    }

    /// <summary>
    /// Toggles the live stream and the button sprite according to the stream's current state.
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
    /// GetComponentsInChildren also returns com's own object, which is skipped, so the first match
    /// on a descendant is returned, or null when there is none.
    /// </summary>
    public T GetComponentInChild<T>(Component com) where T : Component
    {
        var coms = com.GetComponentsInChildren<T>();

        foreach (var c in coms)
        {
            if (c.gameObject != com.gameObject)
            {
                return c;
            }
        }

        return null;
    }

    /*
  * Button forces
  */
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
    /// Entering VR hides the controls by pressing the show/hide button if its label reads "On",
    /// then locks that button; leaving VR presses it again when it reads "Off" and unlocks it.
    /// </summary>
    public override void OnVRButtonClick(Button button)
    {
        Debug.Log("OnVRButtonClick");
        rtPlayControl.VRMode = !rtPlayControl.VRMode;
        vrMode = rtPlayControl.VRMode;

        if (vrMode && showHideButton.GetComponentInChildren<Text>().text.Equals("On"))
        {
            showHideButton.onClick.Invoke();
            showHideButton.interactable = false;
        }
        if (!vrMode && showHideButton.GetComponentInChildren<Text>().text.Equals("Off"))
        {
            showHideButton.onClick.Invoke();
            showHideButton.interactable = true;
        }
    }

    public override void OnNoHeadButtonClick(Button button)
    {
        Debug.Log("nohead");
        noHeadMode = !noHeadMode;
    }

    /// <summary>
    /// Starts calibration only when it is not already running; the CORRECTION bit is pulsed for one
    /// second.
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
    /// Cycles 0, 1, 2, 0 over the length of speedValues.
    /// </summary>
    public override void OnSpeedButtonClick(Button button)
    {
        speedIndex = (speedIndex + 1) % speedValues.Length;
    }

    /// <summary>
    /// Toggles between VGA and 720P; UpdateChanged applies the new size to the stream.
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
    /// Entering drawing mode hides the direction stick unless the debug view is on, and stops it
    /// taking touches because the path now drives it. Leaving centers the stick, clears the path
    /// and hides the marker.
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
    /// Last path point; Vector2.zero means there is none yet, so a path point at exactly (0,0) is
    /// also treated as the first.
    /// </summary>
    private Vector2 prePoint;

    private void OnPathMoveStarted()
    {
        prePoint = Vector2.zero;
    }

    /// <summary>
    /// Steers by the direction between consecutive points: going from (10,10) to (13,14) gives
    /// (3,4), which normalizes to (0.6,0.8) and, times 0.4, becomes (0.24,0.32).
    /// </summary>
    private void OnPathMoveUpdated(Vector2 point)
    {
        if (prePoint == Vector2.zero)
        {
            prePoint = point;
        }
        else
        {
            Vector2 direction = point - prePoint;
            direction = direction.normalized;
            rightJoystick.InputVector = direction * drawModeDirectionScale;
            prePoint = point;
        }
    }

    private void OnPathMoveEnded()
    {
        rightJoystick.InputVector = new Vector2(0, 0);
    }

    /// <summary>
    /// Toggles listening. While it is on, Update narrows AIL and ELE to 77..179, and the speech
    /// hint shows for 4 s.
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
            RunAction(() =>
            {
                speechText.gameObject.SetActive(true);
            }, () =>
            {
                speechText.gameObject.SetActive(false);
            }, 4f);
        }
    }

    public override void OnReturnBackButtonClick(Button button)
    {
        oneKeyReturn = !oneKeyReturn;
    }

    /// <summary>
    /// When the controls are shown again in altitude-hold, the left stick gets its spring-back and
    /// is centered, because the StaticHeightMode setter skipped this while they were hidden.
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
