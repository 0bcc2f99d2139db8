// Stand-in for the Android plugin com.ralsaro.unity.jlvideoplugin.AndroidBridge and the JieLi
// camera behind it. It keeps the camera's state (SD card from the start's setting, device mode,
// recording, live stream) and answers requestStatus and sendCommand with OnReceive JSON
// {name, type, args} to the object named in init. Photos and recordings are real (blank) files:
// the phone's where the app asks (a video with its preview/ thumbnail), the SD card's in DCIMA/
// of the card folder. While the live stream
// is on, frames count as updated. It never confirms device verification (CMD 2010).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace com.ralsaro.unity.jlvideoplugin
{
	public class AndroidBridge
	{
		public static string sdCardState = "1";
		public static string cardFolder = "";
		public static bool connected;
		public static string deviceMode = "0";
		public static bool cardRecording;
		public static bool streamOpen;
		public static bool rtPlayOn;
		public static bool voiceOpen;
		public static string quality = "1";
		public static string size = "0";
		public static string recordingPath;
		/// <summary>What the app asked, oldest first: "request 0050", "command 0050 1 0".</summary>
		public static List<string> log = new List<string> ();
		static string objName = "";
		static DateTime recordingStarted;
		static int bufferSize = 2;
		static int packageCount;

		static void Send (string method, string message) {
			Engine.UnitySendMessage (objName, method, message);
		}

		static string Json (string name, params string[] args) {
			return JsonSerializer.Serialize (new Dictionary<string, object> { { "name", name }, { "type", "1" }, { "args", args } });
		}

		static void Reply (string name, params string[] args) {
			Send ("OnReceive", Json (name, args));
		}

		static string[] StreamState () {
			bool hd = size == "1";
			return new [] { "0", quality, streamOpen ? "1" : "0", hd ? "1280" : "640", hd ? "720" : "480", "3", "50000", "1" };
		}

		static string CardFile (string extension, byte[] content) {
			string folder = Path.Combine (cardFolder, "DCIMA");
			Directory.CreateDirectory (folder);
			string path = Path.Combine (folder, DateTime.Now.ToString ("yyyyMMdd_HHmmss_fff") + extension);
			File.WriteAllBytes (path, content);
			return Path.GetFileName (path);
		}

		public static void init (string name) { objName = name; }
		public static void setHeartTime (int heartTime, int timeout) { }

		// The link takes a moment to come up, as over Wi-Fi.
		public static void createClient () {
			new System.Threading.Thread (() => {
				System.Threading.Thread.Sleep (200);
				connected = true;
				PluginLog.Print ("camera: app connected");
				Send ("OnConnected", "");
			}) { IsBackground = true }.Start ();
		}

		public static void closeClient () {
			connected = false;
			streamOpen = rtPlayOn = false;
			PluginLog.Print ("camera: app disconnected");
		}

		public static void requestStatus (string id, string cmd) {
			lock (log) log.Add ("request " + cmd);
			switch (cmd) {
			case "0001": Reply (cmd, deviceMode); break;
			case "0011": Reply (cmd, sdCardState); break;
			case "0027": Reply (cmd, cardRecording ? "1" : "0"); break;
			case "0050": Reply (cmd, StreamState ()); break;
			default: Reply (cmd, "-3"); break;
			}
		}

		public static void sendCommand (string id, string cmd, string[] args) {
			PluginLog.Print ("camera: command " + cmd + " " + string.Join (" ", args));
			lock (log) log.Add (("command " + cmd + " " + string.Join (" ", args)).Trim ());
			string arg = args.Length > 0 ? args [0] : "";
			switch (cmd) {
			case "0001":
				deviceMode = arg;
				Reply (cmd, deviceMode);
				break;
			case "0013":
				if (sdCardState != "1") Reply (cmd, "-1", "no SD card");
				else if (deviceMode != "1") Reply (cmd, "-1", "not in photo mode");
				else Reply (cmd, "0", CardFile (".JPG", BlankMedia.Jpeg ()));
				break;
			case "0014":
				if (sdCardState == "1" && deviceMode == "0") {
					cardRecording = true;
					Reply (cmd, "1");
				} else {
					Reply (cmd, "-1", "can't record");
				}
				break;
			case "0015":
				if (cardRecording) CardFile (".AVI", BlankMedia.Avi ());
				cardRecording = false;
				Reply (cmd, "0");
				break;
			case "0050":
				quality = arg;
				if (args.Length > 1) size = args [1];
				streamOpen = true;
				Reply (cmd, StreamState ());
				break;
			case "0051":
				streamOpen = false;
				Reply (cmd, "0");
				break;
			case "0054":
				voiceOpen = arg == "1";
				Reply (cmd, "0");
				break;
			case "2010":
				break;
			default:
				Reply (cmd, "-3");
				break;
			}
		}

		public static void setRTPlayOn (bool on) { rtPlayOn = on; }
		public static bool hasFrameUpdated () { return connected && streamOpen && rtPlayOn; }

		public static int createTexture () {
			packageCount++;
			return streamOpen ? 1 : 0;
		}

		public static void takePhoto (string path) {
			Directory.CreateDirectory (Path.GetDirectoryName (path));
			File.WriteAllBytes (path, BlankMedia.Jpeg ());
			PluginLog.Print ("camera: photo " + path);
			Send ("OnTakePhotoSuccess", "");
		}

		public static void startNoCardRecord (string dir, string name, int frameRate, int width, int height, int interval) {
			Directory.CreateDirectory (dir);
			recordingPath = Path.Combine (dir, name);
			File.WriteAllBytes (recordingPath, new byte[0]);
			recordingStarted = DateTime.Now;
			PluginLog.Print ("camera: recording " + recordingPath);
			Send ("OnRecordStart", Json ("", recordingPath));
		}

		public static void stopNoCardRecord () {
			if (recordingPath == null) return;
			string path = recordingPath;
			recordingPath = null;
			string preview = Path.Combine (Path.GetDirectoryName (path), "preview");
			Directory.CreateDirectory (preview);
			File.WriteAllBytes (Path.Combine (preview, Path.GetFileName (path) + ".jpg"), BlankMedia.Jpeg ());
			PluginLog.Print ("camera: recording done " + path);
			Send ("OnRecordCompletion", Json ("", path, "false", "true"));
		}

		public static bool isRecording () { return recordingPath != null; }

		public static float getRecordingTime () {
			return recordingPath == null ? 0 : (float)(DateTime.Now - recordingStarted).TotalSeconds;
		}

		public static int getRTDataCaches () { return 1; }
		public static int getImageCaches () { return 1; }
		public static int getReuseImageCaches () { return 1; }
		public static long getReceiveDataCount () { return streamOpen ? 512 * 1024 : 0; }
		public static void setReceiveDataCount (long count) { }
		public static int getImageWidth () { return size == "1" ? 1280 : 640; }
		public static int getImageHeight () { return size == "1" ? 720 : 480; }
		public static int getPackageCount () { return packageCount; }
		public static void setPackageCount (int count) { packageCount = count; }
		public static int getBufferSize () { return bufferSize; }
		public static void setBufferSize (int size) { bufferSize = size; }
		public static void setOpenBuffering (bool opened) { }
		public static void setMinBufferFrames (int frames) { }
		public static void setInterval (int interval) { }
	}
}
