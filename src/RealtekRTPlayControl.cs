/*
 * Drives live RTSP playback through an IjkPlayer for the Realtek hardware path and shows its
 * statistics. Start schedules RefreshHUD every half second and SetCanPlay after 0.1 seconds.
 * SetCanPlay loads the stream from the device's rtspAddress, and Update starts playback once the
 * player reports ready. When the player raises onEnd, Complete reloads the same address and shows
 * a five-second toast.
 */
using UnityEngine;
using UnityEngine.UI;

public class RealtekRTPlayControl : MonoBehaviour
{
	public IjkPlayer ijkPlayer;

	public RealtekRemoteDevice remoteDevice;
	public Text fpsText;
	public Text delayText;
	
	/*ui*/
	public GameObject toastPrefab;
	/*end*/
	/*统计*/
	public Text statisticFps;
	public Text statisticVcache;
	public Text statisticAcache;
	public GameObject statisticObj;
	/*end*/
	
	public bool IsRTStreamOpened
	{
		get {
			return ijkPlayer.IsPlaying();
		}
	}

	private void Awake()
	{
		// Taken from the singleton at Awake, which replaces any value assigned in the Inspector.
		remoteDevice = RealtekRemoteDevice.GetInstance();
	}

	//刷新在线直播的状态
	private void RefreshHUD()
	{
		if (ijkPlayer.state == IjkPlayer.STATE_PLAYING)
		{
			float fps = ijkPlayer.ijkmp_get_property_float(IjkPlayer.FFP_PROP_FLOAT_VIDEO_DECODE_FRAMES_PER_SECOND);
			float tcpSpeed = ijkPlayer.ijkmp_get_property_float(IjkPlayer.FFP_PROP_FLOAT_VIDEO_OUTPUT_FRAMES_PER_SECOND);
			statisticFps.text = "fps: " + string.Format("{0:F2}/{1:f2}", fps, tcpSpeed);

			// The cached-duration reading is the value printed with "ms" and as the delay, and the
			// packet count follows it; for example, 120 and 6 show as "v-cache: 120ms 6packets".
			long vcacheTimeMsec = ijkPlayer.ijkmp_get_property_int64(IjkPlayer.FFP_PROP_INT64_VIDEO_CACHED_PACKETS);
			long vcacheBytes = ijkPlayer.ijkmp_get_property_int64(IjkPlayer.FFP_PROP_INT64_VIDEO_CACHED_DURATION);
			statisticVcache.text = "v-cache: " + vcacheBytes + "ms " + vcacheTimeMsec + "packets";
			
			long acacheTimeMsec = ijkPlayer.ijkmp_get_property_int64(IjkPlayer.FFP_PROP_INT64_AUDIO_CACHED_PACKETS);
			long acacheBytes = ijkPlayer.ijkmp_get_property_int64(IjkPlayer.FFP_PROP_INT64_AUDIO_CACHED_DURATION);
			statisticAcache.text = "a-cache: " + acacheBytes + "ms " + acacheTimeMsec + "packets";

			delayText.text = vcacheBytes + "ms delay";
		}
	}

	
    public bool canPlay;
    private void SetCanPlay()
    {
        canPlay = true;
		if (ijkPlayer.state != IjkPlayer.STATE_PLAYING)
		{
			// Realtek_Delay defaults to 5 when unset and sets minFrames before the load.
			ijkPlayer.minFrames = PlayerPrefs.GetInt("Realtek_Delay",5);
			Debug.Log("加载RTSP 最大延迟 " + ijkPlayer.minFrames);
			ijkPlayer.videoPath = remoteDevice.rtspAddress;
			ijkPlayer.VideoLoad();
		}
	}
	
	private void Start()
	{
		InvokeRepeating("RefreshHUD", 0, 0.5f);
		Invoke("SetCanPlay", 0.1f);
	}

	void Update ()
	{
		// All playback handling here is skipped unless App.hardware is Realtek, although the
		// RefreshHUD and SetCanPlay calls scheduled in Start still run.
		if (App.hardware != HardwardType.Realtek) {
			return;
		}
		// canPlay keeps playback from starting before SetCanPlay has run; while the player stays
		// ready, VideoStart is called on each frame.
		if (ijkPlayer.state == IjkPlayer.STATE_READY && canPlay)
		{
			Debug.Log("播放RTSP");
			// Realtek_Mute defaults to 0 when unset.
			ijkPlayer.SetMute(PlayerPrefs.GetInt("Realtek_Mute", 0));
			ijkPlayer.VideoStart();
			RawImage img = GetComponent<RawImage>();
			//RTSP画面一般是90度，为了兼容我们显示横屏，这里进行特殊处理
			if (img) {
				img.gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
			}
		}
		if (ijkPlayer.state == IjkPlayer.STATE_PLAYING)
		{
			//更新视频区域头部信息
			fpsText.text = ijkPlayer.fps + " fps";
		}
    }

	private void OnDisable()
	{	
		// Removes the listener added in OnEnable, so a disabled control does not reload the
		// stream.
		ijkPlayer.onEnd.RemoveListener(Complete);
	}

	void OnEnable ()
	{
		Debug.Log ("RealtekRTPlayControl OnEnable");
		ijkPlayer.onEnd.AddListener(Complete);
	}

	/**
	 * 停止rtsp播放
	 */
	public void StopRTPlay() {
		ijkPlayer.VideoPause();
	}
	/**
	 * 开始rtsp播放
	 */
	public void StartRTPlay() {
		// Toggles playback, so calling this while the stream is playing pauses it.
		if (ijkPlayer.IsPlaying ()) {
			ijkPlayer.VideoPause ();
		} else {
			ijkPlayer.VideoStart ();
		}
	}

	public void Complete() {
		Debug.Log ("Complete");
		// Reloading sets the player back through its load path; Update then starts playback again
		// once the state returns to ready.
		ijkPlayer.videoPath = remoteDevice.rtspAddress;
		ijkPlayer.VideoLoad();
		GameObject obj = Instantiate(toastPrefab);
		Text text = obj.GetComponentInChildren<Text>();
		text.text = "RTSP断开，请靠近飞行器";
		Toast toast = obj.GetComponent<Toast>();
		toast.Show(5);
	}
}
