// Stand-in for the drone's control receiver: it listens for UDP on the drone's address, port 5013,
// keeps every frame that it receives and prints each frame that differs from the one before
// (the app sends empty ones until its first control frame).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class DroneReceiver
{
	public const int Port = 5013;
	readonly UdpClient socket;
	readonly List<string> frames = new List<string> ();
	string last;

	public DroneReceiver (string address) {
		socket = new UdpClient (new IPEndPoint (IPAddress.Parse (address), Port));
		new Thread (Receive) { IsBackground = true, Name = "drone" }.Start ();
	}

	void Receive () {
		var from = new IPEndPoint (IPAddress.Any, 0);
		try {
			while (true) {
				string frame = Encoding.ASCII.GetString (socket.Receive (ref from));
				lock (frames) {
					frames.Add (frame);
					if (frame == last || frame == "") continue;
					last = frame;
				}
				PluginLog.Print ("drone: " + frame);
			}
		} catch (Exception) {
			// closed
		}
	}

	/// <summary>The frames received so far, oldest first.</summary>
	public List<string> Frames {
		get { lock (frames) return new List<string> (frames); }
	}

	/// <summary>The last frame received that holds data, as bytes, or null.</summary>
	public byte[] Last {
		get {
			lock (frames) {
				string frame = frames.FindLast (f => f != "");
				return frame == null ? null : Array.ConvertAll (frame.Split (' '), h => Convert.ToByte (h, 16));
			}
		}
	}

	public void Clear () { lock (frames) frames.Clear (); }

	public void Close () { socket.Close (); }
}
