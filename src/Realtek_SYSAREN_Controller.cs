/*
 * Turns the on-screen joysticks into control packets. Each frame the stick positions go into the
 * shared protocol singleton. On a fixed timer its packet is wrapped in a setParam JSON command and
 * posted to the device, but only on the matching wifi, while unpaused and under the in-flight
 * limit. Command buttons raise a flag bit for one second so successive packets carry it. Photo,
 * record and preview buttons drive the video player, with toasts and a recording overlay as
 * feedback.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MiniJSON;


public class Realtek_SYSAREN_Controller : ProtocolController
{

    /// <summary>
    /// Single-bit flags that are OR-ed into the packet's FLAG byte: 1, 2, 4, 8, 16 and 128.
    /// </summary>
    private static int TAKE_OFF = 1;
    private static int LAND = TAKE_OFF << 1;
    private static int STOP = TAKE_OFF << 2;
    private static int TURN_OUT = TAKE_OFF << 3;
    private static int NO_HEAD = TAKE_OFF << 4;
    private static int CORRECTION = TAKE_OFF << 7;

    public RealtekRemoteDevice remoteDevice;

    public RealtekRTPlayControl rtPlayControl;

    public Joystick leftJoystick;
    public Joystick rightJoystick;

    public GameObject toastPrefab;

    public GameObject recodingGroup;

    /// <summary>
    /// Send interval in seconds of fixed-step time, and how many posts may await a reply at once.
    /// </summary>
    public float duration = 0.04f;
	public int maxSendCount = 5;

    private float cost = 0;

    public Text usedTimeText;
    private int usedSendCount = 0;

    private float endTime;

    private SYSAREN_Protocol protocol;
    public string realtekWifiName;

    void Start()
    {
        Umeng.GA.StartLevel("720模式");

        protocol = SYSAREN_Protocol.Instance;

        recodingGroup.SetActive(false);
        usedTimeText.gameObject.SetActive(true);

        Debug.Log("Realtek_SYSAREN_Controller Start");
        remoteDevice = RealtekRemoteDevice.GetInstance();
    }

    void Update()
    {
        // Maps each axis from -1..1 to a byte: -1 gives 0, 1 gives 255, and a centred 0 gives
        // 127.5, which the cast cuts to 127.
        protocol.AIL = (byte)((rightJoystick.Horizontal() + 1) / 2 * 255);
        protocol.ELE = (byte)((rightJoystick.Vertical() + 1) / 2 * 255);
        protocol.THR = (byte)((leftJoystick.Vertical() + 1) / 2 * 255);
        protocol.RUDD = (byte)((leftJoystick.Horizontal() + 1) / 2 * 255);
    }

    void FixedUpdate()
    {
        cost += Time.fixedDeltaTime;

        // With a 0.02 s fixed step and a duration of 0.04 this fires every second step; resetting
        // to 0 drops any overshoot instead of carrying it.
        if (cost >= duration)
        {

            cost = 0;

            Dictionary<string, object> obj = new Dictionary<string, object>();
            obj["command"] = "setParam";
            obj["data"] = protocol.data;

            string json = Json.Serialize(obj);

            // The SSID match ignores case and only needs to contain the configured wifi name. Off
            // that network, when paused, or with maxSendCount posts outstanding, this tick's
            // packet is not sent and is not queued.
            string ssid = GetComponent<NativeHelper>().GetWifiSSID().ToLower();
            if (ssid.Contains(realtekWifiName.ToLower()) && !pause && usedSendCount < maxSendCount)
            {
                Debug.Log("发送数据");

                usedSendCount++;
                float startTime = Time.timeSinceLevelLoad;

                remoteDevice.Post("/cgi-bin/ufoCtrl.cgi", json, delegate (string error, string msg) {
                    if (!string.IsNullOrEmpty(error))
                    {
                        Debug.LogError("Post error: " + error);
                    }
                    else
                    {

                    }

                    // Runs on error and on success alike, so each answered post releases its slot
                    // and shows its own round trip in whole milliseconds, timed from the start
                    // time it captured.
                    endTime = Time.timeSinceLevelLoad;

                    float used = endTime - startTime;
                    usedTimeText.text = "用时: " + (int)(used * 1000) + "ms";
                    usedSendCount--;
                });

            }
        }

    }

    /// <summary>
    /// Keeps one flag bit set for a second, about 25 send ticks at the 0.04 s interval, then clears
    /// only that bit.
    /// </summary>
    private IEnumerator AddFlag(int flag)
    {
        protocol.FLAG |= (byte)flag;

        yield return new WaitForSeconds(1f);
        protocol.FLAG &= (byte)(~flag);
    }

    public override void TakeOff()
    {
        StartCoroutine(AddFlag(TAKE_OFF));
    }

    public override void Land()
    {
        StartCoroutine(AddFlag(LAND));
    }

    public override void TurnOut()
    {
        StartCoroutine(AddFlag(TURN_OUT));
    }

    /// <summary>
    /// Each toast is a new prefab instance shown for one second; the text variants overwrite its
    /// first child Text.
    /// </summary>
    public void ShowToast()
    {
        GameObject toast = GameObject.Instantiate(toastPrefab);
        Toast t = toast.GetComponent<Toast>();

        t.Show(1f);
    }

    public void ShowStartRecordToast()
    {
        GameObject toast = GameObject.Instantiate(toastPrefab);

        Toast t = toast.GetComponent<Toast>();

        Text text = toast.GetComponentInChildren<Text>();
        text.text = "开始录像";

        t.Show(1f);
    }

    public void ShowStopRecordToast()
    {
        GameObject toast = GameObject.Instantiate(toastPrefab);

        Toast t = toast.GetComponent<Toast>();

        Text text = toast.GetComponentInChildren<Text>();
        text.text = "停止录像";

        t.Show(1f);
    }

    public void ShowToast(string text)
    {
        GameObject toast = GameObject.Instantiate(toastPrefab);

        Toast t = toast.GetComponent<Toast>();

        Text toastText = toast.GetComponentInChildren<Text>();
        toastText.text = text;

        t.Show(1f);
    }

    public void OnRecordError(int state, string text)
    {
        ShowToast("录像出错");
        Debug.Log("state " + state + " text " + text);
    }

    public void OnDeviceConnected()
    {
    }

    public override void OnPhotoClick(Button button)
    {
        base.OnPhotoClick(button);

        IjkPlayer player = rtPlayControl.GetComponent<IjkPlayer>();
        // The save path is set before capturing, so the photo goes to the device's media path.
        player.SetRecordSavePath(remoteDevice.GetMediaPath());
        player.TakePhoto();

        ShowToast("拍照成功");
    }

    public override void OnRecordClick(Button button)
    {
        base.OnRecordClick(button);

        IjkPlayer player = rtPlayControl.GetComponent<IjkPlayer>();
        player.SetRecordSavePath(remoteDevice.GetMediaPath());

        // The player's own recording state picks the branch: Record(0) stops, Record(1) starts,
        // and the overlay and its timer follow.
        if (player.IsRecording())
        {
            player.Record(0);

            ShowStopRecordToast();
            recodingGroup.SetActive(false);
            recodingGroup.GetComponent<RecordGroup>().StopRecord();
        }
        else
        {
            player.Record(1);

            ShowStartRecordToast();
            recodingGroup.SetActive(true);
            recodingGroup.GetComponent<RecordGroup>().StartRecord();
        }


    }

    public override void OnPreviewClick(Button button)
    {
        base.OnPreviewClick(button);

        // Toggles the live stream from its current state and sets the button sprite to match.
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
}
