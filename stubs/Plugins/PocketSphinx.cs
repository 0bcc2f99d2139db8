// Stand-in for the Android plugin com.ralsaro.unity.pocketsphinx_plugin.PocketSphinxPlugin: it
// keeps the recognizer's state; what is heard arrives as plugin callbacks (OnPartialResult,
// OnResult) to the registered object, sent with the start's callback command.
using UnityEngine;

namespace com.ralsaro.unity.pocketsphinx_plugin
{
	public class PocketSphinxPlugin
	{
		static PocketSphinxPlugin instance;
		public static string objName;
		public static string setup;
		public static bool listening;

		public static PocketSphinxPlugin getInstance () {
			if (instance == null) instance = new PocketSphinxPlugin ();
			return instance;
		}

		public void registerUnity (string name) { objName = name; }

		public void runRecognizerSetup (string lmDir) {
			setup = lmDir;
			Engine.UnitySendMessage (objName, "OnSetup", "");
		}

		public void startListening () { listening = true; }
		public void stop () { listening = false; }
		public void cancel () { listening = false; }
	}
}
