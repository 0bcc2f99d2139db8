/*
 * Turns touch, tilt and voice input into a stream of control packets for a remote flying device,
 * and manages its live video, photos and recording. Each frame, Update maps the joysticks, trim
 * seekbars and speed level to byte channel values and FLAG bits on the shared SYSAREN_Protocol
 * instance. FixedUpdate sends protocol.data as text every `duration` seconds while the device is
 * connected, verified and not paused. Voice commands and path drawing never write the protocol
 * directly; they move the joysticks, and Update picks that up. One-shot commands (take off, land,
 * stop, gyro correction) raise a FLAG bit for one second, and a flip goes from armed to triggered
 * to a 0.3 s pulse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * VGA模式
 */
public class BY_JL_SYSAREN_Controller : ProtocolController
{
    /// <summary>
    /// Replaced in Start by JLRemoteDevice.GetInstance(), so any value set in the Inspector is
    /// overwritten.
    /// </summary>
    public JLRemoteDevice remoteDevice;
    public JLRTPlayControl rtPlayControl;
    public Joystick leftJoystick;
    public Joystick rightJoystick;
    public GameObject toastPrefab;
    public Vector2 leftJoystickPostion;
    /// <summary>
    /// Assigned to a RectTransform's anchoredPosition in Start, so only x and y are used.
    /// </summary>
    public Vector3 rightJoystickPostion;
    /// <summary>
    /// Seconds between packet sends. FixedUpdate adds fixedDeltaTime until this is reached, so the
    /// real interval is always a whole number of fixed steps.
    /// </summary>
    public float duration = 0.04f;
    /// <summary>
    /// Converts one trim seekbar step into channel units. For example, a trim of 3 with the default
    /// 4 moves the channel by 12.
    /// </summary>
    public int perParameters = 4;
    /// <summary>
    /// Makes sure the "device taken" dialog and its quit listener are added only once, however many
    /// such messages arrive.
    /// </summary>
    private bool dialogShown;
    /// <summary>
    /// Shared singleton holding the mode flags, speed index and trims. The property setters below
    /// write through to it, and OnDisable saves it.
    /// </summary>
    private FYDUIState uiState;
    public GameObject recodingGroup;
    /// <summary>
    /// Accumulates fixed-step time toward `duration` and is reset to 0 on each send.
    /// </summary>
    private float cost;
    /// <summary>
    /// Accumulates time for the one-second no-head beep. It is reset only while no-head mode is on,
    /// so turning the mode on after a while beeps at the next fixed step.
    /// </summary>
    private float costAudio;
    /// <summary>
    /// Read in Start with a default of 2 (100%).
    /// </summary>
    public static string PREF_SPEED_INDEX = "jl_pref_speed_index";
    /// <summary>
    /// Fraction of the half-range 128 that the right stick may use. Index 0 (0.3) gives MIN = 128 -
    /// 38 = 90 and MAX = 166 in Update.
    /// </summary>
    public float[] speedValues = new float[] { 0.3f, 0.6f, 1 };
    /// <summary>
    /// Length of the right-stick vector produced while following a drawn path.
    /// </summary>
    public float drawModeDirectionScale = 0.4f;

    /// <summary>
    /// Mirrors whether a recording is running. RecordingCounter loops until this becomes false.
    /// </summary>
    private bool recording;
    private SYSAREN_Protocol protocol;
    private PocketSphinx pocketSphinx;
    /// <summary>
    /// Last partial recognition result, lower-cased. A final result is acted on only if it equals
    /// this value.
    /// </summary>
    private string sphinxResult;

    /// <summary>
    /// Stored in uiState. It must stay within 0..speedValues.Length-1, because Update indexes
    /// speedValues with it; the label is updated only for 0, 1 and 2.
    /// </summary>
    public int speedIndex
    {
        get { return this.uiState.speedIndex; }
        set
        {
            this.uiState.speedIndex = value;
            if (this.speedIndex == 0)
            {
                this.speedButton.GetComponentInChildren<Text>().text = "30%";
            }
            else if (this.speedIndex == 1)
            {
                this.speedButton.GetComponentInChildren<Text>().text = "60%";
            }
            else if (this.speedIndex == 2)
            {
                this.speedButton.GetComponentInChildren<Text>().text = "100%";
            }
        }
    }

    /// <summary>
    /// True when PlayerPrefs "hide_control" is 1. The mode setters then leave the joysticks
    /// untouched.
    /// </summary>
    bool isControlHide
    {
        get {return (PlayerPrefs.GetInt("hide_control")==1);}
    }

    /// <summary>
    /// Flip is armed by TurnOut and triggered in Update when the right stick passes 0.75 on any
    /// axis.
    /// </summary>
    private bool readyToTurnOut;
    /// <summary>
    /// True during the 0.3 s flip pulse. While it is set, Update stops rewriting AIL and ELE so the
    /// 0/255 flip values are kept.
    /// </summary>
    private bool beingTurnOut;

    /// <summary>
    /// Only switches the icon here. Update sets or clears the NO_HEAD bit every frame from this
    /// value, and FixedUpdate beeps once a second while it is on.
    /// </summary>
    bool noHeadMode
    {
        get { return this.uiState.noHeadMode; }
        set
        {
            this.uiState.noHeadMode = value;
            if (this.noHeadMode)
            {
                // GetComponentInChild skips the button's own Image, so this changes the icon child
                // and not the button background.
                this.GetComponentInChild<Image>(noHeadButton).sprite = openNoHeadSprite;
            }
            else
            {
                this.GetComponentInChild<Image>(noHeadButton).sprite = closeNoHeadSprite;
            }
        }
    }

    /// <summary>
    /// True only while a gyro correction pulse runs. AddFlag sets it back to false after one
    /// second, and OnGyroscopeButtonClick uses it as a lock.
    /// </summary>
    bool EnableGyroscope
    {
        get { return this.uiState.enableGyroscope; }
        set
        {
            this.uiState.enableGyroscope = value;
            if (this.uiState.enableGyroscope)
            {
                this.GetComponentInChild<Image>(gyroscopeButton).sprite = openGyroscopeSprite;
            }
            else
            {
                this.GetComponentInChild<Image>(gyroscopeButton).sprite = closeGyroscopeSprite;
            }
        }
    }

