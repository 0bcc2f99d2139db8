// Stand-in for the Realtek camera: a small HTTP server on loopback answering the /cgi-bin/*.cgi
// calls that the app posts, behind digest authentication (user admin, password 123456). It keeps
// the camera's time, stream profile, soft-AP info and the firmware it was sent, and the control
// frames posted to ufoCtrl.cgi.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

public class RealtekCamera
{
	const string Realm = "ipcam", User = "admin", Password = "123456";
	readonly HttpListener listener = new HttpListener ();
	readonly string nonce = Guid.NewGuid ().ToString ("N");
	readonly object gate = new object ();

	public string Time;
	public Dictionary<string, object> Profile = new Dictionary<string, object> { { "resolution", "1280x720" }, { "fps", 30L }, { "bitRate", 2048000L } };
	public Dictionary<string, object> SoftAp = new Dictionary<string, object> { { "ssid", "ipcam_drone" }, { "password", "12345678" } };
	public long FirmwareBytes;
	public List<byte[]> Frames = new List<byte[]> ();

	public RealtekCamera (string address) {
		listener.Prefixes.Add (address.TrimEnd ('/') + "/");
		listener.Start ();
		new Thread (Serve) { IsBackground = true, Name = "realtek" }.Start ();
	}

	public void Close () { listener.Close (); }

	static string Md5 (string s) {
		return Convert.ToHexString (MD5.HashData (Encoding.UTF8.GetBytes (s))).ToLowerInvariant ();
	}

	bool Authorized (HttpListenerRequest request) {
		string header = request.Headers ["Authorization"];
		if (string.IsNullOrEmpty (header) || !header.StartsWith ("Digest ")) return false;
		var fields = header.Substring (7).Split (',').Select (kv => kv.Trim ().Split (new [] { '=' }, 2))
			.Where (kv => kv.Length == 2).ToDictionary (kv => kv [0], kv => kv [1].Trim ('"'));
		string expected = Md5 (Md5 (User + ":" + Realm + ":" + Password) + ":" + nonce + ":" + Md5 (request.HttpMethod + ":" + fields.GetValueOrDefault ("uri")));
		return fields.GetValueOrDefault ("username") == User && fields.GetValueOrDefault ("nonce") == nonce && fields.GetValueOrDefault ("response") == expected;
	}

	void Serve () {
		try {
			while (true) {
				HttpListenerContext context = listener.GetContext ();
				try {
					Answer (context);
				} catch (Exception e) {
					PluginLog.Print ("realtek camera: " + e.Message);
				}
			}
		} catch (Exception) {
			// closed
		}
	}

	void Answer (HttpListenerContext context) {
		HttpListenerResponse response = context.Response;
		byte[] body;
		using (var read = new MemoryStream ()) {
			context.Request.InputStream.CopyTo (read);
			body = read.ToArray ();
		}
		if (!Authorized (context.Request)) {
			response.StatusCode = 401;
			response.AddHeader ("WWW-Authenticate", "Digest realm=\"" + Realm + "\",nonce=\"" + nonce + "\"");
			response.Close ();
			return;
		}
		object reply = Handle (context.Request.Url.AbsolutePath, body);
		byte[] text = Encoding.UTF8.GetBytes (JsonSerializer.Serialize (reply));
		response.ContentType = "application/json";
		response.OutputStream.Write (text, 0, text.Length);
		response.Close ();
	}

	object Handle (string path, byte[] body) {
		var ok = new Dictionary<string, object> { { "status", "succeed" } };
		lock (gate) {
			if (path == "/cgi-bin/firmware.cgi") {
				FirmwareBytes += body.Length;
				return ok;
			}
			JsonElement request = JsonDocument.Parse (body).RootElement;
			string command = request.GetProperty ("command").GetString ();
			JsonElement data = request.TryGetProperty ("data", out JsonElement d) ? d : default (JsonElement);
			switch (path + " " + command) {
			case "/cgi-bin/time.cgi setTime":
				Time = data.GetString ();
				break;
			case "/cgi-bin/ufoCtrl.cgi setParam":
				byte[] frame = data.EnumerateArray ().Select (b => (byte)b.GetInt32 ()).ToArray ();
				if (Frames.Count == 0 || !Frames [Frames.Count - 1].SequenceEqual (frame))
					PluginLog.Print ("drone (Realtek): " + BitConverter.ToString (frame).Replace ('-', ' '));
				Frames.Add (frame);
				break;
			case "/cgi-bin/stream.cgi setParam":
				foreach (JsonProperty p in data.EnumerateObject ())
					Profile [p.Name] = p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt64 () : p.Value.GetString ();
				break;
			case "/cgi-bin/stream.cgi getParam":
				ok ["data"] = Profile;
				break;
			case "/cgi-bin/status.cgi getStatus":
				ok ["data"] = new Dictionary<string, object> { { "sysInfo", new Dictionary<string, object> { { "model", "Realtek IPCam" }, { "firmware", "1.0" }, { "time", Time } } } };
				break;
			case "/cgi-bin/network.cgi getInfo":
				ok ["data"] = new Dictionary<string, object> { { "softapInfo", SoftAp } };
				break;
			case "/cgi-bin/network.cgi setInfo":
				foreach (JsonProperty p in data.GetProperty ("softapInfo").EnumerateObject ()) SoftAp [p.Name] = p.Value.GetString ();
				break;
			default:
				return new Dictionary<string, object> { { "status", "failed" } };
			}
		}
		return ok;
	}
}
