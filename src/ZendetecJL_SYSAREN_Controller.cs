/*
 * Turns the on-screen joysticks, trim seekbars, tilt input, drawn paths and voice commands into
 * the axis and flag bytes of the shared SYSAREN_Protocol instance, then streams that packet to the
 * drone through dataClient on a fixed timer. Update recomputes AIL, ELE, THR and RUDD every frame
 * from the joysticks plus trim. FixedUpdate sends protocol.data as space-separated hex only when
 * the device is connected and verified and the app is not paused. One-shot commands (take-off,
 * land, stop, calibration, flip) set FLAG bits that coroutines clear after a fixed delay, so each
 * command rides in a burst of packets. Mode state lives in FYDUIState, so uiState must be assigned
 * in Start before any mode property setter runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public class ZendetecJL_SYSAREN_Controller : ProtocolController
{
    public Sprite lowSpeedSprite;
    public Sprite MidSpeedSprite;
    public Sprite HighSpeedSprite;

    public Sprite VROnSpirte;

    public Sprite VROffSprite;

    public Sprite stopOnSprite;

    public Sprite stopOffSprite;

    /// <summary>
    /// Seconds between control packets. FixedUpdate sends once its accumulated fixed time reaches
    /// this value, so with a 0.02 s fixed step, 0.04 sends on every second step, about 25 packets
    /// per second.
    /// </summary>
    public float duration = 0.04f;

    /// <summary>
    /// Axis units added per trim seekbar step. A seekbar value of 5 shifts the axis byte by 15
    /// before it is clamped to 0..255.
    /// </summary>
    public int perParameters = 3;

    /// <summary>
    /// Fraction of the full stick range allowed at each speedIndex, centred on 128. At 0.3, 128*0.3
    /// truncates to 38, so AIL and ELE span 90..166. At 1 they span 0..256 before clamping to 255.
    /// </summary>
    public float[] speedValues = new float[] { 0.3f, 0.6f, 1f };

    public JLRemoteDevice remoteDevice;

    public JLRTPlayControl rtPlayControl;

    public Joystick leftJoystick;

    public Joystick rightJoystick;

    public GameObject toastPrefab;

    /// <summary>
    /// Anchored positions for the throttle and direction stick groups. Start swaps which group gets
    /// which position according to rightHandMode.
    /// </summary>
    public Vector2 leftJoystickPostion;

    public Vector3 rightJoystickPostion;

    public bool isShowOn;

    /// <summary>
    /// Set once the device-occupied dialog has been shown, so repeated connection replies don't
    /// stack more dialogs and quit listeners.
    /// </summary>
    private bool dialogShown;

    /// <summary>
    /// Read by OnVRButtonClick to decide whether the show/hide button must be invoked when VR mode
    /// changes.
    /// </summary>
    public bool isUIOn;

    private FYDUIState uiState;

    // 录像倒数计时
    public GameObject recodingGroup;
    /// <summary>
    /// Fixed time accumulated since the last send tick. It is reset to zero rather than reduced by
    /// duration, so any overshoot is dropped.
    /// </summary>
    private float cost;

    /// <summary>
    /// Armed by TurnOut. While true, Update waits for the right stick to pass 0.75 in any direction
    /// before starting a flip.
    /// </summary>
    private bool readyToTurnOut;
    /// <summary>
    /// True during a flip. Update stops writing AIL and ELE so that the forced 0 or 0xFF value
    /// stays in the packets until StartTurnOut clears it.
    /// </summary>
    private bool beingTurnOut;
    /// <summary>
    /// Tracks recording started through this controller. The SD card handlers and OnDisable read it
    /// to stop recording.
    /// </summary>
    private bool recording;

    /// <summary>
    /// Scales the unit direction taken from the drawn path before it becomes right stick input. A
    /// value of 1 gives full deflection along the path.
    /// </summary>
    public float drawModeDirectionScale = 1;
    private SYSAREN_Protocol protocol;
    /// <summary>
    /// Last path point seen. Vector2.zero means no point yet; OnPathMoveStarted resets it to that
    /// value.
    /// </summary>
    private Vector2 prePoint;

    //语音识别
    private PocketSphinx pocketSphinx;
    /// <summary>
    /// Last partial recognition result in lower case. A final result is acted on only when it
    /// matches this value, after which it is cleared.
    /// </summary>
    private string sphinxResult;

    /// <summary>
    /// PlayerPrefs key for the speed level. Start reads it with a default of 2, the widest range.
    /// </summary>
    public static string PREF_SPEED_INDEX = "jl_pref_speed_index";

    // flags
    /*
     * 起飞 -1
     * 降落 -2
     * 停止 -4
     * 一键翻滚 -8
     * 无头模式 -16
     * not use 32
     * 一键翻滚2 64
     * 校正 128
    */
    private static int TAKE_OFF = 1;
    private static int LAND = TAKE_OFF << 1;
    private static int STOP = TAKE_OFF << 2;
    private static int TURN_OUT = TAKE_OFF << 3;
    private static int NO_HEAD = TAKE_OFF << 4;
    private static int TURN_OUT2 = TAKE_OFF << 6;
    private static int CORRECTION = TAKE_OFF << 7;

    /// <summary>
    /// Stored in uiState. The setter swaps the speed button sprite for 0, 1 and 2 only. Update
    /// indexes speedValues with this value, so it must stay within 0..speedValues.Length-1.
    /// </summary>
    public int speedIndex
    {
        get => uiState.speedIndex;
        set
        {
            uiState.speedIndex = value;
            if (speedIndex == 0)
            {
                speedButton.GetComponent<Image>().sprite = lowSpeedSprite;
            }
            else if (speedIndex == 1)
            {
                speedButton.GetComponent<Image>().sprite = MidSpeedSprite;
            }
            else if (speedIndex == 2)
            {
                speedButton.GetComponent<Image>().sprite = HighSpeedSprite;
            }
        }
    }

    /// <summary>
    /// When the stored value is 1, the mode setters leave the joysticks' bounce, touch and input
    /// untouched.
    /// </summary>
    private bool isControlHide => PlayerPrefs.GetInt("hide_control") == 1;

    private bool noHeadMode
    {
        get => uiState.noHeadMode;
        set
        {
            uiState.noHeadMode = value;
            if (noHeadMode)
            {
                noHeadButton.GetComponent<Image>().sprite = openNoHeadSprite;
            }
            else
            {
                noHeadButton.GetComponent<Image>().sprite = closeNoHeadSprite;
            }
        }
    }

    /// <summary>
    /// True while calibration runs. OnGyroscopeButtonClick sets it, and AddFlag(CORRECTION) clears
    /// it after a second, so taps during calibration are ignored.
    /// </summary>
    private bool EnableGyroscope
    {
        get => uiState.enableGyroscope;
        set
        {
            uiState.enableGyroscope = value;
            if (uiState.enableGyroscope)
            {
                gyroscopeButton.GetComponent<Image>().sprite = openGyroscopeSprite;
            }
            else
            {
                gyroscopeButton.GetComponent<Image>().sprite = closeGyroscopeSprite;
            }
        }
    }

    /// <summary>
    /// In static-height mode the throttle stick springs back vertically to centre (THR 128), and
    /// the take-off, land and stop buttons appear. When the mode is off, the stick stays where it
    /// is released and is first dropped to the bottom (vertical -1, THR 0). TakeOff, Land and Stop
    /// send flags only while this mode is on.
    /// </summary>
    public bool StaticHeightMode
    {
        get => uiState.staticHeightMode;
        set
        {
            uiState.staticHeightMode = value;
            landButton.gameObject.SetActive(uiState.staticHeightMode);
            takeOffButton.gameObject.SetActive(uiState.staticHeightMode);
            stopButton.gameObject.SetActive(uiState.staticHeightMode);
            if (uiState.staticHeightMode)
            {
                staticHeightButton.GetComponent<Image>().sprite = openStaticHeightSprite;
                if (!isControlHide)
                {
                    leftJoystick.bounceVertical = true;
                    leftJoystick.InputVector = new Vector2(0, 0);
                }
            }
            else
            {
                staticHeightButton.GetComponent<Image>().sprite = closeStaticHeightSprite;
                if (!isControlHide)
                {
                    leftJoystick.bounceVertical = false;
                    leftJoystick.InputVector = new Vector2(0, -1);
                }
            }
            // Runs the per-frame mapping at once, so the new throttle is already in protocol
            // before the next packet goes out.
            Update();
        }
    }

    /// <summary>
    /// While on, Update overwrites the right stick each frame with accelerometer x and y, and the
    /// stick ignores touches. Switching it off restores touch and centres the stick, so no tilt
    /// value stays in AIL or ELE.
    /// </summary>
    public bool GravityMode
    {
        get => uiState.gravityMode;
        set
        {
            uiState.gravityMode = value;
            if (GravityMode)
            {
                gravityButton.GetComponent<Image>().sprite = openGravitySprite;
                if (!isControlHide)
                {
                    rightJoystick.touchable = false;
                }
            }
            else
            {
                gravityButton.GetComponent<Image>().sprite = closeGravitySprite;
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
        protocol = SYSAREN_Protocol.Instance;
        Debug.Log("persistentDataPath " + Application.persistentDataPath);
        Debug.Log(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));

        remoteDevice.onTakePhoto.AddListener(takePhotoListener = () =>
        {
            ShowToast("拍照成功");
        });

        recodingGroup.SetActive(false);

        // If the link is already up when the scene starts, the data socket opens now. Otherwise
        // the onConnect listener below opens it and queries the SD card state once the link comes
        // up.
        if (remoteDevice.isConnected)
        {
            dataClient.InitSocket();
        }
        remoteDevice.onConnect.AddListener(connectListener = () =>
        {
            remoteDevice.GetSDCardState(msg =>
            {
            });
            dataClient.InitSocket();
        });

        remoteDevice.onError.AddListener(errorListener = error =>
        {
            Debug.Log("Jie Li client onError: " + error);
        });

        // SD card state messages produce a toast. If the card goes offline or reports an error
        // during a recording, OnRecordClick toggles recording off. A connection reply saying the
        // device is taken shows a single dialog, and any button on it quits the app.
        remoteDevice.onReceive.AddListener(receiveListener = (msg) =>
        {
            if (msg.name.Equals(JLCommon.CMD_SDCARD_STATE))
            {
                if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_ONLINE))
                {
                    ShowToast(I18n.Instance.s("SDCardOnline"));
                }
                else if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_OFFLINE))
                {
                    ShowToast(I18n.Instance.s("SDCardOffline"));
                    if (recording)
                    {
                        OnRecordClick(recordButton);
                    }
                }
                else
                {
                    ShowToast(I18n.Instance.s("SDCardError"));
                    if (recording)
                    {
                        OnRecordClick(recordButton);
                    }
                }
            }
            else if (msg.name.Equals(JLCommon.CMD_APP_REQUEST_CONNECTION))
            {
                if (msg.args[0].Equals(JLCommon.ARGS_DEVICE_HAS_TAKEN))
                {
                    if (!dialogShown)
                    {
                        dialogShown = true;
                        GetComponent<NativeHelper>().onClickIndex.AddListener((index) =>
                        {
                            Application.Quit();
                        });
                        GetComponent<NativeHelper>().ShowDialog(string.Empty, "设备被其他人占用", "退出", null);
                    }
                }
            }
        });

        // A failed verification shows a dialog that quits on any button. Independently,
        // FixedUpdate sends nothing until JLRemoteDevice.isVerified is true.
        remoteDevice.onVerifyDevcie.AddListener(verifyListener = isVerified =>
        {
            Debug.Log("验证回调");
            if (!isVerified)
            {
                NotificationCenter.Instance.Post("RtMessage", "验证失败");
                GetComponent<NativeHelper>().onClickIndex.AddListener((index) =>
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

        // The size button's label names the mode a tap switches to: it reads 720 while streaming
        // VGA, and VGA otherwise. Devices without HD support hide the button.
        rtPlayControl.onRTStreamOpened.AddListener(() =>
        {
            if (rtPlayControl.IsSupportHD)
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
            else
            {
                sizeModeButton.gameObject.SetActive(false);
                NotificationCenter.Instance.Post("RtMessage", "不支持720");
            }
        });

        // This is a second onError listener, and both listeners run. If the phone is still on the
        // drone's Wi-Fi according to App.isJLWifi, the client is recreated and the live stream
        // restarted. Otherwise only the toast appears.
        remoteDevice.onError.AddListener(reconnectListener = (msg) =>
        {
            ShowToast("请靠近飞行器 " + msg);
            NativeHelper helper = GetComponent<NativeHelper>();
            var ssid = helper.GetWifiSSID();
            if (App.isJLWifi(ssid))
            {
                Debug.Log("Error 重新连接");
                remoteDevice.CreateClient();
                rtPlayControl.StopRTPlay();
                rtPlayControl.StartRTPlay();
            }
        });

        NotificationCenter.Instance.RemoveObserver("RtMessage");
        NotificationCenter.Instance.AddObserver("RtMessage", (name, msg) =>
        {
            ShowToast((string)msg);
        });

        // uiState must be set before the property assignments below, because every setter reads
        // and writes it. staticHeightMode is forced on at each start. Assigning each property its
        // own stored value re-applies sprites and joystick behaviour.
        uiState = FYDUIState.Instance;
        uiState.staticHeightMode = true;
        StaticHeightMode = uiState.staticHeightMode;
        GravityMode = uiState.gravityMode;
        noHeadMode = uiState.noHeadMode;

        beingTurnOut = false;
        readyToTurnOut = false;

        speedIndex = PlayerPrefs.GetInt(PREF_SPEED_INDEX, 2);

        // Right-hand mode puts the throttle group at rightJoystickPostion and the direction group
        // at leftJoystickPostion, and mirrors the ELE seekbar's x. Left-hand mode keeps the
        // seekbar's x as it is.
        if (uiState.rightHandMode)
        {
            gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightJoystickPostion;
            dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;
            var preAnchor = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(-preAnchor.x, preAnchor.y);
        }
        else
        {
            gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;
            dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightJoystickPostion;
            var preAnchor = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(preAnchor.x, preAnchor.y);
        }

        // Trim is restored only when autoSaveParamters is set. Update always reads trim from
        // uiState, which the listeners below keep current.
        if (uiState.autoSaveParamters)
        {
            ELESeekbar.CurrentValue = uiState.ELESeekbarValue;
            AILSeekbar.CurrentValue = uiState.AILSeekbarValue;
            RUDDSeekbar.CurrentValue = uiState.RUDDSeekbarValue;
        }

        // Each trim change is copied into uiState. One sound plays at centre or at either end (0
        // or ±maxValue), and a different sound plays for every other step.
        ELESeekbar.onValueChanged.AddListener(value =>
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

        AILSeekbar.onValueChanged.AddListener(value =>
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

        RUDDSeekbar.onValueChanged.AddListener(value =>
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

        // Events from the little drone following the drawn path steer the right stick; see
        // OnPathMoveUpdated.
        littleDrone.GetComponent<MoveOnPath>().onMoveStarted.AddListener(OnPathMoveStarted);
        littleDrone.GetComponent<MoveOnPath>().onMoveUpdate.AddListener(OnPathMoveUpdated);
        littleDrone.GetComponent<MoveOnPath>().onMoveEnded.AddListener(OnPathMoveEnded);

        // The drawing area sits on the side of the direction stick, which drawing mode hides.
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

        // If the device is already recording, the overlay, the timer (seeded from the device's
        // recording time) and the recording flag are restored, so OnDisable can still stop the
        // recording.
        if (remoteDevice.IsRecording)
        {
            recording = true;
            recodingGroup.GetComponent<RecordGroup>().recordingTime = remoteDevice.GetRecordingTime();
            recodingGroup.SetActive(true);
            recodingGroup.GetComponent<RecordGroup>().StartRecord();
            StartCoroutine(RecordingCounter());
        }
    }

    // 语音识别
    private void SetupPocketSphinx()
    {
        // Any Chinese system language selects the Chinese model; every other language gets
        // English. Both result events are then hooked up.
        pocketSphinx = PocketSphinx.Instance;
        if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional)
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

    public void OnSphinxParticalResult(string result)
    {
        // After each partial result, listening is stopped and started again. OnSphinxResult acts
        // only on a final result equal to this stored partial.
        sphinxResult = result.ToLower();
        pocketSphinx.Stop();
        pocketSphinx.StartListening();
    }

    public void OnSphinxResult(string result)
    {
        result = result.ToLower();
        // Commands are matched by substring in the order below, and the first match wins. Stick
        // commands hold half deflection and then recentre. For example, "higher" sets the left
        // stick vertical to 0.5 for 0.5 s, which gives THR (1.5/2)*256 = 192. Forward, left,
        // backward and right hold the right stick at 0.5 for 1 s.
        if (result.Equals(sphinxResult))
        {
            Debug.Log("Result: " + result);
            ShowToast(result);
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
                RunAction(() =>
                {
                    leftJoystick.InputVector = new Vector2(0, 0.5f);
                }, () =>
                {
                    leftJoystick.InputVector = new Vector2(0, 0);
                }, 0.5f);
            }
            else if (result.Contains("低一点") || result.Contains("lower"))
            {
                RunAction(() =>
                {
                    leftJoystick.InputVector = new Vector2(0, -0.5f);
                }, () =>
                {
                    leftJoystick.InputVector = new Vector2(0, 0);
                }, 0.5f);
            }
            else if (result.Contains("向前") || result.Contains("forward"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0.5f);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 1f);
            }
            else if (result.Contains("向左") || result.Contains("left"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(-0.5f, 0);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 1f);
            }
            else if (result.Contains("向后") || result.Contains("backward"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(0, -0.5f);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 1f);
            }
            else if (result.Contains("向右") || result.Contains("right"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(0.5f, 0);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 1f);
            }
        }
        // Clearing the stored partial means the next final result needs a fresh matching partial
        // before it triggers anything.
        sphinxResult = string.Empty;
    }

    /// <summary>
    /// Runs action1 immediately and action2 after waitBetween seconds of scaled time. Unity stops
    /// the coroutine if this object is deactivated or destroyed first, and in that case action2
    /// does not run.
    /// </summary>
    private IEnumerator RunActionImpl(Action action1, Action action2, float waitBetween)
    {
        action1.Invoke();
        yield return new WaitForSeconds(waitBetween);
        action2.Invoke();
    }

    private void RunAction(Action action1, Action action2, float waitBetween)
    {
        StartCoroutine(RunActionImpl(action1, action2, waitBetween));
    }

    private void OnDisable()
    {
        // Persists modes and trim. If a recording is running, OnRecordClick toggles it off before
        // the controller goes away.
        uiState.Save();
        if (recording)
        {
            OnRecordClick(recordButton);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (pocketSphinx != null)
        {
            pocketSphinx.onParticalResult.RemoveListener(OnSphinxParticalResult);
            pocketSphinx.onResult.RemoveListener(OnSphinxResult);
        }
    }

    void Update()
    {
        // Raw accelerometer x and y pass straight through as right stick input each frame.
        if (GravityMode)
        {
            float x = Input.acceleration.x;
            float y = Input.acceleration.y;
            float z = Input.acceleration.z;
            Debug.Log("x: " + x + " y: " + y + " z: " + z);
            rightJoystick.InputVector = new Vector2(x, y);
        }

        // Skipped during a flip, so the forced extreme AIL or ELE set below survives until
        // StartTurnOut clears beingTurnOut.
        if (!beingTurnOut)
        {
            // Stick -1..1 maps into min..max. At speedIndex 2 (factor 1), a centred stick gives
            // 128 and a full push gives 256, which trim and clamping bring to 255. At speedIndex
            // 0, a full push gives 166.
            int min = 128 - (int)(128 * speedValues[speedIndex]);
            int max = 128 + (int)(128 * speedValues[speedIndex]);
            int ail = (int)((rightJoystick.Horizontal() + 1) / 2 * (max - min) + min);
            int ele = (int)((rightJoystick.Vertical() + 1) / 2 * (max - min) + min);
            // Trim is added after speed scaling, so it shifts the centre point. A centred stick at
            // trim 5 gives 128 + 15 = 143.
            ail = ail + uiState.AILSeekbarValue * perParameters;
            if (ail > 255)
            {
                ail = 255;
            }
            else if (ail < 0)
            {
                ail = 0;
            }

            ele = ele + uiState.ELESeekbarValue * perParameters;
            if (ele > 255)
            {
                ele = 255;
            }
            else if (ele < 0)
            {
                ele = 0;
            }

            protocol.AIL = (byte)ail;
            protocol.ELE = (byte)ele;
        }

        // Throttle ignores speed level and trim. Vertical -1 gives 0 and centre gives 128.
        protocol.THR = (byte)Mathf.Clamp((int)((leftJoystick.Vertical() + 1) / 2 * 256), 0, 255);

        // Rudder always uses the full 0..256 range, plus trim clamped to 0..255.
        int rudd = (int)((leftJoystick.Horizontal() + 1) / 2 * 256);
        rudd = rudd + uiState.RUDDSeekbarValue * perParameters;
        if (rudd > 255)
        {
            rudd = 255;
        }
        else if (rudd < 0)
        {
            rudd = 0;
        }
        protocol.RUDD = (byte)rudd;

        // The first axis past 0.75 wins, with horizontal checked before vertical. That axis is
        // forced to 0 or 0xFF, both flip bits are set, and StartTurnOut ends the flip after 0.3 s.
        if (readyToTurnOut)
        {
            if (rightJoystick.Horizontal() >= 0.75f)
            {
                protocol.AIL = 0xFF;
                beingTurnOut = true;
            }
            else if (rightJoystick.Horizontal() <= -0.75f)
            {
                protocol.AIL = 0;
                beingTurnOut = true;
            }
            else if (rightJoystick.Vertical() >= 0.75f)
            {
                protocol.ELE = 0xFF;
                beingTurnOut = true;
            }
            else if (rightJoystick.Vertical() <= -0.75f)
            {
                protocol.ELE = 0;
                beingTurnOut = true;
            }

            if (beingTurnOut)
            {
                readyToTurnOut = false;
                protocol.FLAG |= (byte)TURN_OUT;
                protocol.FLAG |= (byte)TURN_OUT2;
                StartCoroutine(StartTurnOut());
            }
        }

        if (noHeadMode)
        {
            protocol.FLAG |= (byte)NO_HEAD;
        }
        else
        {
            protocol.FLAG &= (byte)~NO_HEAD;
        }

        // Pausing while drawing leaves drawing mode, which recentres the right stick.
        if (pause && drawingMode)
        {
            OnDrawingModeButtonClick(drawingButton);
        }
    }

    private void FixedUpdate()
    {
        // The packet is BitConverter's hex pairs with the dashes replaced by spaces. For example,
        // data {0x01, 0xFF} becomes "01-FF" and is sent as "01 FF".
        cost += Time.fixedDeltaTime;
        if (cost >= duration)
        {
            cost = 0;

            if (remoteDevice != null && remoteDevice.isConnected && !pause)
            {
                var protocolMap = BitConverter.ToString(protocol.data).Split('-');
                if (JLRemoteDevice.isVerified)
                {
                    dataClient.Send(string.Join(" ", protocolMap));
                }
            }
        }
    }

    /// <summary>
    /// After 0.3 s, clears both flip bits and resets the flip button. Clearing beingTurnOut lets
    /// Update compute AIL and ELE from the stick again.
    /// </summary>
    IEnumerator StartTurnOut()
    {
        yield return new WaitForSeconds(0.3f);
        protocol.FLAG &= (byte)~TURN_OUT;
        protocol.FLAG &= (byte)~TURN_OUT2;
        beingTurnOut = false;
        turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
    }

    /// <summary>
    /// The bit is held for one second, about 25 packets at the default timing. STOP also swaps the
    /// stop button sprite for that second, and CORRECTION ends the calibration state. When two
    /// calls for the same flag overlap, the first to finish clears the bit for both.
    /// </summary>
    IEnumerator AddFlag(int flag)
    {
        protocol.FLAG |= (byte)flag;
        if (flag == STOP)
        {
            stopButton.GetComponent<Image>().sprite = stopOffSprite;
        }
        yield return new WaitForSeconds(1);
        if (flag == STOP)
        {
            stopButton.GetComponent<Image>().sprite = stopOnSprite;
        }
        protocol.FLAG &= (byte)~flag;
        if (flag == CORRECTION)
        {
            EnableGyroscope = false;
        }
    }

    /// <summary>
    /// The take-off flag is sent only in static-height mode. Outside that mode, only the base
    /// behaviour runs.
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
    /// The land flag is sent only in static-height mode.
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
    /// Ignored during a flip. Otherwise it toggles the armed state. Arming starts a 4 s timeout,
    /// and disarming clears any flip bits at once.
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
    /// After 4 s, disarms if no flip has started, so an armed flip doesn't wait indefinitely for a
    /// stick push.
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
    /// The stop flag is sent only in static-height mode.
    /// </summary>
    public override void Stop()
    {
        base.Stop();
        Debug.Log("Stop");
        if (StaticHeightMode)
        {
            StartCoroutine(AddFlag(STOP));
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
    /// With the SD card online, the photo is taken on the card and its result arrives in the
    /// callback. Otherwise TakePhoto is used, and its success toast comes from the onTakePhoto
    /// listener registered in Start.
    /// </summary>
    public override void OnPhotoClick(Button button)
    {
        base.OnPhotoClick(button);
        AudioManager.Instance.PlayerShutter();
        if (remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            remoteDevice.SDCardTakePhoto(msg =>
            {
                if (msg.args[0].Equals(JLCommon.ARGS_TAKE_PHOTO_SUCCESS))
                {
                    ShowToast("SD卡拍照成功");
                }
                else
                {
                    ShowToast("错误：" + msg.args[1]);
                }
            });
        }
        else
        {
            remoteDevice.TakePhoto();
        }
    }

    /// <summary>
    /// Ticks every 0.5 s. Card recordings count time locally by adding 0.5; other recordings mirror
    /// the device's reported time. The loop ends on the first tick after recording becomes false.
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
    /// Toggles recording. The card path decides between start and stop from the device's
    /// sdCardRecordState and updates the overlay in the result callback. The no-card path decides
    /// from IsRecording, opens the live stream first if it is closed, and updates the overlay
    /// immediately.
    /// </summary>
    public void VALLATRODeviceRecord(Button button)
    {
        if (remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            recodingGroup.GetComponent<RecordGroup>().isCardRecord = true;
            if (!remoteDevice.sdCardRecordState.Equals(JLCommon.ARGS_IN_RECORDING))
            {
                remoteDevice.SDCardStartRecord(msg =>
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
                remoteDevice.SDCardStopRecord(msg =>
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
                    recodingGroup.GetComponent<RecordGroup>().recordingTime = 0;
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
                recodingGroup.GetComponent<RecordGroup>().recordingTime = 0;
                ShowToast(I18n.Instance.s("StopRecord"));
                recodingGroup.SetActive(false);
                recodingGroup.GetComponent<RecordGroup>().StopRecord();
            }
        }
    }

    /// <summary>
    /// App.isVALLATRODevice selects the path that also tracks the recording flag and the timer.
    /// Other devices toggle no-card recording based on IsRecording and only show or hide the
    /// overlay.
    /// </summary>
    public override void OnRecordClick(Button button)
    {
        base.OnRecordClick(button);
        if (App.isVALLATRODevice)
        {
            VALLATRODeviceRecord(button);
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
                ShowToast(I18n.Instance.s("StopRecord"));
                recodingGroup.SetActive(false);
                recodingGroup.GetComponent<RecordGroup>().StopRecord();
            }
        }
    }

    public override void OnPreviewClick(Button button)
    {
        base.OnPreviewClick(button);
        // Toggles the live stream, and the sprite follows the new state.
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
    /// GetComponentsInChildren includes com's own GameObject, so the loop skips matches on it and
    /// returns the first T found on an active descendant. It returns null when none exists.
    /// </summary>
    public T GetComponentInChild<T>(Component com) where T : Component
    {
        var components = com.GetComponentsInChildren<T>();
        foreach (T c in components)
        {
            if (c.gameObject != com.gameObject)
            {
                return c;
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

    public override void OnVRButtonClick(Button button)
    {
        Debug.Log("OnVRButtonClick");
        // The VR button sprite shows the opposite state. Entering VR with the UI showing hides the
        // UI through the show/hide button and disables that button. Leaving VR with the UI hidden
        // shows it again and re-enables the button.
        rtPlayControl.VRMode = !rtPlayControl.VRMode;
        vrMode = rtPlayControl.VRMode;
        if (vrMode)
        {
            vrButton.GetComponent<Image>().sprite = VROffSprite;
        }
        else
        {
            vrButton.GetComponent<Image>().sprite = VROnSpirte;
        }

        if (vrMode && isUIOn)
        {
            showHideButton.onClick.Invoke();
            showHideButton.interactable = false;
        }

        if (!vrMode && !isUIOn)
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

    public override void OnGyroscopeButtonClick(Button button)
    {
        // Calibration starts only if it isn't already running, and AddFlag resets EnableGyroscope
        // when it finishes.
        if (!EnableGyroscope)
        {
            EnableGyroscope = true;
            StartCoroutine(AddFlag(CORRECTION));
        }
    }

    public override void OnSpeedButtonClick(Button button)
    {
        // Cycles through the speed levels, 0 → 1 → 2 → 0 with three entries.
        speedIndex = (speedIndex + 1) % speedValues.Length;
    }

    public override void OnSizeModeButtonClick(Button button)
    {
        // Switches between VGA and 720P, and UpdateChanged applies the new mode to the stream.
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

    public override void OnDrawingModeButtonClick(Button button)
    {
        // While drawing, the direction stick is made transparent (unless App.showDebugView is set)
        // and stops taking touches, so only the path steers it. Leaving drawing mode recentres the
        // stick and clears the path, so no stale direction stays in the packets.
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

    private void OnPathMoveStarted()
    {
        prePoint = Vector2.zero;
    }

    private void OnPathMoveUpdated(Vector2 point)
    {
        // The first update after a start only records the point. Later updates use the normalized
        // step between points, so the stick magnitude doesn't depend on point spacing. For
        // example, (10,10) to (13,14) gives (3,4), which normalizes to (0.6,0.8) times
        // drawModeDirectionScale.
        if (prePoint == Vector2.zero)
        {
            prePoint = point;
            return;
        }
        var direction = point - prePoint;
        direction = direction.normalized;
        rightJoystick.InputVector = direction * drawModeDirectionScale;
        prePoint = point;
    }

    private void OnPathMoveEnded()
    {
        // Recentres the right stick when the path ends, so the drone stops moving horizontally.
        rightJoystick.InputVector = new Vector2(0, 0);
    }

    public override void OnVoiceButtonClick(Button button)
    {
        // Toggles listening, with the sprite showing the next action. Starting also shows
        // speechText for 3 s.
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
            }, 3);
        }
    }
}
