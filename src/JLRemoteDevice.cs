/*
 * Wraps the native JLBridge camera link in one persistent Unity component. Awake seeds a ten-byte
 * challenge, starts the bridge under this GameObject's name and adds listeners to the receive,
 * connect and error events. Replies that arrive through onReceive update the cached SD-card,
 * recording and device-mode state. When a mode switch was requested only to take a photo or start
 * recording, the matching mode reply resumes that action. On connect the component queries
 * recording status and mode, then either starts challenge-response verification, retried by
 * WaitForVerify, or marks the device verified at once; local captures go into folders built by
 * GetMediaPath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Events;

public class JLRemoteDevice : MonoBehaviour
{
	public delegate void Finished (JLMessage msg );

	/// <summary>
	/// Completion callbacks keyed by command name; a later request for the same command overwrites
	/// the earlier entry. Within this class an entry is read only when a device-mode reply resumes
	/// a deferred photo or recording, so SDCardTakePhoto or SDCardStartRecord must have stored it
	/// first.
	/// </summary>
	public Dictionary<string, Finished> callbacks = new Dictionary<string, Finished>();

	public OnReceiveEvent onReceive;
	public OnConnectEvent onConnect;
	public OnErrorEvent onError;
	public TakePhotoEvent onTakePhoto;

	public OnRecordCompletionEvent onRecordCompletion;
	public OnRecordStartEvent onRecordStart;

	public OnRecordError onRecordError;

	public OnVerifyDevice onVerifyDevcie;

	public OnConnectionBroken onConnectionBroken;

	public bool isConnected = false;

	public bool allowVerifyDevice = false;
	public bool sdCardTakingPhoto = false;

	/// <summary>
	/// Set when SDCardTakePhoto or SDCardStartRecord first has to ask for a mode change; the
	/// CMD_DEVICE_MODE reply clears the flag and retries the action.
	/// </summary>
	private bool wantToTakePhotoInSDCard = false;
	private bool wantToRecordInSDCard = false;

	/// <summary>
	/// Ten values, each from 0 to 255 because each comes from one random byte. They are filled once
	/// in Awake and copied into verifyData on every verification attempt, so every retry sends the
	/// same challenge.
	/// </summary>
	private int[] randomNum=new int[10];

	public string saveFolder = "Record";

	public int frameRate = 20;
	public int videoWidth = 640;
	public int videoHeight = 480;
	public int intervalTime = 86400;
	public int hearttime = 5;
	public int hearttimeTimeout = 60;

	public int iOSHeartTimeTimeout = 3;

	/// <summary>
	/// These start at error, null and failure values until the device reports otherwise through
	/// onReceive; SDCardTakePhoto and SDCardStartRecord branch on the last two.
	/// </summary>
	public string sdCardState = JLCommon.ARGS_SDCARD_ERROR;
	public string sdCardRecordState = JLCommon.ARGS_NULL;
	public string deviceMode = JLCommon.ARGS_DEVICE_MODE_FAILURE;

	/// <summary>
	/// Holds the first component to reach Awake; any later copy destroys its own GameObject before
	/// doing anything else.
	/// </summary>
	private static JLRemoteDevice instance = null;

	/// <summary>
	/// The plain challenge: VerifyDevice sends it encrypted, and a CMD_CUSTOM_VERIFY reply counts
	/// as verified only if it carries exactly these ten values in order.
	/// </summary>
	private static byte[] verifyData=new byte[10];
	/// <summary>
	/// Static, so once it is true it stays true across reconnects, and VerifyDevice then reports
	/// the cached result instead of sending a new challenge.
	/// </summary>
	public static bool isVerified = false;

	private Coroutine waitForVerifyCoroutine;

	/// <summary>
	/// Byte pair passed to the Cipher constructor in VerifyDevice.
	/// </summary>
	private static byte key1=0x13;
	private static byte key2=0x51;

	public void  Awake ()
	{
		if (instance != null) {
			DestroyImmediate (this.gameObject);
			return;
		}
		byte[] challenge = new byte[randomNum.Length];
		RandomNumberGenerator rng = RandomNumberGenerator.Create ();
		rng.GetBytes (challenge);
		for(var i=0;i<randomNum.Length;i++) {
			randomNum[i] = challenge[i];
		}

		Debug.Log ("JLBridge Init");
		JLBridge.Init (gameObject.name);
		JLBridge.SetHeartTime (hearttime, hearttimeTimeout);
		// This overwrites any Inspector value; for a product named Cam the folder becomes
		// CamRecord.
		saveFolder = Application.productName + "Record";
		instance = this;
		DontDestroyOnLoad (this.gameObject);

		// Routes device replies by command name; every handled branch except the verify branch
		// reads msg.args[0], so those replies need at least one argument.
		onReceive.AddListener (msg=>{
			if (msg.name.Equals (JLCommon.CMD_SDCARD_STATE)) {
				if (msg.args [0].Equals (JLCommon.ARGS_SDCARD_ERROR)) {
					Debug.Log ("SD卡错误");
				} else if (msg.args [0].Equals (JLCommon.ARGS_SDCARD_OFFLINE)) {
					Debug.Log ("SD卡不在线");
				} else if (msg.args [0].Equals (JLCommon.ARGS_SDCARD_ONLINE)) {
					Debug.Log ("SD卡在线");
				}
				sdCardState = msg.args [0];

			} else if (msg.name.Equals (JLCommon.CMD_GET_RECORDING_STATUS)) {
				sdCardRecordState = msg.args [0];
			
			} else if (msg.name.Equals (JLCommon.CMD_TAKE_PHOTO)) {
				sdCardTakingPhoto = false;
			} else if (msg.name.Equals (JLCommon.CMD_START_RECORD)) {
				// Starting or stopping a recording triggers a fresh status query, and its reply
				// updates sdCardRecordState through the branch above.
				JLBridge.RequestStatus (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_GET_RECORDING_STATUS);
			} else if (msg.name.Equals (JLCommon.CMD_STOP_RECORD)) {
				JLBridge.RequestStatus (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_GET_RECORDING_STATUS);
			} else if (msg.name.Equals (JLCommon.CMD_DEVICE_MODE)) {
				// A mode reply resumes a pending action only when the new mode matches it. For
				// example, after SDCardTakePhoto asked for photo mode, a photo-mode reply clears
				// the flag and calls SDCardTakePhoto again with the stored callback, which now
				// takes the direct branch.
				deviceMode = msg.args [0];
				if (deviceMode.Equals (JLCommon.ARGS_PHOTO_MODE)) {
					if (wantToTakePhotoInSDCard) {
						wantToTakePhotoInSDCard = false;
						SDCardTakePhoto (callbacks[JLCommon.CMD_TAKE_PHOTO]);
					}
				} else if (deviceMode.Equals (JLCommon.ARGS_VIDEO_MODE)) {
					if (wantToRecordInSDCard) {
						wantToRecordInSDCard = false;
						Debug.Log ("开始录像");
						SDCardStartRecord (callbacks[JLCommon.CMD_START_RECORD]);
					}
				}
			} else if (msg.name.Equals (JLCommon.CMD_CUSTOM_VERIFY)) {
				Debug.Log ("Receive Verify Cmd");
				// Stops the retry loop as soon as any verification reply arrives, even a wrong
				// one, so no further challenge or timeout follows.
				StopCoroutine (waitForVerifyCoroutine);
				// A reply whose argument count is not ten fails at once, without parsing.
				if (msg.args.Length != verifyData.Length) {
					if (onVerifyDevcie != null) {
						onVerifyDevcie.Invoke (false);
					}
					return;
				}

				byte[] recvArray = new byte[msg.args.Length];

				for(var i=0;i<msg.args.Length;i++) {

					var hex = msg.args [i];
					// byte.Parse reads each argument as a decimal number from 0 to 255.
					recvArray[i] = byte.Parse(hex);
				}

				// The device is verified only if every received byte equals the plain challenge;
				// the first mismatch ends the comparison.
				isVerified = true;
				for(var i=0;i<verifyData.Length;i++) {
					if (verifyData [i] != recvArray [i]) {
						isVerified = false;
						break;
					}
				}
				// 验证回调
				if (onVerifyDevcie != null) {
					onVerifyDevcie.Invoke (isVerified);
				}
			}
		});

		onConnect.AddListener (()=>{

			// The replies to both queries come back through onReceive and fill sdCardRecordState
			// and deviceMode.
			JLBridge.RequestStatus (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_GET_RECORDING_STATUS);

			JLBridge.RequestStatus (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_DEVICE_MODE);
			//检查是否支持授权
			if(allowVerifyDevice) {
				Debug.Log("正在验证");
				VerifyDevice();
				
				// VerifyDevice has already sent the first challenge; the coroutine resends it
				// every two seconds while the device is unverified.
				waitForVerifyCoroutine = StartCoroutine (WaitForVerify ());
				
			}else {
				isVerified = true;
				onVerifyDevcie.Invoke(true);
			}
		});

		onError.AddListener (error=>{
			// An error only clears isConnected; the bridge client is not closed here.
			Debug.LogError ("收到错误: " + error);
			isConnected =false;
		});

      
	}

	/// <summary>
	/// Returns null until some component has run Awake.
	/// </summary>
	public static JLRemoteDevice  GetInstance () {
		return instance;
	}

	public void Destroy() {
		Destroy (this.gameObject);
		
	}

	public void RequestStatus (string id,string cmd)
	{
		JLBridge.RequestStatus (id, cmd);
	}
	public void SendCommand (string id, string cmd, params string[] args)
	{
		JLBridge.SendCommand (id, cmd, args);
	}

	public void CreateClient () {
		JLBridge.CreateClient ();
	}

	public void CloseClient () {
		isConnected = false;
		JLBridge.CloseClient ();
	}

	public int GetRTVideoTexture () {
		int texId = JLBridge.CreateTexture ();
		return texId;
	}
    public void SetRTPlayOn(bool isON) {
        JLBridge.SetRTPlayOn(isON);
    }
	/** 
	 * false 表示没有刷新过一帧
	 */
	public bool HasFrameUpdated ()
	{
		return JLBridge.HasFrameUpdated ();
	}

	public void TakePhoto ()
	{
		Debug.Log ("TakePhoto");
		string mediaPath = GetMediaPath ();
		DateTime t = DateTime.Now;
		// The name is the local date and time to the second, with hyphens in the time, so two
		// photos taken in the same second get the same path.
		string fileName = t.ToString ("yyyy-MM-dd HH-mm-ss") + ".jpg";
		string filePath = Path.Combine (mediaPath, fileName);
		JLBridge.TakePhoto (filePath);
	}

	public void StopNoCardRecord ()
	{
		JLBridge.StopNoCardRecord ();
	}

	public void StartNoCardRecord ()
	{
		string folder = GetMediaPath ();
		DateTime t = DateTime.Now;
		// Uses the REC_ prefix and the .avi extension; frame rate, frame size and intervalTime are
		// passed exactly as configured in the fields.
		string fileName = "REC_" + t.ToString ("yyyy-MM-dd-HH-mm-ss") + ".avi";
		JLBridge.StartNoCardRecord (folder, fileName, frameRate, videoWidth, videoHeight, intervalTime);
	}
    public bool IsRecording
    {
		get {
			return JLBridge.IsRecording ();
		}
    }
	public string GetMediaPath ()
	{
		
		// Builds storage/productName/saveFolder and creates each missing level plus a preview
		// subfolder, but returns the saveFolder path. NativeHelper must sit on the same
		// GameObject, since the storage directory comes from it.
		string externalPath = gameObject.GetComponent<NativeHelper> ().GetStorageDirectory ();
		string appPath = Path.Combine (externalPath, Application.productName);
		if (!Directory.Exists (appPath)) {
			Directory.CreateDirectory (appPath);
		}
		string folder = Path.Combine (appPath, saveFolder);
		if (!Directory.Exists (folder)) {
			Directory.CreateDirectory (folder);
		}
		string previewPath = Path.Combine (folder, "preview");
		if (!Directory.Exists (previewPath)) {
			Directory.CreateDirectory (previewPath);
		}
        return folder;
    }

	/// <summary>
	/// Walks the same directory chain as GetMediaPath but returns the preview subfolder.
	/// </summary>
	public string GetPreviewPath () {
        string externalPath = gameObject.GetComponent<NativeHelper>().GetStorageDirectory();
		string appPath = Path.Combine(externalPath, Application.productName);
		if (!Directory.Exists (appPath)) {
			Directory.CreateDirectory (appPath);
		}
        string folder = Path.Combine(appPath, saveFolder);
        if (!Directory.Exists(folder)) {
            Directory.CreateDirectory(folder);
        }
        string previewPath = Path.Combine(folder, "preview");
        if (!Directory.Exists(previewPath))
        {
            Directory.CreateDirectory(previewPath);
        }
        Debug.Log("previewPath " + previewPath);
        return previewPath;
    }

	public void GetSDCardState (Finished callback)
	{
		callbacks [JLCommon.CMD_SDCARD_STATE] = callback;
		JLBridge.RequestStatus (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_SDCARD_STATE);
	}

	public void SDCardTakePhoto (Finished callback)
	{
		// The call is ignored while a photo is flagged as in progress or the device reports it is
		// recording; in both cases the callback is not stored.
		if (sdCardTakingPhoto) {
			return;
		}
		
		if (sdCardRecordState.Equals(JLCommon.ARGS_IN_RECORDING)) {
			return;
		}
		callbacks[JLCommon.CMD_TAKE_PHOTO] = callback;
		if (deviceMode.Equals (JLCommon.ARGS_PHOTO_MODE)) {
			// 直接拍照

			Debug.Log ("开始SD卡拍照");
			JLBridge.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_TAKE_PHOTO, JLCommon.ARGS_TAKE_PHOTO);
		} else {
			// 设置模式
			wantToTakePhotoInSDCard = true;
			Debug.Log ("设备不是拍照模式");
			JLBridge.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_DEVICE_MODE, JLCommon.ARGS_PHOTO_MODE);
		}
	}


	public void SDCardStartRecord (Finished callback)
	{
		// Unlike SDCardTakePhoto, this does not check whether a recording or photo is already in
		// progress.
		callbacks[JLCommon.CMD_START_RECORD] = callback;
		
		if (deviceMode.Equals (JLCommon.ARGS_VIDEO_MODE)) {
			JLBridge.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_START_RECORD, JLCommon.ARGS_START_RECORD);
		} else {
			wantToRecordInSDCard = true;
			Debug.Log ("切换成录像模式");
			JLBridge.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_DEVICE_MODE, JLCommon.ARGS_VIDEO_MODE);
		}
	}

	public void SDCardStopRecord (Finished callback)
	{
		callbacks[JLCommon.CMD_STOP_RECORD] = callback;
		JLBridge.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_STOP_RECORD, JLCommon.ARGS_STOP_RECORD);
	}


	/**
	 * 发起设备验证
	 */
	public void VerifyDevice() {
		// When already verified, this reports the cached result instead of sending a challenge.
		if (!JLRemoteDevice.isVerified) {
			for (int i = 0; i < verifyData.Length; i++) {
				verifyData [i] = (byte)randomNum[i];
			}

			string test_str = BitConverter.ToString(verifyData);
			NotificationCenter.Instance.Post("Message","加密前："+test_str);

			var cipher = new Cipher(key1,key2);

			byte[] encoded = cipher.Encrypt(verifyData);
			Debug.Log("加密后："+BitConverter.ToString(encoded));
			NotificationCenter.Instance.Post("Message","加密后发送："+BitConverter.ToString(encoded));


			// BitConverter.ToString gives two-digit hex values joined by hyphens, so splitting on
			// '-' yields one string per encrypted byte; for example, bytes 0x0A and 0xFF become
			// "0A" and "FF".
			string[] args = BitConverter.ToString (encoded).Split('-');

			SendCommand (JLCommon.CMD_ID_CUSTOM, JLCommon.CMD_CUSTOM_VERIFY, args);
		} else {
			onVerifyDevcie.Invoke (isVerified);
		}
	}

	private IEnumerator WaitForVerify() {
		// Runs five rounds of two seconds and resends after each round while unverified, so a
		// timeout is reported about ten seconds after connect unless a verification reply stops
		// the coroutine first.
		for (var i = 0; i < 5; i++) {
			yield return new WaitForSeconds (2);
			if (!isVerified) {
				VerifyDevice();
			}
		}

		if (!isVerified) {
			// 验证超时
			NotificationCenter.Instance.Post("Message","验证超时");
			if (onVerifyDevcie != null) {
				onVerifyDevcie.Invoke (false);
			}
		}
	}

	public float GetRecordingTime() {
		return JLBridge.GetRecordingTime ();
	}


	/// <summary>
	/// These serializable UnityEvent subclasses let listeners be assigned in the Inspector; only
	/// onReceive, onConnect, onError and onVerifyDevcie are used within this class.
	/// </summary>
	[System.Serializable]
	public class OnReceiveEvent: UnityEvent<JLMessage> {
	}

	[System.Serializable]
	public class OnConnectEvent: UnityEvent {
	}


	[System.Serializable]
	public class OnErrorEvent: UnityEvent<string> {
	}


	[System.Serializable]
	public class TakePhotoEvent: UnityEvent {
	}

	[System.Serializable]
	public class OnRecordStartEvent: UnityEvent<string> {
	}

	[System.Serializable]
	public class OnRecordCompletionEvent: UnityEvent<string,bool,bool> {
	}

	[System.Serializable]
	public class OnRecordError: UnityEvent<int,string> {
	}

	[System.Serializable]
	public class OnVerifyDevice: UnityEvent<bool> {
	}

	[System.Serializable]
	public class OnConnectionBroken: UnityEvent {
	}
}