    bool oneKeyReturn
    {
        get { return this.uiState.oneKeyReturn; }
        set
        {
            this.uiState.oneKeyReturn = value;
            // Unity's implicit bool check, so the flag can still be set when no return button is
            // assigned.
            if (this.returnButton)
            {
                if (this.uiState.oneKeyReturn)
                {
                    this.returnButton.GetComponent<Image>().sprite = openOneKeyReturnSprite;
                }
                else
                {
                    this.returnButton.GetComponent<Image>().sprite = closeOneKeyReturnSprite;
                }
            }
        }
    }

    /// <summary>
    /// Takes off, land, stop and voice buttons are shown only in this mode, and TakeOff, Land and
    /// Stop send their FLAG pulses only when it is on.
    /// </summary>
    public bool StaticHeightMode
    {
        get { return this.uiState.staticHeightMode; }
        set
        {
            this.uiState.staticHeightMode = value;

            this.landButton.gameObject.SetActive(this.uiState.staticHeightMode);
            this.takeOffButton.gameObject.SetActive(this.uiState.staticHeightMode);
            this.stopButton.gameObject.SetActive(this.uiState.staticHeightMode);
            this.voiceButton.gameObject.SetActive(this.uiState.staticHeightMode);

            if (this.uiState.staticHeightMode)
            {
                this.GetComponentInChild<Image>(staticHeightButton).sprite = openStaticHeightSprite;
                if (!isControlHide)
                {
                    // The throttle stick springs back to centre (THR 128), so letting go holds the
                    // current height.
                    this.leftJoystick.bounceVertical = true;
                    this.leftJoystick.InputVector = new Vector2(0, 0);
                }
            }
            else
            {
                this.GetComponentInChild<Image>(staticHeightButton).sprite = closeStaticHeightSprite;
                if (!isControlHide)
                {
                    this.leftJoystick.bounceVertical = false;
                    // Without height hold the throttle rests at the bottom: Vertical -1 gives (0 /
                    // 2) * 256 = 0 for THR.
                    this.leftJoystick.InputVector = new Vector2(0, -1);
                }
                // Leaving the mode also ends voice control. Going through the click handler swaps
                // the voice icon as well.
                if (this.pocketSphinx != null && this.pocketSphinx.isRecognizing)
                {
                    this.OnVoiceButtonClick(this.voiceButton);
                }
            }
            // Rebuilds the protocol fields at once, so the next send already reflects the new
            // mode.
            this.Update();
        }
    }

    /// <summary>
    /// While on, Update feeds accelerometer x/y into the right stick, and touch on that stick is
    /// disabled.
    /// </summary>
    public bool GravityMode
    {
        get { return this.uiState.gravityMode; }
        set
        {
            this.uiState.gravityMode = value;
            if (this.GravityMode)
            {
                this.GetComponentInChild<Image>(gravityButton).sprite = openGravitySprite;
                if (!isControlHide)
                {
                    this.rightJoystick.touchable = false;
                }
            }
            else
            {
                this.GetComponentInChild<Image>(gravityButton).sprite = closeGravitySprite;
                if (!isControlHide)
                {
                    this.rightJoystick.touchable = true;
                    // Re-centres the stick so the last tilt value does not keep steering after
                    // touch returns.
                    this.rightJoystick.InputVector = new Vector2(0, 0);
                }
            }
            this.Update();
        }
    }

    /// <summary>
    /// Order matters here: uiState must be assigned before the property setters run, because each
    /// of them and the Update call they make read it. pocketSphinx is still null when those setters
    /// call Update, which is why Update and StaticHeightMode check it for null.
    /// </summary>
    void Start()
    {
        Umeng.GA.StartLevel("VGA模式");
        this.remoteDevice = JLRemoteDevice.GetInstance();
        this.protocol = SYSAREN_Protocol.Instance;

        Debug.Log("persistentDataPath " + Application.persistentDataPath);
        Debug.Log(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));

        this.remoteDevice.onTakePhoto.AddListener(takePhotoListener = () =>
        {
            // The success message is shown twice: once through a new instance of the toast prefab
            // and once through the static Toast helper.
            GameObject toast = Instantiate<GameObject>(this.toastPrefab);
            Toast toastComponent = toast.GetComponent<Toast>();
            toast.GetComponentInChildren<Text>().text = "拍照成功";
            toastComponent.Show(1);
            Toast.ShowToast("拍照成功", 1);
        });
        this.recodingGroup.SetActive(false);

        // If a connection already exists, the data socket is opened now; otherwise the onConnect
        // listener below opens it.
        if (this.remoteDevice.isConnected)
        {
            this.dataClient.InitSocket();
        }

        this.remoteDevice.onConnect.AddListener(connectListener = () =>
        {
            // Requests the SD card state. The callback ignores the reply.
            this.remoteDevice.GetSDCardState((JLMessage msg) =>
            {
            });
            this.dataClient.InitSocket();
        });

        this.remoteDevice.onError.AddListener(errorListener = (string error) =>
        {
            Debug.Log("Jie Li client onError: " + error);
        });

