// Stand-in for the Android plugin com.ralsaro.unity.ijkplayer.IjkPlayerPluginBridge: a plain
// player. load, start, pause, stop and reset change its state (0 not ready, 1 ready, 2 playing,
// 3 paused, 4 stopped, -1 error: a local file that isn't there); it decodes nothing, so while it
// plays every frame counts as new. A recording or photo is a blank file at the save path.
using System;
using System.IO;

namespace com.ralsaro.unity.ijkplayer
{
	public class IjkPlayerPluginBridge
	{
		public static string lastLoaded;
		int state;
		string path;
		string savePath = "";
		bool recording;

		public void load (string path) {
			this.path = lastLoaded = path;
			bool missing = !path.Contains ("://") && !File.Exists (path);
			state = missing ? -1 : 1;
			PluginLog.Print ("player: load " + path + (missing ? " (missing)" : ""));
		}

		public void start () { if (state > 0) state = 2; }
		public void pause () { if (state == 2) state = 3; }
		public void stop () { if (state > 0) state = 4; }
		public void reset () { state = 0; }
		public int getState () { return state; }
		public bool isFrameUpdated () { return state == 2; }
		public void setFrameUpdated (bool updated) { }
		public int updateTexture () { return state == 2 ? 1 : 0; }
		public int getVideoWidth () { return 640; }
		public int getVideoHeight () { return 480; }
		public int getPercent () { return 0; }
		public long getDuration () { return 0; }
		public long getCurrentPosition () { return 0; }
		public void seekToPosition (long position) { }
		public bool isPlaying () { return state == 2; }
		public bool isRecording () { return recording; }
		public void setRecordSavePath (string path) { savePath = path; }

		public void record (int started) {
			recording = started == 1;
			if (recording) {
				Directory.CreateDirectory (savePath);
				File.WriteAllBytes (Path.Combine (savePath, DateTime.Now.ToString ("yyyyMMdd_HHmmss") + ".mp4"), new byte[0]);
			}
		}

		public void takePhoto () {
			Directory.CreateDirectory (savePath);
			File.WriteAllBytes (Path.Combine (savePath, DateTime.Now.ToString ("yyyyMMdd_HHmmss_fff") + ".jpg"), BlankMedia.Jpeg ());
		}

		public void setMute (int mute) { }
		public long getPropertyLong (int property) { return 0; }
		public float getPropertyFloat (int property) { return 0; }
		public void setMinFrames (int frames) { }
	}
}
