/*
 * Runs live video playback from a remote device: it opens and closes the device's stream by
 * command, tracks the stream's state from the device's replies, and draws each new frame into one
 * RawImage or two side-by-side ones. StartRTPlay only asks for status, and OnReceive decides from
 * the reply whether to send the open command. UpdateChanged closes an open stream and sets
 * wantToRePlay, and the close reply in OnReceive then reopens it with the current settings. Size,
 * quality and voice settings are saved in PlayerPrefs and read back in OnEnable. Update refreshes
 * the statistics text once a second and polls for new frames on every call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

public class JLRTPlayControl : MonoBehaviour {
	[Serializable]
	public class RTStreamOpenEvent : UnityEvent {

	}

	[Serializable]
	public class RTStreamCloseEvent : UnityEvent {

	}

	[Serializable]
	public class RTSettingChangedEvent : UnityEvent {

	}

	[Serializable]
	public class RTStreamBrokenEvent : UnityEvent {

	}

	/// <summary>
	/// onRTStreamOpened and onSettingChanged fire on every successful open-status reply, not just
	/// the first one, so listeners may run many times.
	/// </summary>
	public RTStreamOpenEvent onRTStreamOpened;
	public RTStreamCloseEvent onRTStreamClosed;
	public RTSettingChangedEvent onSettingChanged;
	public RTStreamBrokenEvent onStreamBroken;
	public bool autoPlayWhenConnected = false;

	private JLRemoteDevice remoteDevice;
	/// <summary>
	/// Each flag is used once and then cleared. wantToPlay is cleared by the next successful
	/// open-status reply, and wantToRePlay by the next close reply with result "0".
	/// </summary>
	private bool wantToPlay = false;
	private bool wantToRePlay = false;
	/// <summary>
	/// Taken from the status reply. The external texture uses them only when it is first created.
	/// </summary>
	private int width;
	private int height;
	private bool isRTStreamOpened = false;
	private int lightLevel;
	private int frameRate;
	private bool isSupportHD = false;
	private Texture2D videoTexture = null;
	private bool isVoiceOpened = false;
	private int videoTextureID = 0;

	/// <summary>
	/// Holds the first argument of the latest message for each message name. Later messages with
	/// the same name overwrite earlier ones.
	/// </summary>
	private Dictionary<string, string> status = new Dictionary<string, string>();
	/// <summary>
	/// Set by OnVerified. It makes the next status reply take the device's own size and quality and
	/// save them.
	/// </summary>
	private bool initState = false;
	private string videoQuality = JLCommon.ARGS_RT_STREAM_OPEN_HD;
	private string sizeMode = JLCommon.ARGS_RT_STREAM_VGA;
	private NativeHelper nativeHelper; 
	private long frames = 0;
	private float timeUsed = 0;
	public long fps = 0;
	public Text fpsText;

	/// <summary>
	/// Update overwrites this every second from the packet count, so the Inspector value lasts only
	/// until the first stats tick.
	/// </summary>
	public float refreshInterval = 0.035f;
	private float frameTime = 0;
	public bool reverse = false;
	public bool vrMode;
	public RawImage leftImage;
	public RawImage rightImage;
	public RawImage mainImage;
	public bool VRMode {
		get {
			return vrMode;
		}
		// leftImage, rightImage and mainImage must all be assigned, because the setter uses each
		// of them.
		set {
			vrMode = value;
			if (vrMode) {
				leftImage.gameObject.SetActive (true);
				rightImage.gameObject.SetActive (true);
				mainImage.gameObject.SetActive (false);
			} else {
				leftImage.gameObject.SetActive (false);
				rightImage.gameObject.SetActive (false);
				mainImage.gameObject.SetActive (true);
			}
		}
	}
	public bool IsRTStreamOpened
	{
		get {
			return isRTStreamOpened;
		}
	}

	public string VideoQuality
	{
		get {
			return videoQuality;
		}

		// The setter only saves the value. The device gets the new quality the next time an open
		// command is sent, for example through UpdateChanged.
		set {
			videoQuality = value;
			Debug.Log ("videoQuality " + videoQuality);
			PlayerPrefs.SetString ("JL_VideoQuality", value);
		}
	}

	public string SizeMode
	{
		get {
			return sizeMode;
		}
		set {
			sizeMode = value;
			PlayerPrefs.SetString ("JL_SizeMode", value);
		}
	}

	public bool IsSupportHD {
		get {
			return isSupportHD;
		}
	}
		
	// 用户在界面改变视频的大小/采样/声音状态时余调用
	public void UpdateChanged() {
		// If the stream is open, it is closed first, and the close reply sends the open command
		// again. If it is closed, the open and voice commands go out at once. isVoiceOpened is
		// read from PlayerPrefs only in OnEnable.
		if (isRTStreamOpened) {
			wantToRePlay = true;
			StopRTPlay ();
		} else {
			remoteDevice.SendCommand(JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_RT_STREAM_OPEN,
				videoQuality, sizeMode);
			if (isVoiceOpened) {
				remoteDevice.SendCommand(JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_CONTROL_RTS_VOICE,
					JLCommon.ARGS_OPEN_RTS_VOICE);
			} else {
				remoteDevice.SendCommand(JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_CONTROL_RTS_VOICE,
					JLCommon.ARGS_CLOSE_RTS_VOICE);
			}
		}
	}

	public void ScheduleCheckStreamState() {
		Debug.Log ("检查播放状态");
		NotificationCenter.Instance.Post ("Message", "检查播放状态");
		// wantToPlay is not set here, so the reply updates the state but never starts the stream.
		remoteDevice.RequestStatus (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_RT_STREAM_OPEN);
	}

	// 开始播放
	public void StartRTPlay() {
		if (!isRTStreamOpened) {
			wantToPlay = true;
			// No open command is sent here. The status reply handled in OnReceive sends it if the
			// device reports that the stream is closed.
			remoteDevice.RequestStatus(JLCommon.CTP_ID_DEFAULT,JLCommon.CMD_RT_STREAM_OPEN);
		}
	}

	// 停止播放
	public void StopRTPlay() {
		if (isRTStreamOpened) {
			remoteDevice.SendCommand(JLCommon.CTP_ID_DEFAULT,JLCommon.CMD_RT_STREAM_CLOSE,
				JLCommon.ARGS_RT_STREAM_CLOSE);
			remoteDevice.SendCommand(JLCommon.CTP_ID_DEFAULT,JLCommon.CMD_CONTROL_RTS_VOICE,
				JLCommon.ARGS_CLOSE_RTS_VOICE);
			// The flag is cleared at once, so Update stops fetching frames. SetRTPlayOn(false) and
			// onRTStreamClosed wait for the close reply.
			isRTStreamOpened = false;
		}
	}
	// Use this for initialization
	void Awake () {
		// All nine debug Text fields must be assigned, or this throws when debug view is off.
		if (!App.showDebugView) {
			rssiText.gameObject.SetActive (false);
			dataCacheText.gameObject.SetActive (false);
			imageCacheText.gameObject.SetActive (false);
			reuseImageCacheText.gameObject.SetActive (false);
			resolutionText.gameObject.SetActive (false);
			wifiSpeedText.gameObject.SetActive (false);
			dataSpeedText.gameObject.SetActive (false);
			packageCountText.gameObject.SetActive (false);
			zhenlvText.gameObject.SetActive (false);
		}
	}
	void Start () {
		Debug.Log ("JLRTPlayControl Start");
		// Runs the setter again so the images' visibility matches the vrMode value set in the
		// Inspector.
		VRMode = vrMode;
		// Finds the helper by GameObject name. Update needs it for the RSSI and Wi-Fi speed
		// readouts.
		nativeHelper = GameObject.Find ("NativeHelper").GetComponent<NativeHelper> ();
		JLBridge.SetBufferSize(1);
	}
		
	//监听jwgp事件
	void OnEnable () {
		remoteDevice = JLRemoteDevice.GetInstance ();
		remoteDevice.onConnect.AddListener (OnConnect);
		remoteDevice.onError.AddListener (OnError);
		remoteDevice.onReceive.AddListener (OnReceive);
		remoteDevice.onVerifyDevcie.AddListener (OnVerified);
		remoteDevice.onConnectionBroken.AddListener (OnConnectionBroken);

		// The first time, this stores VGA size and FLUENCY quality, and the stored values then
		// replace the field initializers below.
		if (string.IsNullOrEmpty (PlayerPrefs.GetString ("JL_SizeMode"))) {
			PlayerPrefs.SetString ("JL_SizeMode", JLCommon.ARGS_RT_STREAM_VGA);
		}
		if (string.IsNullOrEmpty (PlayerPrefs.GetString ("JL_VideoQuality"))) {
			PlayerPrefs.SetString ("JL_VideoQuality", JLCommon.ARGS_RT_STREAM_OPEN_FLUENCY);
		}
		isVoiceOpened = PlayerPrefs.GetInt ("JL_RTSVoiceOpened", 0) == 1;
		sizeMode = PlayerPrefs.GetString ("JL_SizeMode");
		videoQuality = PlayerPrefs.GetString ("JL_VideoQuality");
		Debug.Log ("videoQuality=" + videoQuality);
		Debug.Log ("isVoiceOpened=" + isVoiceOpened);
		// This covers enabling after the device is already verified. Otherwise OnVerified starts
		// playback.
		if (autoPlayWhenConnected && remoteDevice.isConnected && JLRemoteDevice.isVerified) {
			StartRTPlay ();
		}
	}


	//移除jwgp事件
	void OnDisable () {
		remoteDevice.onConnect.RemoveListener (OnConnect);
		remoteDevice.onError.RemoveListener (OnError);
		remoteDevice.onReceive.RemoveListener (OnReceive);
		remoteDevice.onVerifyDevcie.RemoveListener (OnVerified);
		remoteDevice.onConnectionBroken.RemoveListener (OnConnectionBroken);
		// The stream is stopped and playback turned off locally without waiting for the device's
		// close reply.
		StopRTPlay ();
		remoteDevice.SetRTPlayOn (false);
	}

	public Text rssiText;
	public Text dataCacheText;
	public Text imageCacheText;
	public Text reuseImageCacheText;
	public Text resolutionText;
	public Text wifiSpeedText;
	public Text dataSpeedText;
	public Text packageCountText;
	public Text zhenlvText;

	// Update is called once per frame
	void Update() {
		timeUsed += Time.deltaTime;
		// Once about a second has passed, frames becomes the fps value, and the packet and byte
		// counters are reset at the end of the block.
		if (timeUsed > 1f) {
			fps = frames;
			frames = 0;
			timeUsed = 0;
			if (fpsText != null) {
				fpsText.text = "fps: " + fps;
			}
			if (rssiText != null) {
				int rssi = nativeHelper.GetWifiRssi ();
				rssiText.text = "Rssi: " + rssi + "dB";
			}
			if (dataCacheText != null) {
				int latency = JLBridge.GetRTDataCaches ();
				// Each cached entry is counted as 40 ms. For example, 3 caches shows "延迟: 120 ms".
				dataCacheText.text = "JPEG数据缓存: " + JLBridge.GetRTDataCaches () + " 延迟: " + (latency * 40) + " ms";
			}
			if (reuseImageCacheText != null) {
				reuseImageCacheText.text = "重用图像缓存: " + JLBridge.GetReuseImageCaches ();
			}
			if (wifiSpeedText != null) {
				wifiSpeedText.text = "Wifi速度: " + nativeHelper.GetWifiSpeed () + "Mbps";
			}
			if (resolutionText != null) {
				resolutionText.text = "分辨率: " + JLBridge.GetImageWidth () + "x" + JLBridge.GetImageHeight ();
			}
			// Counts are per one-second window. More than 15 packets gives an interval of 0.04 s
			// (label 25), and 15 or fewer gives 0.066 s (label 15).
			if (JLBridge.GetPackageCount () > 15) {
				refreshInterval = 0.04f;
				zhenlvText.text = "控制帧率: 25";
			} else {
				refreshInterval = 0.066f;
				zhenlvText.text = "控制帧率: 15";
			}
			if (packageCountText != null) {
				packageCountText.text = "收到数据包: " + JLBridge.GetPackageCount () + "/s";
			}
			if (imageCacheText != null) {
				int imageCache = JLBridge.GetImageCaches ();
				imageCacheText.text = "图像缓存: " + imageCache;
			}
			if (dataSpeedText != null) {
				// Bytes are converted to KB. For example, 51200 bytes shows 50KB/s.
				dataSpeedText.text = "数据传输速率: " + JLBridge.GetReceiveDataCount () * 1f / 1024f + "KB/s";
			}
			JLBridge.SetPackageCount (0);
			JLBridge.SetReceiveDataCount (0);
		}

		frameTime += Time.deltaTime;
		// frameTime keeps growing while any of the three conditions fails, so a frame is taken as
		// soon as one is ready.
		if (frameTime >= refreshInterval && isRTStreamOpened && remoteDevice.HasFrameUpdated()) {
			frameTime = 0;
			int prevTextureID = videoTextureID;
			int textureID = remoteDevice.GetRTVideoTexture ();
			frames++;

			// A texture ID of 0 is skipped, but it has already been counted in frames.
			if (textureID != 0) {
				videoTextureID = textureID;
				if (videoTexture == null) {
					// The Texture2D is created once, using the width and height known at that
					// moment. Later frames only rebind the native handle.
					videoTexture = Texture2D.CreateExternalTexture (width, height, TextureFormat.RGB565, false, false, (IntPtr)textureID);
				} else {
					videoTexture.UpdateExternalTexture ((IntPtr)textureID);
				}
				videoTexture.wrapMode = TextureWrapMode.Clamp;
				videoTexture.filterMode = FilterMode.Bilinear;

				// Rotating 180 degrees about x flips the image. reverse adds another 180 degrees
				// about z.
				if (vrMode) {
					leftImage.texture = videoTexture;
					leftImage.color = Color.white;
					if (reverse) {
						leftImage.gameObject.transform.rotation = Quaternion.Euler (180, 0, 180);
					} else {
						leftImage.gameObject.transform.rotation = Quaternion.Euler (180, 0, 0);
					}
					rightImage.texture = videoTexture;
					rightImage.color = Color.white;
					if (reverse) {
						rightImage.gameObject.transform.rotation = Quaternion.Euler (180, 0, 180);
					} else {
						rightImage.gameObject.transform.rotation = Quaternion.Euler (180, 0, 0);
					}
				} else {
					mainImage.texture = videoTexture;
					mainImage.color = Color.white;
					if (reverse) {
						mainImage.gameObject.transform.rotation = Quaternion.Euler (180, 0, 180);
					} else {
						mainImage.gameObject.transform.rotation = Quaternion.Euler (180, 0, 0);
					}
				}
			}
		}
	}

	/// <summary>
	/// A successful open-status reply needs at least eight arguments: result, quality, stream
	/// state, width, height, light level, a divisor for the frame rate, and 720P support.
	/// </summary>
	public void OnReceive(JLMessage message) {
	
		status [message.name] = message.args [0];
		Debug.Log ("OnReceive" + message);
		if (message.name.Equals (JLCommon.CMD_RT_STREAM_OPEN)
			&& message.args [0].Equals (JLCommon.ARGS_RT_STREAM_OPEN_SUCCESS)) {

			// The device says the stream is closed while it is marked open here. wantToPlay is set
			// so the block below sends the open command again.
			if (isRTStreamOpened && message.args[2].Equals(JLCommon.ARGS_RT_STREAM_CLOSED)) {
				NotificationCenter.Instance.Post ("Message", "重新打开实时播放");
				wantToPlay = true;
			}

			if (message.args [2].Equals (JLCommon.ARGS_RT_STREAM_OPENED)) {
				NotificationCenter.Instance.Post ("Message", "播放中");
				isRTStreamOpened = true;
			} else {
				NotificationCenter.Instance.Post ("Message", "没播放");
				isRTStreamOpened = false;
			}
		
			Debug.Log ("isRTStreamOpened " + isRTStreamOpened);
			width = int.Parse (message.args [3]);
			height = int.Parse (message.args [4]);
			lightLevel = int.Parse (message.args [5]);
			// For example, an argument of 40000 gives a frame rate of 25.
			frameRate = 1000000 / int.Parse (message.args [6]);
			isSupportHD = message.args [7] == JLCommon.ARGS_NO_SUPPORT_720P ? false : true;
			PlayerPrefs.SetInt ("JL_SupportHD", isSupportHD ? 1 : 0);
			if (initState) {
				Debug.Log ("初始化状态");
				// With initState set, 1280x720 maps to 720P and any other size to VGA. The quality
				// comes from the second argument.
				if (width == 1280 && height == 720) {
					sizeMode = JLCommon.ARGS_RT_STREAM_720P;
				} else {
					sizeMode = JLCommon.ARGS_RT_STREAM_VGA;
				}

				videoQuality = message.args [1];
				Debug.Log ("sizeMode: " + sizeMode + "videoQuality: " + videoQuality);
				PlayerPrefs.SetString ("JL_SizeMode", sizeMode);
				PlayerPrefs.SetString ("JL_VideoQuality", videoQuality);
				initState = false;
			}

			remoteDevice.frameRate = frameRate;

			remoteDevice.videoWidth = width;
			remoteDevice.videoHeight = height;
			Debug.Log ("width: " + width + " height: " + height);
			resolutionText.text = "分辨率: " + width + "x" + height;

			if (wantToPlay) {
				wantToPlay = false;
				// The stream is marked open before the device confirms it. This lets the block
				// below turn on play and fire onRTStreamOpened in the same reply.
				if (!isRTStreamOpened) {
					isRTStreamOpened = true;

					// 开启实时JPEG采集模式  
					NotificationCenter.Instance.Post ("RtMessage", "quality " + videoQuality);
					remoteDevice.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_RT_STREAM_OPEN, videoQuality, sizeMode);

					if (isVoiceOpened) {
						Debug.Log ("open voice");
						remoteDevice.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_CONTROL_RTS_VOICE, JLCommon.ARGS_OPEN_RTS_VOICE);
					}
				}
			}

			if (isRTStreamOpened) {
				remoteDevice.SetRTPlayOn (true);
				onRTStreamOpened.Invoke ();
			}
			onSettingChanged.Invoke ();
		}

		// A close reply with result "0" counts as success. Any other result leaves the state as it
		// is.
		if (message.name.Equals (JLCommon.CMD_RT_STREAM_CLOSE) && message.args [0].Equals ("0")) {
		
			Debug.Log ("实时流关闭");
			isRTStreamOpened = false;

			remoteDevice.SetRTPlayOn (false);
			onRTStreamClosed.Invoke ();
			// This is the reopen path started by UpdateChanged. isRTStreamOpened stays false until
			// a later status reply reports the stream opened.
			if (wantToRePlay) {
				wantToRePlay = false;

				Debug.Log ("videoQuality " + videoQuality);
				// 开启实时JPEG采集模式
				remoteDevice.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_RT_STREAM_OPEN, videoQuality, sizeMode);

				if (isVoiceOpened) {
					Debug.Log ("open voice");
					remoteDevice.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_CONTROL_RTS_VOICE, JLCommon.ARGS_OPEN_RTS_VOICE);
				}
			}
		}
	}

	public void OnError(string error) {
	}

	public void OnConnect() {
		Debug.Log ("OnConnect");
	}

	public void OnVerified(bool isVerified) {
		Debug.Log ("OnVerified");
		// After verification the stream state is unknown, so it is reset. initState makes the next
		// reply adopt the device's settings.
		isRTStreamOpened = false;
		if (isVerified && autoPlayWhenConnected) {
			initState = true;
			StartRTPlay ();
		}
	}

	public void OnConnectionBroken() {
		Debug.Log ("JLRTPlayControl OnConnectionBroken");
		// Clearing the flag stops Update from fetching frames. Listeners are told through
		// onStreamBroken.
		isRTStreamOpened = false;
		onStreamBroken.Invoke ();
	}
}
