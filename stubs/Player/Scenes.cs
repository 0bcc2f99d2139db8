// The start's scene table: for each scene that the app loads by name, the objects that the scene
// holds, their field values and bindings, and the prefab recipes by field name.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	static readonly string[] menuButtons = {
		"helpButton", "openHelp", "mediaButton", "openMedia", "settingButton", "openSetting",
		"simulatorButton", "openSimulator", "wifiButton", "openWifiSetting", "quitButton", "Quit"
	};

	/// <summary>The table; menu names the brand whose main menu VALLATROMainScene holds.</summary>
	public static Func<string, Action> Lookup (string menu)
	{
		Type vallatro = Type.GetType (menu + "MainController, Assembly-CSharp") ?? Type.GetType (menu.ToUpper () + "MainController, Assembly-CSharp") ?? typeof (VALLATROMainController);
		var table = new Dictionary<string, Action> {
			{ "DHLanuch", Intro },
			{ "VALLATROMainScene", () => Menu (vallatro) },
			{ "HDMainScene", () => Menu (typeof (HDMainController)) },
			{ "DHUFOMainScene", () => Menu (typeof (DHUFOMainController)) },
			{ "RadioMainScene", () => Menu (typeof (RadioMainController)) },
			{ "WelvarelMainScene", () => Menu (typeof (WelvaRelMainController)) },
			{ "YTYLMainScene", () => Menu (typeof (YTYLMainController)) },
			{ "ZendetecMainScene", () => Menu (typeof (ZendetecMainController)) },
		};
		foreach (string help in new [] { "VALLATROHelp", "HDHelp", "DHUFOHelp", "RadioHelp", "WelvarelHelp", "YTYLHelp", "ZendetecHelp" }) {
			table [help] = Help;
		}
		foreach (string later in new [] {
			"VALLATROControl", "HDControl", "DHUFOControl", "RadioControl", "WelvaRelControl", "YTYLControl", "ZendetecControl",
			"CAMControl", "F360Control", "FENLAROControl", "KGControl", "RealControl", "XAControl",
			"MediaBrowser", "HDMediaBrowser", "ZendetecMediaBrowser", "360FMediaBrowser",
			"Settings", "BYSettings", "BYSetting", "WoolSetting", "RealtekSettings", "Simulator", "NotRightWifiScene" }) {
			if (!table.ContainsKey (later)) table [later] = Common;
		}
		return name => table.TryGetValue (name, out Action build) ? build : null;
	}

	/// <summary>What every scene holds: the Canvas, and LoadManager with its loading prefab.</summary>
	static void Common ()
	{
		Stage.Root ("Canvas");
		GameObject loadManager = Stage.Root ("LoadManager", typeof (LoadManager));
		Stage.Get<LoadManager> (loadManager).loadingPrefab = Engine.Asset (() => {
			GameObject loading = Stage.Root ("Loading", typeof (Loading));
			Stage.Child (loading, "spinner", typeof (Image), typeof (AutoRotation));
			return loading;
		});
	}

	static void Intro ()
	{
		Common ();
		GameObject main = Stage.MainController (typeof (DHLanuch));
		Stage.Get<DHLanuch> (main).videoName = "intro.mp4";
	}

	static void Help ()
	{
		Common ();
		GameObject main = Stage.MainController (typeof (HDHelpController));
		Stage.Button (main, "backButton", Stage.Get<HDHelpController> (main), "OnBack");
	}

	static void Menu (Type controller)
	{
		Common ();
		GameObject main = Stage.MainController (controller, typeof (NativeHelper));
		var menu = (Component)Stage.Get<MonoBehaviour> (main);
		Stage.Bind (Stage.Get<NativeHelper> (main).onNetWorkStateChanged, menu, "OnNetworkStatusChanged");
		Stage.Bind (Stage.Field<Button> (menu, "playButton"), menu, "play");
		Stage.Text (menu, "titleText", "Connect the phone to the drone's Wi-Fi");
		Stage.Hide (menu, "titleText");
		for (int i = 0; i < menuButtons.Length; i += 2) {
			Stage.Button (main, menuButtons [i], menu, menuButtons [i + 1]);
		}
		if (menu is HDMainController hd) {
			Stage.Bind (hd.languageButton, hd, "OnLanguageButtonTouch");
			Stage.Button (hd.enterBg.gameObject, "mode1Button", hd, "OnMode1ButtonTouch");
			Stage.Button (hd.enterBg.gameObject, "mode2Button", hd, "OnMode2ButtonTouch");
			Stage.Button (hd.enterBg.gameObject, "returnButton", hd, "OnReturnButtonTouch");
			hd.enterBg.gameObject.SetActive (false);
		}
	}
}
