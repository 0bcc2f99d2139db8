/*
 * A Unity singleton component that drives a camera device over HTTP. Each command builds a JSON
 * request and posts it through the _post coroutine to a CGI path on urlBase, or on urlTest when
 * the lowercased SSID starts with "lorletix". It then reports through a Finished callback as
 * (error, message). When a post fails, _post builds a Digest Authorization header from the
 * WWW-Authenticate reply and retries once, and a successful retry caches that header for later
 * posts. Firmware upload sends a streaming-assets file in 64 KiB slices, each only after the
 * previous one succeeds, until the end of the file or a cancel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.IO;
using System;
using System.Text;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using MiniJSON;
using UnityEngine.Events;

public class RealtekRemoteDevice : MonoBehaviour
{
	public string rtspAddress
	{
		get {
			string wifiName = nativeHelper.GetWifiSSID ().ToLower ();
			string url = urlBase;
			if (wifiName.StartsWith ("lorletix")) {
				url = urlTest;
			}

			return url.Replace ("http","rtsp") +":43794/profile1";
		}
	}

	/// <summary>
	/// Searches for the GameObject named "NativeHelper" on every access, so each SSID or storage
	/// lookup repeats the scene search. It throws if that object is absent.
	/// </summary>
	public NativeHelper nativeHelper
	{
		get {
			return GameObject.Find ("NativeHelper").GetComponent<NativeHelper> ();
		}
	}

	/// <summary>
	/// Passed as headers to every post while it is non-null. Start seeds it with an empty
	/// Authorization value, and _post replaces it with the header from a successful digest retry.
	/// </summary>
	private Dictionary<string, string> digestAuthHeader = null;
	/// <summary>
	/// Checked before each slice is sent. Once CancelUpate sets it, the chain stops quietly and no
	/// finished callback fires.
	/// </summary>
	private bool fwUpdateCanceled = false;
	private static RealtekRemoteDevice instance = null;

	//all fields below required to be configured carefully
	public string saveFolder = "Record";
	public string username = "admin";
	public string password = "123456";
	public string urlTest = "http://192.168.0.222";
	public string urlBase = "http://192.168.0.1";

	public delegate void ProgressCallback(long sent, long total);

	public delegate void Finished(string error, string msg);

	/// <summary>
	/// The first instance becomes the singleton and persists across scene loads. Any later instance
	/// destroys its own GameObject.
	/// </summary>
	public void Awake()
	{
		Debug.Log ("RealtekRemoteDevice Init");

		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy (this.gameObject);
		}

		DontDestroyOnLoad (this.gameObject);
	}

	/// <summary>
	/// Returns null until some instance's Awake has run.
	/// </summary>
	public static RealtekRemoteDevice GetInstance()
	{
		return instance;
	}

	public void Destroy()
	{
		GameObject.Destroy (this.gameObject);
	}

	/// <summary>
	/// Returns null unless the reply carries a challenge starting with "Digest ". It computes HA1 =
	/// MD5(username:realm:password), HA2 = MD5(method:path) and response = MD5(HA1:nonce:HA2),
	/// using no qop or client nonce. A challenge without realm or nonce throws
	/// KeyNotFoundException.
	/// </summary>
	private string DigestAuthenticate(WWW www, string method, string path)
	{
		string auth;
		www.responseHeaders.TryGetValue ("WWW-Authenticate", out auth);

		if (auth == null || !auth.StartsWith ("Digest "))
		{
			return null;
		}

		Dictionary<string, string> fields = SplitAuthFields(auth.Substring(7));
		foreach (string k  in fields.Keys)
		{
			Debug.Log (k + ":" + fields [k]);
		}

		MD5 md5 = new MD5CryptoServiceProvider ();

		string a1 = null;
		string s = username + ":" + fields ["realm"] +":" + password;
		byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(s));
		// BitConverter yields dash-separated uppercase pairs such as "AB-CD-…". Removing the
		// dashes and lowercasing gives the 32-character hex form the digest needs.
		a1 = BitConverter.ToString(hash).Replace ("-", String.Empty).ToLower ();

		string a2 = null;
		s = method + ":" + path;
		hash = md5.ComputeHash(Encoding.UTF8.GetBytes(s));
		a2 = BitConverter.ToString(hash).Replace ("-", String.Empty).ToLower ();

		string response = null;
		s = a1 + ":" + fields ["nonce"] + ":" + a2;
		hash = md5.ComputeHash(Encoding.UTF8.GetBytes(s));
		response = BitConverter.ToString(hash).Replace ("-", String.Empty).ToLower ();

		// The uri field must be the same path that was hashed into HA2, or the device would
		// compute a different response.
		string ret = string.Empty;
		ret += "Digest ";
		ret += "username=\"" + username + "\",";
		ret += "realm=\"" + fields ["realm"] + "\"," ;
		ret += "nonce=\"" + fields ["nonce"] + "\","; 
		ret += "uri=\"" + path + "\",";
		ret += "response=\"" + response + "\"";

		Debug.Log ("authenticate: " + ret);

		return ret;
	}

	/// <summary>
	/// Splits on commas and then on '=', keeping the first two pieces and stripping quotes, so
	/// `realm="cam", nonce="abc"` gives realm→cam and nonce→abc. A duplicate key throws on Add, and
	/// a piece with no '=' throws on pair[1].
	/// </summary>
	private Dictionary<string, string> SplitAuthFields(string auth) {
		Dictionary<string, string> fields = new Dictionary<string, string> ();
		string[] kvs = auth.Split (',');
		foreach (string kv in kvs) {
			string[] pair = kv.Trim().Split ('=');
			fields.Add (pair [0], pair [1].Replace("\"", string.Empty));
		}

		return fields;
	}

	/// <summary>
	/// Posts raw bytes. Any error, not only an authentication challenge, leads to one retry with a
	/// freshly computed digest header, and the outcome of that retry is what finished receives.
	/// </summary>
	private IEnumerator _post(string path, byte[] data, Finished finished)
	{
		string url = urlBase + path;

		string wifiName = nativeHelper.GetWifiSSID ().ToLower ();
		if (wifiName.StartsWith ("lorletix")) {
			url = urlTest + path;
		}

		WWW www = null;
		// Reuses the header from the last successful retry, so later posts usually succeed on the
		// first try until the device rejects that nonce.
		if (digestAuthHeader != null) {
			www = new WWW (url, data, digestAuthHeader);
		}else{
			www = new WWW (url, data);
		}

		yield return www;

		if (! string.IsNullOrEmpty(www.error))
		{
			Debug.Log ("error!");
			Debug.Log (www.text);
			Debug.LogError (www.error);

			string auth = DigestAuthenticate(www, "POST", path);
			Dictionary<string, string> header = new Dictionary<string, string> ();
			header.Add ("Authorization", auth);

			// The failed request is disposed before the retry reuses the variable. The Dispose at
			// the end then releases whichever request is current.
			www.Dispose ();
			www = new WWW (url, data, header);
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				// The header is cached only on success, so a failed retry leaves the previous
				// header in place.
				digestAuthHeader = header;
				Debug.Log ("Success");
				Debug.Log (www.text);
				finished (string.Empty, www.text);
			}else{
				Debug.LogError (www.error);
				finished (www.error, string.Empty);
			}

		}else{
			finished (string.Empty, www.text);
		}

		www.Dispose ();
	}

	/// <summary>
	/// Same flow as the byte overload, with the string body encoded as UTF-8 before sending.
	/// </summary>
	private IEnumerator _post(string path, string formData, Finished finished)
	{
		string url = urlBase + path;

		string wifiName = nativeHelper.GetWifiSSID ().ToLower ();
		if (wifiName.StartsWith ("lorletix")) {
			url = urlTest + path;
		}

		byte[] data = Encoding.UTF8.GetBytes(formData);

		WWW www = null;
		if (digestAuthHeader != null) {
			www = new WWW (url, data, digestAuthHeader);
		}else{
			www = new WWW (url, data);
		}


		yield return www;

		if (! string.IsNullOrEmpty(www.error))
		{
			Debug.Log ("error!");
			Debug.Log (www.text);
			Debug.LogError (www.error);

			string auth = DigestAuthenticate(www, "POST", path);
			Dictionary<string, string> header = new Dictionary<string, string> ();
			header.Add ("Authorization", auth);

			www.Dispose ();
			www = new WWW (url, data, header);
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				digestAuthHeader = header;
				Debug.Log ("Success");
				Debug.Log (www.text);
				finished (string.Empty, www.text);
			}else{
				Debug.LogError (www.error);
				finished (www.error, string.Empty);
			}

		}else{
			finished (string.Empty, www.text);
		}

		www.Dispose ();
	}

	public void OnConnected()
	{
	}

	public void OpenRTSP()
	{
	}

	public bool HasFrameUpdated()
	{
		return false;
	}

	public int GetRTVideoTexture()
	{
		return 0;
	}

	public bool IsRTStreamOpened()
	{
		return false;
	}

	/// <summary>
	/// Builds storage/productName/saveFolder, creating each missing level plus a "preview"
	/// subfolder for thumbnails. It returns the saveFolder path, not the preview path.
	/// </summary>
	public string GetMediaPath()
	{
		string androidPath = nativeHelper.GetStorageDirectory ();
		string productPath = Path.Combine (androidPath, Application.productName);
		if (!Directory.Exists (productPath))
		{
			Directory.CreateDirectory (productPath);
		}

		string mediaPath = Path.Combine (productPath, saveFolder);
		if (!Directory.Exists (mediaPath))
		{
			Directory.CreateDirectory (mediaPath);
		}

		//thumbnail cache path
		string thumbnailCachePath = Path.Combine(mediaPath, "preview");
		if (!Directory.Exists(thumbnailCachePath)) {
			Directory.CreateDirectory (thumbnailCachePath);
		}
		return mediaPath;
	}

	/// <summary>
	/// Sends a request shaped like
	/// {"command":"setParam","stream":"profile1","data":{"resolution":…}}. SetFrameRate and
	/// SetBitRate use the same shape with "fps" or "bitRate" as the data key.
	/// </summary>
	public void SetResolution(string resolution, Finished finished)
	{
		Dictionary<string, object> request = new Dictionary<string, object> ();
		request ["command"] = "setParam";
		request ["stream"] = "profile1";
		Dictionary<string, string> data = new Dictionary<string, string> ();
		data ["resolution"] = resolution;
		request ["data"] = data;

		string requestStr = Json.Serialize (request);
		Debug.Log ("SetResolution:");
		Debug.Log (requestStr);
		StartCoroutine (_post ("/cgi-bin/stream.cgi", requestStr, finished));
	}

	public void SetFrameRate(long frameRate, Finished finished)
	{
		Debug.Log ("SetFrameRate " + frameRate);
		Dictionary<string, object> request = new Dictionary<string, object> ();
		request ["command"] = "setParam";
		request ["stream"] = "profile1";
		Dictionary<string, long> data = new Dictionary<string, long> ();
		data ["fps"] = frameRate;
		request ["data"] = data;

		string requestStr = Json.Serialize (request);
		Debug.Log ("SetFrameRate");
		Debug.Log (requestStr);
		StartCoroutine (_post ("/cgi-bin/stream.cgi", requestStr, finished));

	}

	public void SetBitRate(long bitRate, Finished finished)
	{
		Dictionary<string, object> request = new Dictionary<string, object> ();
		request ["command"] = "setParam";
		request ["stream"] = "profile1";
		Dictionary<string, object> data = new Dictionary<string, object> ();
		data ["bitRate"] = bitRate;
		request ["data"] = data;

		string requestStr = Json.Serialize (request);
		Debug.Log ("SetBitRate");
		Debug.Log (requestStr);
		StartCoroutine (_post ("/cgi-bin/stream.cgi", requestStr, finished));
	}

	public void GetStreamProfile1(Finished finished)
	{
		Dictionary<string, object> request = new Dictionary<string, object> ();
		request ["command"] = "getParam";
		request ["stream"] = "profile1";
		// An empty array serializes as [], so the device receives "data":[].
		request ["data"] = new string[0] {};

		string requestStr = Json.Serialize (request);
		Debug.Log ("GetStreamProfile1");
		Debug.Log (requestStr);
		StartCoroutine (_post ("/cgi-bin/stream.cgi", requestStr, finished));
	}

	public void GetStatus(Finished finished)
	{
		Dictionary<string, object> request = new Dictionary<string, object> ();
		request ["command"] = "getStatus";
		// Asks status.cgi only for the "sysInfo" section.
		request ["data"] = new string[1]{"sysInfo"};
		string requestStr = Json.Serialize (request);
		Debug.Log ("GetStatus");
		Debug.Log (requestStr);
		StartCoroutine (_post ("/cgi-bin/status.cgi", requestStr, finished));
	}

	public void GetSoftApInfo(Finished finished)
	{
		Dictionary<string,object> request = new Dictionary<string, object> ();
		request ["command"] = "getInfo";
		request ["data"] = new string[1]{"softapInfo"};
		string requestStr = Json.Serialize (request);
		Debug.Log ("GetSoftApInfo");
		Debug.Log (requestStr);
		StartCoroutine (_post ("/cgi-bin/network.cgi", requestStr, finished));
	}

	public void SetSoftApInfo (Dictionary<string, object> info, Finished finished)
	{
		Dictionary<string,object> request = new Dictionary<string, object> ();
		request ["command"] = "setInfo";
		Dictionary<string, object> data = new Dictionary<string, object> ();
		data ["softapInfo"] = info;
		request ["data"] = data;
		string requestStr = Json.Serialize (request);
		Debug.Log ("SetInfo");
		Debug.Log (requestStr);
		StartCoroutine (_post ("/cgi-bin/network.cgi", requestStr, finished));
	}

	/// <summary>
	/// Sends the phone's local time, zero-padded in 24-hour form, with every part joined by dashes,
	/// in the order year-month-day-hour-minute-second.
	/// </summary>
	public void SetTime(Finished finished)
	{
		DateTime dt = DateTime.Now;
		string timestr = dt.ToString ("yyyy-MM-dd-HH-mm-ss");
		Debug.Log ("设置时间:" + timestr);
		Dictionary<string, object> request = new Dictionary<string, object> ();
		request ["command"] = "setTime";
		request ["data"] = timestr;

		string requestStr = Json.Serialize (request);
		StartCoroutine (_post ("/cgi-bin/time.cgi", requestStr, finished));
	}

	public void Post(string path, string data, Finished finished)
	{
		StartCoroutine (_post (path, data, finished));
	}

	/// <summary>
	/// Reads the next slice from the stream's current position, which stays aligned with sent
	/// because each slice is read once and in order. The final slice is shortened to what remains.
	/// For a 150000-byte file, the slices are 65536, 65536 and 18928. The next slice is started
	/// only from the success callback, so slices are sent strictly one at a time.
	/// </summary>
	private void _UploadSlice(long sliceSize, long sent, FileStream fileStream, ProgressCallback progress, Finished finished)
	{
		if (fwUpdateCanceled) {
			return;
		}
		if (fileStream.Length - sent < sliceSize) {
			sliceSize = fileStream.Length - sent;
		}
		byte[] bytes = new byte[sliceSize];
		fileStream.Read (bytes, 0, (int)sliceSize);
		//post to server
		StartCoroutine (_post ("/cgi-bin/firmware.cgi", bytes,
			delegate(string error,string msg)
			{
				if (!string.IsNullOrEmpty(error))
				{
					Debug.LogError("post /cgi-bin/firmware.cgi " + error);
					if (finished != null)
					{
						finished(error, string.Empty);
					}
				}else{
					Debug.Log(msg);
					Dictionary<string, object> ret = Json.Deserialize(msg) as Dictionary<string, object>;
					// If the reply is not a JSON object, the as cast gives null and indexing
					// throws. Anything other than status "succeed" ends the upload with an error.
					if (ret["status"].Equals("succeed"))
					{
						//callback
						sent += sliceSize;
						Debug.Log("upload percent: " + ((float)sent / fileStream.Length));
						if (progress != null)
						{
							progress(sent, fileStream.Length);
						}

						// Completion passes a null error, while _post's success path passes an
						// empty string, so callers should test errors with IsNullOrEmpty.
						if (sent >= fileStream.Length)
						{
							Debug.Log("firmware 上传完成");
							if (finished != null)
							{
								finished(null, "firmware 上传完成");
							}
						}else{
							_UploadSlice(sliceSize, sent, fileStream, progress, finished);
						}
					}else{
						Debug.LogError("return status error");
						if (finished != null)
						{
							finished("firmware 更新失败 请重试", string.Empty);
						}	
					}
				}
			}
			));

	}

	/// <summary>
	/// Resets the cancel flag before starting, so an upload can run again after an earlier cancel.
	/// The slice size of 65536 is 512 × 128 bytes.
	/// </summary>
	public void StartOTAUpdate(ProgressCallback progress, Finished finished)
	{
		string binPath = Application.streamingAssetsPath + "/linux.bin";
		FileStream fileStream = File.OpenRead(binPath);
		Debug.Log ("bin length: " + fileStream.Length);
		long sliceSize = 65536;//One slice 512 * 128
		long sent = 0;
		fwUpdateCanceled = false;
		_UploadSlice (sliceSize, sent, fileStream, progress, finished);
	}

	/// <summary>
	/// Posts the same byte array repeatedly, adding its length to sent each time until sent reaches
	/// total. With 100 bytes and a total of 250, it posts three times and stops at a sent value of
	/// 300.
	/// </summary>
	private void _Burning(byte[] bytes, long sent, long total, ProgressCallback progress, Finished finished)
	{
		if (fwUpdateCanceled) {
			return;
		}
		StartCoroutine (_post ("/cgi-bin/firmware.cgi", bytes,
			delegate(string error, string msg) {
				if (string.IsNullOrEmpty(error))
				{
					Dictionary<string, object> ret = Json.Deserialize(msg) as Dictionary<string, object>;
					if (ret["status"].Equals("succeed"))
					{
						sent += bytes.Length;
						//callback
						if (progress != null)
						{
							progress(sent, total);
						}

						if (sent >= total)
						{
							if (finished != null)
							{
								finished(null, "Burning完成，请等待设备重启");
							}
						}else{
							_Burning(bytes, sent, total, progress, finished);
						}
					}else{
						Debug.LogError("return status error");
						if (finished != null)
						{
							finished("firmware 更新失败 请重试", string.Empty);
						}	
					}

				}else{
					finished(error, msg);
				}

			}
			));

	}

	/// <summary>
	/// Delegates to StartOTAUpdate, so it performs the sliced file upload.
	/// </summary>
	public void Burning(ProgressCallback progress, Finished finished)
	{
		StartOTAUpdate (progress, finished);
	}

	/// <summary>
	/// Runs after Awake. Posts made before Start send no headers, and those made after it send the
	/// empty Authorization header until a digest retry succeeds.
	/// </summary>
	void Start() {
		digestAuthHeader = new Dictionary<string, string>();
		digestAuthHeader.Add ("Authorization", string.Empty);
	}

	/// <summary>
	/// Does not abort a post already in flight. Its callback may still report progress, but the
	/// next _UploadSlice call returns immediately.
	/// </summary>
	public void CancelUpate()
	{
		fwUpdateCanceled = true;
	}

	/// <summary>
	/// Serializable so listeners for onConnected can be wired in the Inspector.
	/// </summary>
	[Serializable]
	public class OnConnectEvent :UnityEvent{ }
	public OnConnectEvent onConnected;
}