        this.remoteDevice.onReceive.AddListener(receiveListener = (JLMessage msg) =>
        {
            // Reads msg.args[0], so these messages are expected to carry at least one argument.
            // Any card state other than online or offline is shown as an error.
            if (msg.name.Equals(JLCommon.CMD_SDCARD_STATE))
            {
                if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_ONLINE))
                {
                    this.ShowToast(I18n.Instance.s("SDCardOnline"));
                }
                else if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_OFFLINE))
                {
                    this.ShowToast(I18n.Instance.s("SDCardOffline"));
                }
                else
                {
                    this.ShowToast(I18n.Instance.s("SDCardError"));
                    if (this.recording)
                    {
                    }
                }
            }
            else if (msg.name.Equals(JLCommon.CMD_APP_REQUEST_CONNECTION))
            {
                if (msg.args[0].Equals(JLCommon.ARGS_DEVICE_HAS_TAKEN))
                {
                    // Another client holds the device: a modal dialog is shown, and pressing any
                    // of its buttons quits the app.
                    if (!this.dialogShown)
                    {
                        this.dialogShown = true;
                        this.GetComponent<NativeHelper>().onClickIndex.AddListener((int index) =>
                        {
                            Application.Quit();
                        });
                        this.GetComponent<NativeHelper>().ShowDialog(string.Empty, "设备被其他人占用", "退出");
                    }
                }
            }
        });

        this.remoteDevice.onVerifyDevcie.AddListener(verifyListener = (bool isVerified) =>
        {
            Debug.Log("验证回调");
            // A failed verification also blocks sending, because FixedUpdate checks
            // JLRemoteDevice.isVerified before each send.
            if (!isVerified)
            {
                NotificationCenter.Instance.Post("RtMessage", "验证失败");
                this.GetComponent<NativeHelper>().onClickIndex.AddListener((int index) =>
                {
                    Application.Quit();
                });
                this.GetComponent<NativeHelper>().ShowDialog(I18n.Instance.s("Error"), I18n.Instance.s("UnknownDevice"), I18n.Instance.s("Close"));
            }
            else
            {
                NotificationCenter.Instance.Post("RtMessage", "验证成功");
            }
        });

        this.rtPlayControl.onRTStreamOpened.AddListener(() =>
        {
            // The size button's label names the mode it would switch to. If HD is not supported
            // the button is hidden. If the stream opens in VGA on an HD-capable device, it is
            // switched to 720P right away.
            if (!this.rtPlayControl.IsSupportHD)
            {
                this.sizeModeButton.gameObject.SetActive(false);
                NotificationCenter.Instance.Post("RtMessage", "不支持720");
            }
            else if (this.rtPlayControl.SizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA))
            {
                this.sizeModeButton.GetComponentInChildren<Text>().text = "720";
                NotificationCenter.Instance.Post("RtMessage", "VGA");
                if (this.rtPlayControl.IsSupportHD)
                {
                    //      点开图传界面时，如果默认为VGA模式，请执行此方法呼叫飞行器转换模式
                    this.rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_720P;
                    this.rtPlayControl.UpdateChanged();
                }
            }
            else
            {
                this.sizeModeButton.GetComponentInChildren<Text>().text = "VGA";
                NotificationCenter.Instance.Post("RtMessage", "720");
            }
        });

        // A second onError listener. It reconnects and reloads the scene only when the phone's
        // current Wi-Fi SSID passes App.isJLWifi.
        this.remoteDevice.onError.AddListener(reconnectListener = (string msg) =>
        {
            this.ShowToast("请靠近飞行器 " + msg);
            NativeHelper nativeHelper = this.GetComponent<NativeHelper>();
            string ssid = nativeHelper.GetWifiSSID();
            if (App.isJLWifi(ssid))
            {
                Debug.Log("Error 重新连接");
                this.remoteDevice.CreateClient();
                Application.LoadLevel(Application.loadedLevelName);
            }
        });
        // Removing first keeps a scene reload from adding a second "RtMessage" observer.
        NotificationCenter.Instance.RemoveObserver("RtMessage");
        NotificationCenter.Instance.AddObserver("RtMessage", (string name, System.Object msg) =>
        {
            this.ShowToast((string)msg);
        });


        this.uiState = FYDUIState.Instance;
        this.StaticHeightMode = this.uiState.staticHeightMode;
        this.GravityMode = this.uiState.gravityMode;
        this.noHeadMode = this.uiState.noHeadMode;
        this.oneKeyReturn = this.uiState.oneKeyReturn;
        this.beingTurnOut = false;
        this.readyToTurnOut = false;
        // Default index 2 means 100% speed. The setter also writes the value into uiState and
        // updates the label.
        this.speedIndex = PlayerPrefs.GetInt(PREF_SPEED_INDEX, 2);

        // Right-hand mode swaps the throttle and direction stick groups and mirrors the ELE
        // seekbar across the vertical centre line. The left-hand branch writes back the unchanged
        // position.
        if (this.uiState.rightHandMode)
        {
            this.gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = this.rightJoystickPostion;
            this.dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = this.leftJoystickPostion;
            Vector2 eleOldPosition = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            this.ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(-eleOldPosition.x, eleOldPosition.y);
        }
        else
        {
            this.gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = this.leftJoystickPostion;
            this.dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = this.rightJoystickPostion;
            Vector2 eleOldPosition = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            this.ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(eleOldPosition.x, eleOldPosition.y);
        }

        // Saved trims are restored only when auto-save is on. The listeners below still copy every
        // change into uiState either way.
        if (this.uiState.autoSaveParamters)
        {
            this.ELESeekbar.CurrentValue = this.uiState.ELESeekbarValue;
            this.AILSeekbar.CurrentValue = this.uiState.AILSeekbarValue;
            this.RUDDSeekbar.CurrentValue = this.uiState.RUDDSeekbarValue;
        }

        this.ELESeekbar.onValueChanged.AddListener((int value) =>
        {
            this.uiState.ELESeekbarValue = this.ELESeekbar.CurrentValue;
            // The "middle" sound plays at centre and at either end of the range; any other step
            // plays the turn sound.
            if (value == 0 || value == this.ELESeekbar.maxValue || value == -this.ELESeekbar.maxValue)
            {
                AudioManager.Instance.PlayMiddle();
            }
            else
            {
                AudioManager.Instance.PlayTurn();
            }
        });

        this.AILSeekbar.onValueChanged.AddListener((int value) =>
        {
            this.uiState.AILSeekbarValue = this.AILSeekbar.CurrentValue;
            if (value == 0 || value == this.AILSeekbar.maxValue || value == -this.AILSeekbar.maxValue)
            {
                AudioManager.Instance.PlayMiddle();
            }
            else
            {
                AudioManager.Instance.PlayTurn();
            }
        });

        this.RUDDSeekbar.onValueChanged.AddListener((int value) =>
        {
            this.uiState.RUDDSeekbarValue = this.RUDDSeekbar.CurrentValue;
            if (value == 0 || value == this.RUDDSeekbar.maxValue || value == -this.RUDDSeekbar.maxValue)
            {
                AudioManager.Instance.PlayMiddle();
            }
            else
            {
                AudioManager.Instance.PlayTurn();
            }
        });

        // Path playback in drawing mode steers by setting the right joystick in the handlers near
        // the end of the file.
        this.littleDrone.GetComponent<MoveOnPath>().onMoveStarted.AddListener(OnPathMoveStarted);
        this.littleDrone.GetComponent<MoveOnPath>().onMoveUpdate.AddListener(OnPathMoveUpdated);
        this.littleDrone.GetComponent<MoveOnPath>().onMoveEnded.AddListener(OnPathMoveEnded);

        if (this.uiState.rightHandMode)
        {
            // The drawing area is the side where the direction stick sits, because that stick is
            // hidden while drawing.
            this.uiLineRenderer.rightAreaDraw = false;
        }
        else
        {
            this.uiLineRenderer.rightAreaDraw = true;
        }

        if (!this.drawingMode)
        {
            this.uiLineRenderer.gameObject.SetActive(false);
            this.littleDrone.gameObject.SetActive(false);
        }

        this.SetupPocketSphinx();

        this.GetComponent<NativeHelper>().onNetWorkStateChanged.AddListener(OnNetworkStateChanged);

        // Restores the recording UI and counter when the device is already recording as the scene
        // starts, for example after a reload.
        if (this.remoteDevice.IsRecording)
        {
            this.recording = true;
            this.recodingGroup.GetComponent<RecordGroup>().recordingTime = this.remoteDevice.GetRecordingTime();
            this.recodingGroup.SetActive(true);
            this.recodingGroup.GetComponent<RecordGroup>().StartRecord();
            this.StartCoroutine(this.RecordingCounter());
        }
    }

    void SetupPocketSphinx()
    {
        this.pocketSphinx = PocketSphinx.Instance;
        // Chooses the recognition model from the current locale: Chinese for ZH_CN and English for
        // every other locale.
        if (I18n.Instance.CurrentLocale == I18n.ZH_CN)
        {
            Debug.Log("使用中文语音识别");
            this.pocketSphinx.Setup("zh-ptm");
        }
        else
        {
            Debug.Log("使用英文语音识别");
            this.pocketSphinx.Setup("en");
        }

        this.pocketSphinx.onParticalResult.AddListener(OnSphinxParticalResult);
        this.pocketSphinx.onResult.AddListener(OnSphinxResult);
    }

    public void OnSphinxParticalResult(string result)
    {
        // Saves the partial text and restarts listening. OnSphinxResult acts only on a final
        // result that matches this saved text.
        this.sphinxResult = result.ToLower();

        this.pocketSphinx.Stop();
        this.pocketSphinx.StartListening();
    }

    public void OnSphinxResult(string result)
    {
        result = result.ToLower();
        // The checks are substring tests in a fixed order, and the first match wins. For example,
        // "take off left" triggers TakeOff only. Height commands move the throttle stick for 0.5
        // s; direction commands move the right stick for 2 s.
        if (result.Equals(this.sphinxResult))
        {
            Debug.Log("Result: " + result);
            Toast.ShowToast(result);
            if (result.Contains("起飞") || result.Contains("一键起飞") || result.Contains("take off"))
            {
                this.TakeOff();
            }
            else if (result.Contains("降落") || result.Contains("一键降落") || result.Contains("landing"))
            {
                this.Land();
            }
            else if (result.Contains("停止") || result.Contains("紧急停止") || result.Contains("stop"))
            {
                this.Stop();
            }
            else if (result.Contains("高一点") || result.Contains("higher"))
            {
                this.RunAction(() =>
                {
                    this.leftJoystick.InputVector = new Vector2(0, 1);
                }, () =>
                {
                    this.leftJoystick.InputVector = new Vector2(0, 0);
                }, 0.5f);
            }
            else if (result.Contains("低一点") || result.Contains("lower"))
            {
                this.RunAction(() =>
                {
                    this.leftJoystick.InputVector = new Vector2(0, -1);
                }, () =>
                {
                    this.leftJoystick.InputVector = new Vector2(0, 0);
                }, 0.5f);
            }
            else if (result.Contains("向前") || result.Contains("forward"))
            {
                this.RunAction(() =>
                {
                    this.rightJoystick.InputVector = new Vector2(0, 1);
                }, () =>
                {
                    this.rightJoystick.InputVector = new Vector2(0, 0);
                }, 2);
            }
            else if (result.Contains("向左") || result.Contains("left"))
            {
                this.RunAction(() =>
                {
                    this.rightJoystick.InputVector = new Vector2(-1, 0);
                }, () =>
                {
                    this.rightJoystick.InputVector = new Vector2(0, 0);
                }, 2);
            }
            else if (result.Contains("向后") || result.Contains("backward"))
            {
                this.RunAction(() =>
                {
                    this.rightJoystick.InputVector = new Vector2(0, -1);
                }, () =>
                {
                    this.rightJoystick.InputVector = new Vector2(0, 0);
                }, 2);
            }
            else if (result.Contains("向右") || result.Contains("right"))
            {
                this.RunAction(() =>
                {
                    this.rightJoystick.InputVector = new Vector2(1, 0);
                }, () =>
                {
                    this.rightJoystick.InputVector = new Vector2(0, 0);
                }, 2);
            }
        }
        // Always cleared, so each final result needs a fresh matching partial result before it is
        // acted on.
        this.sphinxResult = string.Empty;
    }

    /// <summary>
    /// Runs action1, waits waitBetween seconds of scaled time, then runs action2. Overlapping runs
    /// each apply their own reset when they end.
    /// </summary>
    IEnumerator RunActionImpl(Action action1, Action action2, float waitBetween)
    {
        action1();
        yield return new WaitForSeconds(waitBetween);
        action2();
    }

    void RunAction(Action action1, Action action2, float waitBetween)
    {
        this.StartCoroutine(this.RunActionImpl(action1, action2, waitBetween));
    }

    void OnDisable()
    {
        // Saves modes and trims for the next scene, then detaches and stops the recognizer so its
        // callbacks no longer reach this object.
        this.uiState.Save();
        if (this.recording)
        {
        }
        this.pocketSphinx.onParticalResult.RemoveListener(OnSphinxParticalResult);
        this.pocketSphinx.onResult.RemoveListener(OnSphinxResult);
        this.pocketSphinx.Stop();
    }

    public void OnNetworkStateChanged()
    {
    }

    void OnApplicationFocus(bool focus)
    {
        // Live video stops when the app loses focus and starts again when focus returns. A running
        // no-card recording is stopped and is not resumed.
        if (focus)
        {
            Debug.Log("后台返回，继续播放");
            this.rtPlayControl.StartRTPlay();
        }
        else
        {
            Debug.Log("退到后台停止播放");
            this.rtPlayControl.StopRTPlay();
            if (this.recording)
            {
                this.recording = false;
                this.remoteDevice.StopNoCardRecord();
                this.recodingGroup.SetActive(false);
                this.recodingGroup.GetComponent<RecordGroup>().StopRecord();
            }
        }
    }

    /// <summary>
    /// Builds the channel bytes, where 128 is centre. A stick value v in -1..1 maps to (v + 1) / 2
    /// * (MAX - MIN) + MIN, then trim * perParameters is added. Any result off centre is pushed one
    /// more step away from 128 and clamped to 0..255. For example, at 100% a centred stick with
    /// trim 2 gives 128 + 8 = 136, then 137.
    /// </summary>
    void Update()
    {
        if (this.GravityMode)
        {
            // Raw accelerometer x/y are used directly as stick input, with no calibration or
            // scaling.
            float x = Input.acceleration.x;
            float y = Input.acceleration.y;
            float z = Input.acceleration.z;
            Debug.Log("x: " + x + " y: " + y + " z: " + z);
            this.rightJoystick.InputVector = new Vector2(x, y);
        }


        if (!this.beingTurnOut)
        {
            // At 100% speed MIN = 0 and MAX = 256, so a full stick clamps to 255.
            int MIN = 128 - (int)(128 * this.speedValues[this.speedIndex]);
            int MAX = 128 + (int)(128 * this.speedValues[this.speedIndex]);
            if (this.pocketSphinx != null && this.pocketSphinx.isRecognizing)
            {
                // Voice control and drawing mode override the speed setting with a fixed 75%
                // range: MIN 32, MAX 224.
                MIN = (int)(128 - (128 * 0.75f));
                MAX = (int)(128 + (128 * 0.75f));
            }
            if (this.drawingMode)
            {
                MIN = (int)(128 - (128 * 0.75f));
                MAX = (int)(128 + (128 * 0.75f));
            }
            int AIL = (int)((this.rightJoystick.Horizontal() + 1) / 2 * (MAX - MIN) + MIN);
            int ELE = (int)((this.rightJoystick.Vertical() + 1) / 2 * (MAX - MIN) + MIN);
            AIL += this.uiState.AILSeekbarValue * perParameters;
            if (AIL < 128)
            {
                AIL--;
            }
            if (AIL > 128)
            {
                AIL++;
            }
            if (AIL > 255)
            {
                AIL = 255;
            }
            else if (AIL < 0)
            {
                AIL = 0;
            }
            ELE += this.uiState.ELESeekbarValue * perParameters;
            if (ELE < 128)
            {
                ELE--;
            }
            if (ELE > 128)
            {
                ELE++;
            }
            if (ELE > 255)
            {
                ELE = 255;
            }
            else if (ELE < 0)
            {
                ELE = 0;
            }
            Debug.Log("AIL = " + (AIL - 128) + "ELE = " + (ELE - 128));
            this.protocol.AIL = (byte)AIL;
            this.protocol.ELE = (byte)ELE;
        }
        // Throttle ignores the speed setting and trim. Vertical -1..1 maps to 0..256, clamped to
        // 255.
        this.protocol.THR = (byte)Mathf.Clamp((int)(((this.leftJoystick.Vertical() + 1) / 2) * 256), 0, 255);
        // Rudder uses the full range regardless of speed, with the same trim, off-centre step and
        // clamp as AIL and ELE.
        int RUDD = (int)(((this.leftJoystick.Horizontal() + 1f) / 2f) * 256);

        RUDD += this.uiState.RUDDSeekbarValue * perParameters;
        if (RUDD < 128)
        {
            RUDD--;
        }
        if (RUDD > 128)
        {
            RUDD++;
        }
        if (RUDD > 255)
        {
            RUDD = 255;
        }
        else if (RUDD < 0)
        {
            RUDD = 0;
        }

        this.protocol.RUDD = (byte)RUDD;

        if (this.readyToTurnOut)
        {
            //Flip
            if (this.rightJoystick.Horizontal() >= 0.75f)
            {
                this.protocol.AIL = 255;
                this.beingTurnOut = true;
            }
            else if (this.rightJoystick.Horizontal() <= -0.75f)
            {
                this.protocol.AIL = 0;
                this.beingTurnOut = true;
            }
            else if (this.rightJoystick.Vertical() >= 0.75f)
            {
                this.protocol.ELE = 255;
                this.beingTurnOut = true;
            }
            else if (this.rightJoystick.Vertical() <= -0.75f)
            {
                this.protocol.ELE = 0;
                this.beingTurnOut = true;
            }

            if (this.beingTurnOut)
            {
                this.readyToTurnOut = false;
                // Both flip bits are raised together. StartTurnOut clears them 0.3 s later.
                this.protocol.FLAG |= (byte)TURN_OUT;
                this.protocol.FLAG |= (byte)TURN_OUT2;
                this.StartCoroutine(this.StartTurnOut());
            }
        }
        else
        {
        }

        if (this.noHeadMode)
        {
            // These bits are rewritten every frame from the mode flags, so they never need a
            // separate reset.
            this.protocol.FLAG |= (byte)NO_HEAD;
        }
        else
        {
            this.protocol.FLAG &= (byte)~NO_HEAD;
        }
        if (this.oneKeyReturn)
        {
            this.protocol.FLAG |= (byte)RETURN_BACK;
        }
        else
        {
            this.protocol.FLAG &= (byte)~RETURN_BACK;
        }
        // 暂停的时候退出画图模式
        if(this.pause && this.drawingMode)
        {
            // Drawing mode is left as soon as the controller is paused.
            this.OnDrawingModeButtonClick(this.drawingButton);
        }

        if(this.dataClient != null)
        {
            this.dataClient.pause = this.pause; // APP退到后台的时候暂停发送数据
        }
        
    }

    /// <summary>
    /// Single-bit masks for the FLAG byte, taking bits 0 to 7 in order: TURN_OUT is 8, NO_HEAD 16,
    /// RETURN_BACK 32, TURN_OUT2 64 and CORRECTION 128.
    /// </summary>
    private static int TAKE_OFF = 1;
    private static int LAND = TAKE_OFF << 1;
    private static int STOP = TAKE_OFF << 2;
    //翻转
    private static int TURN_OUT = TAKE_OFF << 3;

    //无头
    private static int NO_HEAD = TAKE_OFF << 4;

    //一键返航
    private static int RETURN_BACK = TAKE_OFF << 5;

    //翻还原
    private static int TURN_OUT2 = TAKE_OFF << 6;

    //陀螺仪校正;
    private static int CORRECTION = TAKE_OFF << 7;

    /// <summary>
    /// Sends the current packet at the `duration` rate. BitConverter.ToString gives uppercase hex
    /// pairs joined by '-', which are rejoined with spaces, so bytes 0x80 0xFF are sent as "80 FF".
    /// </summary>
    private void FixedUpdate()
    {
		this.cost += Time.fixedDeltaTime;
		if (this.cost >= this.duration)
		{
            this.cost = 0;
            if (remoteDevice !=null && remoteDevice.isConnected && !this.pause)
            {
                string[] msgs = System.BitConverter.ToString(this.protocol.data).Split('-');
                if (JLRemoteDevice.isVerified)
                {
                    this.dataClient.Send(string.Join(" ", msgs));
                }
            }
        }
        this.costAudio += Time.fixedDeltaTime;
        if (this.noHeadMode && this.costAudio >= 1)
        {
            this.costAudio = 0f;
            //add sound for nohead
            AudioManager.Instance.PlayTurn();
        }
    }

    /// <summary>
    /// Ends a flip pulse 0.3 s after it was triggered: it clears both flip bits, lets Update drive
    /// AIL/ELE again and resets the icon.
    /// </summary>
    private IEnumerator StartTurnOut()
    {
        yield return new WaitForSeconds(0.3f);
        this.protocol.FLAG &= (byte)~TURN_OUT;
        this.protocol.FLAG &= (byte)~TURN_OUT2;
        this.beingTurnOut = false;
        this.turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
    }

    /// <summary>
    /// Raises a FLAG bit for one second, then clears it. After a CORRECTION pulse it also unlocks
    /// the gyroscope button.
    /// </summary>
    private IEnumerator AddFlag(int flag)
    {
        this.protocol.FLAG |= (byte)flag;
        yield return new WaitForSeconds(1);
        this.protocol.FLAG &= (byte)~flag;
        if (flag == CORRECTION)
        {
            this.EnableGyroscope = false;
        }
    }

    public override void TakeOff()
    {
        base.TakeOff();
        // The take-off pulse is sent only in height-hold mode. Otherwise only the base class
        // handles the click.
        if (this.StaticHeightMode)
        {
            this.StartCoroutine(this.AddFlag(TAKE_OFF));
        }
    }

    public override void Land()
    {
        base.Land();
        if (this.StaticHeightMode)
        {
            this.StartCoroutine(this.AddFlag(LAND));
        }
    }

    public override void TurnOut()
    {
        base.TurnOut();
        // Ignored during a running flip pulse. Otherwise each call toggles the armed state, and
        // arming starts a 4 s timeout.
        if (this.beingTurnOut)
        {
            return;
        }
        this.readyToTurnOut = !this.readyToTurnOut;
        if (this.readyToTurnOut)
        {
            this.turnOutButton.GetComponent<Image>().sprite = openTurnOut;
            this.StartCoroutine(this.TurnOutReset());
        }
        else
        {
            this.protocol.FLAG &= (byte)~TURN_OUT;
            this.protocol.FLAG &= (byte)~TURN_OUT2;
            this.turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
        }
    }

    private IEnumerator TurnOutReset()
    {
        yield return new WaitForSeconds(4);
        // Disarms a flip that was armed but not triggered within 4 s.
        if (!beingTurnOut)
        {
            this.protocol.FLAG &= (byte)~TURN_OUT;
            this.protocol.FLAG &= (byte)~TURN_OUT2;
            this.beingTurnOut = false;
            this.turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
            this.readyToTurnOut = false;
        }
    }

    public override void Stop()
    {
        base.Stop();
        Debug.Log("Stop");
        // In height-hold mode this sends the STOP pulse and also leaves drawing mode, so the path
        // no longer steers.
        if (this.StaticHeightMode)
        {
            this.StartCoroutine(this.AddFlag(STOP));
            if (this.drawingMode)
            {
                this.OnDrawingModeButtonClick(this.drawingButton);
            }
        }
    }

    public void ShowToast(string text)
    {
    }

    public void OnRecordError(int state, string text)
    {
        this.ShowToast("录像出错");
        Debug.Log("state " + state + " text " + text);
    }

    public override void OnPhotoClick(Button button)
    {
        base.OnPhotoClick(button);
        AudioManager.Instance.PlayerShutter();
        // An online SD card takes the photo on the card and reports through the callback;
        // otherwise TakePhoto is called. The error branch reads msg.args[1], so failure replies
        // are expected to carry a second argument.
        if (this.remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            this.remoteDevice.SDCardTakePhoto(new JLRemoteDevice.Finished((JLMessage msg) =>
            {
                if (msg.args[0].Equals(JLCommon.ARGS_TAKE_PHOTO_SUCCESS))
                {
                    this.ShowToast("SD卡拍照成功");
                    GameObject toast = Instantiate<GameObject>(this.toastPrefab);
                    Toast toastComponent = toast.GetComponent<Toast>();
                    toast.GetComponentInChildren<Text>().text = "SD卡拍照成功";
                    toastComponent.Show(1);
                    Toast.ShowToast("SD卡拍照成功", 1);
                }
                else
                {
                    this.ShowToast("错误：" + msg.args[1]);
                    GameObject toast = Instantiate<GameObject>(this.toastPrefab);
                    Toast toastComponent = toast.GetComponent<Toast>();
                    toast.GetComponentInChildren<Text>().text = "错误：" + msg.args[1];
                    toastComponent.Show(1);
                }
            }));
        }
        else
        {
            this.remoteDevice.TakePhoto();
        }
    }

    /// <summary>
    /// Polls the device's recording time every 0.5 s for the recording panel. It ends on the first
    /// check after recording becomes false.
    /// </summary>
    IEnumerator RecordingCounter()
    {
        while (this.recording)
        {
            this.recodingGroup.GetComponent<RecordGroup>().recordingTime = this.remoteDevice.GetRecordingTime();
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void VALLATRODeviceRecord(Button button)
    {
        // With an SD card online, recording toggles on the card depending on the device's reported
        // record state. Without a card, it toggles phone-side recording of the stream.
        if (this.remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            if (!this.remoteDevice.sdCardRecordState.Equals(JLCommon.ARGS_IN_RECORDING))
            {
                this.remoteDevice.SDCardStartRecord(new JLRemoteDevice.Finished((JLMessage msg) =>
                {
                    if (msg.args[0].Equals(JLCommon.ARGS_START_RECORD_SUCCESS))
                    {
                        ShowToast(I18n.Instance.s("SDCardStartRecord"));
                        this.recording = true;
                        this.recodingGroup.SetActive(true);
                        this.recodingGroup.GetComponent<RecordGroup>().StartRecord();
                        this.StartCoroutine(this.RecordingCounter());
                    }
                    else
                    {
                        ShowToast("错误: " + msg.args[1]);
                    }
                }));
            }
            else
            {
                this.remoteDevice.SDCardStopRecord(new JLRemoteDevice.Finished((JLMessage msg) =>
                {
                    if (msg.args[0].Equals(JLCommon.ARGS_STOP_RECORD_SUCCESS))
                    {
                        ShowToast(I18n.Instance.s("SDCardStopRecord"));
                    }
                    else
                    {
                        ShowToast("错误: " + msg.args[1]);
                    }
                    // The local recording state and panel are reset whether or not the stop
                    // succeeded.
                    this.recording = false;
                    this.recodingGroup.GetComponent<RecordGroup>().recordingTime = 0;
                    this.recodingGroup.SetActive(false);
                    this.recodingGroup.GetComponent<RecordGroup>().StopRecord();
                }));
            }
        }
        else
        {
            //无卡录像
            if (!this.remoteDevice.IsRecording)
            {
                // Opens the live stream first if it is closed, then starts the no-card recording.
                if (!this.rtPlayControl.IsRTStreamOpened)
                {
                    this.rtPlayControl.StartRTPlay();
                }
                this.remoteDevice.StartNoCardRecord();

                this.recording = true;
                ShowToast(I18n.Instance.s("StartRecord"));
                this.recodingGroup.SetActive(true);
                this.recodingGroup.GetComponent<RecordGroup>().StartRecord();
                this.StartCoroutine(this.RecordingCounter());
            }
            else
            {
                this.remoteDevice.StopNoCardRecord();
                this.recording = false;
                this.recodingGroup.GetComponent<RecordGroup>().recordingTime = 0;
                ShowToast(I18n.Instance.s("StopRecord"));
                this.recodingGroup.SetActive(false);
                this.recodingGroup.GetComponent<RecordGroup>().StopRecord();
            }
        }
    }

    public override void OnRecordClick(Button button)
    {
        base.OnRecordClick(button);
        // These devices use the SD-card-aware path. All others always record without a card.
        if (App.isVALLATRODevice)
        {
            this.VALLATRODeviceRecord(button);
            return;
        }
        if (!this.remoteDevice.IsRecording)
        {
            if (!this.rtPlayControl.IsRTStreamOpened)
            {
                this.rtPlayControl.StartRTPlay();
            }
            this.remoteDevice.StartNoCardRecord();
            this.recording = true;
            ShowToast(I18n.Instance.s("StartRecord"));
            this.recodingGroup.SetActive(true);
            this.recodingGroup.GetComponent<RecordGroup>().StartRecord();
            this.StartCoroutine(this.RecordingCounter());
        }
        else
        {
            this.remoteDevice.StopNoCardRecord();
            this.recording = false;
            ShowToast(I18n.Instance.s("StopRecord"));
            this.recodingGroup.SetActive(false);
            this.recodingGroup.GetComponent<RecordGroup>().StopRecord();
        }
    }

    public override void OnPreviewClick(Button button)
    {
        base.OnPreviewClick(button);
        // The preview icon follows the stream state, which is read before it is toggled.
        if (this.rtPlayControl.IsRTStreamOpened)
        {
            this.rtPlayControl.StopRTPlay();
            button.GetComponent<Image>().sprite = closePreviewSprite;
        }
        else
        {
            this.rtPlayControl.StartRTPlay();
            button.GetComponent<Image>().sprite = openPreviewSprite;
        }
    }

    /// <summary>
    /// GetComponentsInChildren also returns components on com's own object. Those are skipped, so
    /// this returns the first match on a descendant, or null if there is none.
    /// </summary>
    public T GetComponentInChild<T>(Component com) where T : Component
    {
        foreach (T t in com.GetComponentsInChildren<T>())
        {
            if (t.gameObject != com.gameObject)
            {
                return t;
            }
        }
        return null;
    }

    #region Button events

    public override void OnStaticHeightClick(Button button)
	{
		this.StaticHeightMode = !this.StaticHeightMode;
	}

	public override void OnGravityClick(Button button)
	{
		this.GravityMode = !this.GravityMode;
	}

    public override void OnRevButtonClick(Button button)
	{
        this.rtPlayControl.reverse = !this.rtPlayControl.reverse;
	}

	public override void OnVRButtonClick(Button button)
	{
        Debug.Log("OnVRButtonClick");
        // In VR mode the control panel is forced hidden by clicking showHideButton while its label
        // reads "On", and the button is locked. Leaving VR clicks it back when the label reads
        // "Off" and unlocks it.
        this.rtPlayControl.VRMode = !this.rtPlayControl.VRMode;
		this.vrMode = this.rtPlayControl.VRMode;
		if (this.vrMode && this.showHideButton.GetComponentInChildren<Text>().text.Equals("On"))
		{
			this.showHideButton.onClick.Invoke();
			this.showHideButton.interactable = false;
		}
		if (!this.vrMode && this.showHideButton.GetComponentInChildren<Text>().text.Equals("Off"))
		{
			this.showHideButton.onClick.Invoke();
			this.showHideButton.interactable = true;
		}
	}

	public override void OnNoHeadButtonClick(Button button)
	{
        Debug.Log("nohead");
		this.noHeadMode = !this.noHeadMode;
	}

	public override void OnGyroscopeButtonClick(Button button)
	{
		// Does nothing while a correction is already running. EnableGyroscope stays true for the 1
		// s CORRECTION pulse.
		if (!this.EnableGyroscope)
		{
			this.EnableGyroscope = true;
			this.StartCoroutine(this.AddFlag(CORRECTION));
		}
	}

	public override void OnSpeedButtonClick(Button button)
	{
		// Cycles through the speeds: 2 goes to 0, then 1, then 2.
		this.speedIndex = (this.speedIndex + 1) % this.speedValues.Length;
	}

    public override void OnSizeModeButtonClick(Button button)
    {
        // Toggles between VGA and 720P. UpdateChanged applies the new size mode.
        if (this.rtPlayControl.SizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA))
        {
            this.rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_720P;
        }
        else
        {
            this.rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_VGA;
        }
        this.rtPlayControl.UpdateChanged();
    }

    public override void OnDrawingModeButtonClick(Button button)
    {
        // Entering drawing mode hides the direction stick group (unless the debug view is on) and
        // stops it catching touches, so strokes reach the line renderer. Leaving re-centres the
        // stick and clears the path.
        this.drawingMode = !this.drawingMode;
        if (this.drawingMode)
        {
            if (!App.showDebugView)
            {
                this.dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 0;
            }
            this.dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = false;
            this.uiLineRenderer.gameObject.SetActive(true);
            this.littleDrone.gameObject.SetActive(true);
            button.GetComponent<Image>().sprite = openDrawingSprite;
        }
        else
        {
            if (!App.showDebugView)
            {
                this.dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 1;
            }
            this.dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
            this.rightJoystick.InputVector = new Vector2(0, 0);
            this.uiLineRenderer.Reset();
            this.littleDrone.GetComponent<MoveOnPath>().Hide();
            this.uiLineRenderer.gameObject.SetActive(false);
            this.littleDrone.gameObject.SetActive(false);
            button.GetComponent<Image>().sprite = closeDrawingSprite;
        }
    }

    void OnPathMoveStarted()
    {
        // Vector2.zero marks "no previous point", so the next update only records its point.
        this.prePoint = Vector2.zero;
    }

    void OnPathMoveUpdated(Vector2 point)
    {
        // The steering direction comes from consecutive path points. For example, from (10,0) to
        // (13,4) the direction is (3,4), which normalizes to (0.6,0.8) and is scaled by 0.4 to
        // give (0.24,0.32). A point exactly at the origin counts as a first point.
        if (prePoint == Vector2.zero)
        {
            this.prePoint = point;
            return;
        }
        Vector2 direction = point - this.prePoint;
        direction = direction.normalized;
        this.rightJoystick.InputVector = direction * drawModeDirectionScale;
        this.prePoint = point;
    }

    void OnPathMoveEnded()
    {
        // Re-centres the right stick when the path ends, so the device stops moving sideways.
        this.rightJoystick.InputVector = new Vector2(0, 0);
    }

    private Vector2 prePoint;

    public override void OnVoiceButtonClick(Button button)
    {
		// The icon shows the action the next press will take. Starting also shows the speech hint
		// text for 4 s.
		if (this.pocketSphinx.isRecognizing)
		{
			this.pocketSphinx.Stop();
            button.GetComponent<Image>().sprite = openSpeechSprite;
		}
		else
		{
			this.pocketSphinx.StartListening();
            button.GetComponent<Image>().sprite = closeSpeechSprite;
            this.RunAction(() =>
            {
                this.speechText.gameObject.SetActive(true);
            }, () =>
            {
                this.speechText.gameObject.SetActive(false);
            }, 4);
		}
    }

    public override void OnReturnBackButtonClick(Button button)
    {
        this.oneKeyReturn = !this.oneKeyReturn;
    }

    #endregion

    public override void OnControlWrapperHide(bool isHide)
    {
        base.OnControlWrapperHide(isHide);
        // When the controls reappear in height-hold mode, the throttle spring-back is restored and
        // the stick re-centred, since the mode setter skips the joystick while controls are
        // hidden.
        if(!isHide && this.StaticHeightMode)
        {
            this.leftJoystick.bounceVertical = true;
            this.leftJoystick.InputVector = new Vector2(0, 0);
        }
    }
}
