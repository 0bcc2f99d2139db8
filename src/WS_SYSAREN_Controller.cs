/*
 * Turns touch, tilt, drawn-path and voice input into flight-control bytes and sends them to a
 * connected remote device, and also runs that device's photo, recording and live-preview buttons.
 * Each Update maps the two joysticks, the trim seekbars and the speed setting into the THR, RUDD,
 * AIL and ELE bytes of the shared SYSAREN_Protocol and sets or clears FLAG bits. FixedUpdate sends
 * the whole byte block as space-separated hex text over dataClient every duration seconds while
 * the device is connected, verified and not paused. Mode toggles keep their state in the shared
 * FYDUIState, so Start must assign uiState before any property setter runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class WS_SYSAREN_Controller : ProtocolController
{

    /// <summary>
    /// PlayerPrefs key for the speed step; Start reads it with a default of 2, the 100% entry of
    /// speedValues.
    /// </summary>
    public static string PREF_SPEED_INDEX = "jl_pref_speed_index";

    /// <summary>
    /// Seconds between packets; FixedUpdate adds up fixed steps until this much time has passed,
    /// then sends once.
    /// </summary>
    public float duration = 0.04f;

    /// <summary>
    /// Multiplier from seekbar trim steps to channel units: a trim of 5 adds 5 * 3 = 15 to the
    /// channel before clamping to 0..255.
    /// </summary>
    public int perParameters = 3;

    public JLRemoteDevice remoteDevice;
    public JLRTPlayControl rtPlayControl;

    public Joystick leftJoystick;
    public Joystick rightJoystick;

    public GameObject toastPrefab;
    /// <summary>
    /// Guards the "device taken" dialog so repeated connection messages open it and add its quit
    /// listener only once.
    /// </summary>
    private bool dialogShown = false;

    public Vector2 leftJoystickPostion;
    public Vector3 rightJoystickPostion;

    /// <summary>
    /// Fraction of the half range around 128 that the right stick may cover, picked by speedIndex.
    /// </summary>
    public float[] speedValues = new float[] { 0.3f, 0.6f, 1.0f };

    private FYDUIState uiState;

    /// <summary>
    /// FLAG bit masks: 1, 2, 4, 8, 16, 32, 64 and 128, so each fits in the single FLAG byte and can
    /// be set with | and cleared with &amp; ~.
    /// </summary>
    private static int TAKE_OFF = 1;
    private static int LAND = TAKE_OFF << 1;
    private static int ONEKEY_RETURN = TAKE_OFF << 2;
    private static int TURN_OUT2 = TAKE_OFF << 3;
    private static int NO_HEAD = TAKE_OFF << 4;
    private static int TURN_OUT = TAKE_OFF << 5;
    private static int STATIC_HEIGHT = TAKE_OFF << 6;
    private static int STOP = TAKE_OFF << 7;

    public GameObject recodingGroup;

    /// <summary>
    /// Fixed time gathered since the last send; reset to zero rather than reduced, so any overshoot
    /// past duration is dropped.
    /// </summary>
    float cost = 0f;

    /// <summary>
    /// True while this controller believes a recording is running; OnDisable and the SD card
    /// handlers use it to end recording through OnRecordClick.
    /// </summary>
    private bool recording;
    private SYSAREN_Protocol protocol;

    /// <summary>
    /// Stored in uiState; it must stay between 0 and speedValues.Length - 1 because Update indexes
    /// speedValues with it every frame.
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
            // Only indexes 0, 1 and 2 relabel the speed button; any other value keeps the previous
            // label.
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
    /// PlayerPrefs.GetInt returns 0 when the key is absent, so controls count as shown unless
    /// "hide_control" was stored as 1; when hidden, the mode setters leave the joysticks untouched.
    /// </summary>
    bool isControlHide
    {
        get { return PlayerPrefs.GetInt("hide_control") == 1; }
    }


    /// <summary>
    /// readyToTurnOut is armed by TurnOut and waits for a strong stick push; beingTurnOut lasts for
    /// the 0.3 s flag pulse, during which Update stops writing AIL and ELE.
    /// </summary>
    bool readyToTurnOut;
    bool beingTurnOut;

    /// <summary>
    /// Only stores the mode and swaps the sprite; Update copies it into the NO_HEAD bit on the next
    /// frame.
    /// </summary>
    bool noHeadMode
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
    /// Stores the gyroscope choice in uiState and swaps the button sprite; Start does not restore
    /// it through this setter.
    /// </summary>
    bool EnableGyroscope
    {
        get
        {
            return uiState.enableGyroscope;
        }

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
    /// Static-height mode decides whether the take-off, land, stop and voice buttons exist on
    /// screen and how the throttle stick behaves when released.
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
                    // With vertical bounce the released stick springs back to centre, and centre
                    // maps to throttle 128.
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
                    // Without bounce the stick is parked at the bottom, which Update maps to
                    // throttle (−1 + 1) / 2 * 256 = 0.
                    leftJoystick.InputVector = new Vector2(0, -1);
                }
                // Voice commands are only offered in static-height mode, so leaving it calls the
                // voice toggle, which stops a running recognizer.
                if (pocketSphinx != null && pocketSphinx.isRecognizing)
                {
                    OnVoiceButtonClick(voiceButton);
                }
            }
            // Calling Update at once writes the new stick position into the protocol bytes without
            // waiting for the next frame.
            Update();
        }
    }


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
                    // Touch is switched off because Update overwrites the right stick with
                    // accelerometer values every frame in this mode.
                    rightJoystick.touchable = false;
                }
            }
            else
            {
                GetComponentInChild<Image>(gravityButton).sprite = closeGravitySprite;
                if (!isControlHide)
                {
                    rightJoystick.touchable = true;
                    // Recentring clears the last tilt value, so aileron and elevator return to 128
                    // instead of holding the final tilt.
                    rightJoystick.InputVector = new Vector2(0, 0);
                }
            }
            Update();
        }
    }

    // Use this for initialization
    void Start()
    {
        Umeng.GA.StartLevel("VGA模式");

        remoteDevice = JLRemoteDevice.GetInstance();
        protocol = SYSAREN_Protocol.Instance;





        Debug.Log("persistentDataPath " + Application.persistentDataPath);
        Debug.Log(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));


        // The listener is kept in a field so it can be referred to later; it only shows a toast.
        remoteDevice.onTakePhoto.AddListener(takePhotoListener = delegate ()
        {
            ShowToast("拍照成功");
        });

        recodingGroup.SetActive(false);

        // If the device is already connected when this runs, the data socket is opened now;
        // otherwise the connect listener below opens it.
        if (remoteDevice.isConnected)
        {
            dataClient.InitSocket();
        }

        // On every connect the SD card state is queried with an empty callback and the data socket
        // is opened again.
        remoteDevice.onConnect.AddListener(connectListener = delegate ()
        {
            remoteDevice.GetSDCardState((JLMessage msg) =>
            {

            });
            dataClient.InitSocket();
        });

        remoteDevice.onError.AddListener(errorListener = delegate (string error)
        {
            Debug.Log("Jie Li client onError: " + error);
        });

        remoteDevice.onReceive.AddListener(receiveListener = delegate (JLMessage msg)
        {
            // args[0] holds the card state; offline or any unknown value also ends a running
            // recording, because recording needs the card.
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
                        // OnRecordClick is a toggle, so calling it while recording stops it.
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

                        // The dialog has a single button, and any index it reports quits the
                        // application.
                        GetComponent<NativeHelper>().onClickIndex.AddListener(delegate (int index)
                        {
                            Application.Quit();
                        });

                        GetComponent<NativeHelper>().ShowDialog(string.Empty, "设备被其他人占用", "退出", null);
                    }


                }
            }

        });

        // A failed verification posts a message and shows a dialog whose button quits; FixedUpdate
        // also refuses to send until JLRemoteDevice.isVerified is true.
        remoteDevice.onVerifyDevcie.AddListener(verifyListener = delegate (bool isVerified)
        {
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

        // The size button shows the mode a click would switch to: while the stream is VGA it reads
        // "720", and it is hidden when HD is not supported.
        rtPlayControl.onRTStreamOpened.AddListener(delegate ()
        {
            if (!rtPlayControl.IsSupportHD)
            {
                sizeModeButton.gameObject.SetActive(false);
                NotificationCenter.Instance.Post("RtMessage", "不支持720");
            }
            else if (rtPlayControl.SizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA))
            {
                sizeModeButton.GetComponentInChildren<Text>().text = "720";
                NotificationCenter.Instance.Post("RtMessage", "VGA");
            }
            else
            {
                sizeModeButton.GetComponentInChildren<Text>().text = "VGA";
                NotificationCenter.Instance.Post("RtMessage", "720");
            }
        });

        // Both onError listeners run for the same error; this one asks the user to come closer and
        // creates a new client.
        remoteDevice.onError.AddListener(reconnectListener = delegate (string msg)
        {
            ShowToast("请靠近飞行器 " + msg);
            remoteDevice.CreateClient();
        });

        // Removing observers for "RtMessage" before adding this one stops handlers from piling up
        // when Start runs again.
        NotificationCenter.Instance.RemoveObserver("RtMessage");
        NotificationCenter.Instance.AddObserver("RtMessage", delegate (string name, object msg)
        {
            ShowToast((string)msg);
        });

        // uiState must be set before the lines below, since every mode setter reads and writes it.
        uiState = FYDUIState.Instance;
        // Assigning each stored value to itself runs the setters, so sprites, visible buttons and
        // joystick behaviour match the saved modes.
        StaticHeightMode = uiState.staticHeightMode;
        GravityMode = uiState.gravityMode;
        noHeadMode = uiState.noHeadMode;

        beingTurnOut = false;
        readyToTurnOut = false;

        speedIndex = PlayerPrefs.GetInt(PREF_SPEED_INDEX, 2);


        // Right-hand mode swaps the throttle and direction stick groups and mirrors the elevator
        // seekbar across the vertical axis.
        if (uiState.rightHandMode)
        {
            gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightJoystickPostion;
            dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;

            Vector2 pos = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(-pos.x, pos.y);
        }
        else
        {

            gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;
            dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightJoystickPostion;

            Vector2 pos = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x, pos.y);
        }

        // Saved trims are restored only when auto-save is on, matching the listeners below that
        // only save under the same condition.
        if (uiState.autoSaveParamters)
        {
            ELESeekbar.CurrentValue = uiState.ELESeekbarValue;
            AILSeekbar.CurrentValue = uiState.AILSeekbarValue;
            RUDDSeekbar.CurrentValue = uiState.RUDDSeekbarValue;
        }

        // Update reads the trims from uiState, so moving a seekbar changes the values sent only
        // when autoSaveParamters is set; the sound marks the centre and both ends differently from
        // any other step.
        ELESeekbar.onValueChanged.AddListener(delegate (int value)
        {
            if (uiState.autoSaveParamters)
            {
                uiState.ELESeekbarValue = ELESeekbar.CurrentValue;
            }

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
            if (uiState.autoSaveParamters)
            {
                uiState.AILSeekbarValue = AILSeekbar.CurrentValue;
            }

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
            if (uiState.autoSaveParamters)
            {
                uiState.RUDDSeekbarValue = RUDDSeekbar.CurrentValue;
            }

            if (value == 0 || value == RUDDSeekbar.maxValue || value == -RUDDSeekbar.maxValue)
            {
                AudioManager.Instance.PlayMiddle();
            }
            else
            {
                AudioManager.Instance.PlayTurn();
            }
        });









        // In drawing mode these path events steer the right joystick instead of touch.
        littleDrone.GetComponent<MoveOnPath>().onMoveStarted.AddListener(OnPathMoveStarted);
        littleDrone.GetComponent<MoveOnPath>().onMoveUpdate.AddListener(OnPathMoveUpdated);
        littleDrone.GetComponent<MoveOnPath>().onMoveEnded.AddListener(OnPathMoveEnded);

        if (uiState.rightHandMode)
        {
            uiLineRenderer.rightAreaDraw = false;
        }
        else
        {
            uiLineRenderer.rightAreaDraw = true;
        }
        // Drawing starts hidden unless drawingMode is already on; OnDrawingModeButtonClick shows
        // or hides it later.
        if (!drawingMode)
        {
            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);
        }


        SetupPocketSphinx();

    }

    PocketSphinx pocketSphinx;

    /// <summary>
    /// Chooses the "zh-ptm" model for any Chinese system language and "en" otherwise, then
    /// registers the partial and final result handlers that OnDisable removes.
    /// </summary>
    void SetupPocketSphinx()
    {
        pocketSphinx = PocketSphinx.Instance;
        if (Application.systemLanguage == SystemLanguage.Chinese ||
            Application.systemLanguage == SystemLanguage.ChineseSimplified ||
            Application.systemLanguage == SystemLanguage.ChineseTraditional)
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

    string sphinxResult;

    /// <summary>
    /// Each partial result is lower-cased and stored, and listening is restarted; OnSphinxResult
    /// then acts only when its final text equals this stored partial.
    /// </summary>
    public void OnSphinxParticalResult(string result)
    {
        sphinxResult = result.ToLower(); ;

        pocketSphinx.Stop();
        pocketSphinx.StartListening();
    }

    /// <summary>
    /// Branches are checked in order and the first match wins; for example "take off" calls
    /// TakeOff, and only one command runs per result.
    /// </summary>
    public void OnSphinxResult(string result)
    {
        result = result.ToLower(); ;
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
                // Pushes the left stick half way up for 0.5 s and then recentres it; "lower" does
                // the same downward.
                RunAction(delegate ()
                {
                    leftJoystick.InputVector = new Vector2(0, 0.5f);
                }
                , delegate ()
                {
                    leftJoystick.InputVector = new Vector2(0, 0);
                }
                , 0.5f);
            }
            else if (result.Contains("低一点") || result.Contains("lower"))
            {
                RunAction(delegate ()
                {
                    leftJoystick.InputVector = new Vector2(0, -0.5f);
                }
                , delegate ()
                {
                    leftJoystick.InputVector = new Vector2(0, 0);
                }
                , 0.5f);
            }
            else if (result.Contains("向前") || result.Contains("forward"))
            {
                // Direction commands push the right stick half way for 1 s and then recentre it.
                RunAction(delegate ()
                {
                    rightJoystick.InputVector = new Vector2(0, 0.5f);
                }
                , delegate ()
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }
                , 1f);
            }
            else if (result.Contains("向左") || result.Contains("left"))
            {
                RunAction(delegate ()
                {
                    rightJoystick.InputVector = new Vector2(-0.5f, 0);
                }
                , delegate ()
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }
                , 1f);
            }
            else if (result.Contains("向后") || result.Contains("backward"))
            {
                RunAction(delegate ()
                {
                    rightJoystick.InputVector = new Vector2(0, -0.5f);
                }
                , delegate ()
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }
                , 1f);
            }
            else if (result.Contains("向右") || result.Contains("right"))
            {
                RunAction(delegate ()
                {
                    rightJoystick.InputVector = new Vector2(0.5f, 0);
                }
                , delegate ()
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }
                , 1f);
            }
        }
        // Cleared after every final result, matched or not, so the next command needs a new
        // partial result.
        sphinxResult = "";

    }

    /// <summary>
    /// Runs the first action, waits the given seconds in scaled game time, then runs the second;
    /// overlapping calls on the same stick let whichever ends last leave it centred.
    /// </summary>
    IEnumerator RunActionImpl(System.Action action1, System.Action action2, float waitBetween)
    {
        action1();
        yield return new WaitForSeconds(waitBetween);
        action2();
    }

    void RunAction(System.Action action1, System.Action action2, float waitBetween)
    {
        StartCoroutine(RunActionImpl(action1, action2, waitBetween));
    }

    /// <summary>
    /// Saves the UI state, stops a running recording through the toggle, and removes the recognizer
    /// handlers before stopping it.
    /// </summary>
    void OnDisable()
    {

        uiState.Save();
        if (recording)
        {
            OnRecordClick(recordButton);
        }

        pocketSphinx.onParticalResult.RemoveListener(OnSphinxParticalResult);
        pocketSphinx.onResult.RemoveListener(OnSphinxResult);
        pocketSphinx.Stop();
    }

    // Update is called once per frame
    void Update()
    {
        // In gravity mode the accelerometer x and y go straight into the right stick each frame; z
        // is only logged.
        if (GravityMode)
        {
            float x = Input.acceleration.x;
            float y = Input.acceleration.y;
            float z = Input.acceleration.z;
            Debug.Log("x: " + x + " y: " + y + " z: " + z);
            rightJoystick.InputVector = new Vector2(x, y);
        }
        // Skipped during a flip, so the AIL or ELE value pinned to 0 or 255 by the turn-out code
        // holds for the whole pulse.
        if (!beingTurnOut)
        {
            // Example: speedIndex 0 gives 0.3, so min = 128 − 38 = 90 and max = 128 + 38 = 166.
            int minValue = 128 - (int)(128f * speedValues[speedIndex]);
            int maxValue = 128 + (int)(128f * speedValues[speedIndex]);

            // Maps stick −1..1 linearly onto min..max: with the range above, −1 → 90, 0 → 128 and
            // 1 → 166.
            int ail = (int)((rightJoystick.Horizontal() + 1f) / 2f * (maxValue - minValue) + minValue);
            int ele = (int)((rightJoystick.Vertical() + 1f) / 2f * (maxValue - minValue) + minValue);

            // Trim is added after the speed scaling, and the result is clamped so the byte cast
            // cannot wrap.
            ail += uiState.AILSeekbarValue * perParameters;
            if (ail > 255)
            {
                ail = 255;
            }
            else if (ail < 0)
            {
                ail = 0;
            }

            ele += uiState.ELESeekbarValue * perParameters;
            if (ele > 255)
            {
                ele = 255;
            }
            else if (ele < 0)
            {
                ele = 0;
            }

            protocol.AIL = (byte)(ail);
            protocol.ELE = (byte)(ele);
        }

        // Throttle always uses the full range: −1 → 0, 0 → 128, and 1 → 256, which is clamped to
        // 255.
        int throttle = (int)((leftJoystick.Vertical() + 1f) / 2f * 256f);
        if (throttle > 255)
        {
            throttle = 255;
        }
        protocol.THR = (byte)(throttle);

        // Rudder uses the same full-range mapping plus its own trim, then is clamped to both ends.
        int rudd = (int)((leftJoystick.Horizontal() + 1f) / 2f * 256f);
        rudd += uiState.RUDDSeekbarValue * perParameters;
        if (rudd > 255)
        {
            rudd = 255;
        }
        else if (rudd < 0)
        {
            rudd = 0;
        }
        protocol.RUDD = (byte)(rudd);

        // While armed, the first axis found past 192 or below 64, checked in the order AIL high,
        // AIL low, ELE high, ELE low, is pinned to its extreme and starts the flip.
        if (readyToTurnOut)
        {
            if (protocol.AIL > 192)
            {
                protocol.AIL = 255;
                beingTurnOut = true;
            }
            else if (protocol.AIL < 64)
            {
                protocol.AIL = 0;
                beingTurnOut = true;
            }
            else if (protocol.ELE > 192)
            {
                protocol.ELE = 255;
                beingTurnOut = true;
            }
            else if (protocol.ELE < 64)
            {
                protocol.ELE = 0;
                beingTurnOut = true;
            }

            if (beingTurnOut)
            {
                // Disarming at once stops later frames from starting a second flip coroutine.
                readyToTurnOut = false;
                StartCoroutine(StartTurnOut());
            }
        }

        // Only the NO_HEAD bit is changed here; other FLAG bits set by coroutines are kept.
        if (noHeadMode)
        {
            protocol.FLAG = (byte)(protocol.FLAG | NO_HEAD);
        }
        else
        {
            protocol.FLAG = (byte)(protocol.FLAG & ~NO_HEAD);
        }

        // Pausing switches drawing mode off through the same toggle as the button.
        if (pause && drawingMode)
        {
            OnDrawingModeButtonClick(drawingButton);
        }
    }

    void FixedUpdate()
    {
        cost += Time.fixedDeltaTime;
        if (cost >= duration)
        {
            cost = 0f;

            // Packets go out only when connected, not paused and verified; time still passes in
            // cost, so sending starts again on the next interval.
            if (remoteDevice != null && remoteDevice.isConnected && !pause)
            {
                // BitConverter gives hex pairs joined by dashes, for example bytes 0x80, 0xFF →
                // "80-FF"; splitting and rejoining gives "80 FF".
                string s = BitConverter.ToString(protocol.data);
                string[] bins = s.Split(new char[] { '-' });

                if (JLRemoteDevice.isVerified)
                {
                    dataClient.Send(string.Join(" ", bins));
                }
            }

        }
    }

    /// <summary>
    /// Sets both turn-out bits for 0.3 s and then clears them; clearing beingTurnOut lets Update
    /// write AIL and ELE from the sticks again.
    /// </summary>
    IEnumerator StartTurnOut()
    {
        protocol.FLAG = (byte)(protocol.FLAG | TURN_OUT);
        protocol.FLAG = (byte)(protocol.FLAG | TURN_OUT2);
        yield return new WaitForSeconds(0.3f);
        protocol.FLAG = (byte)(protocol.FLAG & ~TURN_OUT);
        protocol.FLAG = (byte)(protocol.FLAG & ~TURN_OUT2);

        beingTurnOut = false;
        turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
    }

    /// <summary>
    /// Raises a FLAG bit for 1 s; if the same bit is raised again within that time, the earlier
    /// coroutine clears it before the later one ends.
    /// </summary>
    IEnumerator AddFlag(int flag)
    {
        protocol.FLAG = (byte)(protocol.FLAG | flag);
        yield return new WaitForSeconds(1.0f);
        protocol.FLAG = (byte)(protocol.FLAG & ~flag);
    }

    /// <summary>
    /// The flag pulse is only sent in static-height mode; the base call always runs first.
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
    /// Ignored during a flip; otherwise each call arms or disarms turn-out, and the button sprite
    /// shows the armed state.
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
    /// As with take-off and land, the STOP bit is only pulsed in static-height mode.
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

    /// <summary>
    /// Every toast in this class goes through here and stays on screen for 1 s.
    /// </summary>
    public void ShowToast(string text)
    {
        Toast.ShowToast(text, 1.0f);
    }

    public void OnRecordError(int state, string text)
    {
        ShowToast("录像出错");
        Debug.Log("state " + state + " text " + text);
    }

    /// <summary>
    /// With the SD card online the photo is taken on the card and the reply is checked, with
    /// args[1] as the error text; otherwise the device's plain photo call is used.
    /// </summary>
    public override void OnPhotoClick(Button button)
    {
        base.OnPhotoClick(button);
        AudioManager.Instance.PlayerShutter();
        if (remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            remoteDevice.SDCardTakePhoto(delegate (JLMessage msg)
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
    /// With the SD card online, the card's own record state decides between start and stop; without
    /// a card it falls back to the same no-card toggle as OnRecordClick.
    /// </summary>
    public void VALLATRODeviceRecord(Button button)
    {
        if (remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            if (!remoteDevice.sdCardRecordState.Equals(JLCommon.ARGS_IN_RECORDING))
            {
                remoteDevice.SDCardStartRecord(delegate (JLMessage msg)
                {
                    // recording is set only after the card confirms the start, so a failed start
                    // leaves the state unchanged.
                    if (msg.args[0].Equals(JLCommon.ARGS_START_RECORD_SUCCESS))
                    {
                        ShowToast(I18n.Instance.s("SDCardStartRecord"));
                        recording = true;
                        recodingGroup.SetActive(true);
                        recodingGroup.GetComponent<RecordGroup>().StartRecord();
                    }
                    else
                    {
                        ShowToast("错误: " + msg.args[1]);
                    }
                });
            }
            else
            {
                remoteDevice.SDCardStopRecord(delegate (JLMessage msg)
                {
                    if (msg.args[0].Equals(JLCommon.ARGS_STOP_RECORD_SUCCESS))
                    {
                        ShowToast(I18n.Instance.s("SDCardStopRecord"));
                    }
                    else
                    {
                        ShowToast("错误: " + msg.args[1]);
                    }
                    // On a stop reply, recording state and the indicator are reset whether or not
                    // the card reports success.
                    recording = false;
                    recodingGroup.SetActive(false);
                    recodingGroup.GetComponent<RecordGroup>().StopRecord();
                });
            }
        }
        else if (!remoteDevice.IsRecording)
        {


            // No-card recording needs the live stream, so the stream is opened first if it is
            // closed.
            if (!rtPlayControl.IsRTStreamOpened)
            {
                rtPlayControl.StartRTPlay();
            }

            remoteDevice.StartNoCardRecord();
            recording = true;

            ShowToast(I18n.Instance.s("StartRecord"));
            recodingGroup.SetActive(true);
            recodingGroup.GetComponent<RecordGroup>().StartRecord();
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

    public override void OnRecordClick(Button button)
    {
        base.OnRecordClick(button);

        // The VALLATRO device path handles SD card recording and returns before the no-card logic
        // below runs.
        if (App.isVALLATRODevice)
        {
            VALLATRODeviceRecord(button);
            return;
        }

        // The toggle follows remoteDevice.IsRecording rather than the recording field, so the
        // device state decides between start and stop.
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
    /// The sprite is set to match the new stream state after each toggle.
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
    /// GetComponentsInChildren also returns a component on com's own object, so matches on that
    /// object are skipped and the first one on a descendant is returned, or null when none exists.
    /// </summary>
    public T GetComponentInChild<T>(Component com) where T : Component
    {
        var children = com.GetComponentsInChildren<T>();
        foreach (T child in children)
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
    /// In VR mode the show/hide button is clicked once if its label reads "On" and then locked;
    /// leaving VR clicks it back if it reads "Off" and unlocks it.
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

    public override void OnGyroscopeButtonClick(Button button)
    {
        EnableGyroscope = !EnableGyroscope;
    }

    /// <summary>
    /// Cycles through the speed steps and wraps around: 2 → 0 with three entries.
    /// </summary>
    public override void OnSpeedButtonClick(Button button)
    {
        speedIndex = (speedIndex + 1) % speedValues.Length;
    }

    /// <summary>
    /// Flips between VGA and 720P, then UpdateChanged applies the new size.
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
    /// Entering drawing mode fades the direction stick, unless the debug view is on, and blocks
    /// touches on it so only the drawn path steers; leaving recentres the stick and clears the
    /// path.
    /// </summary>
    public override void OnDrawingModeButtonClick(Button button)
    {
        drawingMode = !drawingMode;
        if (drawingMode)
        {
            if (!App.showDebugView)
                dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 0;
            dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = false;

            uiLineRenderer.gameObject.SetActive(true);
            littleDrone.gameObject.SetActive(true);

            button.GetComponent<Image>().sprite = openDrawingSprite;
        }
        else
        {
            if (!App.showDebugView)
                dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 1;
            dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
            rightJoystick.InputVector = new Vector2(0f, 0f);

            uiLineRenderer.Reset();
            littleDrone.GetComponent<MoveOnPath>().Hide();
            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);

            button.GetComponent<Image>().sprite = closeDrawingSprite;
        }
    }

    /// <summary>
    /// Zero marks that no previous point exists yet for the next update.
    /// </summary>
    void OnPathMoveStarted()
    {
        prePoint = Vector2.zero;
    }

    Vector2 prePoint;


    /// <summary>
    /// Steering uses only the direction between successive points: (10,10) to (13,14) gives (3,4),
    /// normalized to (0.6,0.8), times the scale. A point exactly at the origin is also treated as a
    /// fresh start.
    /// </summary>
    void OnPathMoveUpdated(Vector2 point)
    {


        if (prePoint == Vector2.zero)
        {
            prePoint = point;
            return;
        }

        Vector2 delta = point - prePoint;
        delta = delta.normalized;

        rightJoystick.InputVector = delta * drawModeDirectionScale;

        prePoint = point;
    }

    /// <summary>
    /// Recentres the stick so the craft stops steering when the path ends.
    /// </summary>
    void OnPathMoveEnded()
    {
        rightJoystick.InputVector = new Vector2(0f, 0f);
    }

    /// <summary>
    /// Length of the stick vector fed from drawn paths; 1 gives full deflection.
    /// </summary>
    public float drawModeDirectionScale = 1.0f;

    /// <summary>
    /// Toggles recognition; starting also shows the speech hint for 3 s, and the sprite shows what
    /// the next click will do.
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

            RunAction(delegate ()
            {
                speechText.gameObject.SetActive(true);
            }
            , delegate ()
            {
                speechText.gameObject.SetActive(false);
            }
            , 3f);
        }

    }


}
