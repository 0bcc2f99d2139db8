// Stand-in for the Umeng analytics plugin: it logs each call and sends nothing.
using UnityEngine;

namespace Umeng
{
	public class Analytics
	{
		public static void StartWithAppKeyAndChannelId (string appKey, string channelId) {
			Debug.Log ("Umeng: start, channel " + channelId);
		}
	}

	public class GA : Analytics
	{
		public static void StartLevel (string level) {
			Debug.Log ("Umeng: level " + level);
		}
	}
}
