/*
 * The tests drive settings scenes and control screens, checking PlayerPrefs, FYDUIState.Instance
 * flags, the camera bridge's command log, and settings.Realtek, which records the frames, profile,
 * soft-AP fields and firmware it receives. A value set on one screen is checked after a move back
 * to a menu or control screen, which shows that saved choices reach the next screen. Only FLAG,
 * index 5, is read from frames.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Camera = com.ralsaro.unity.jlvideoplugin.AndroidBridge;
using Ijk = com.ralsaro.unity.ijkplayer.IjkPlayerPluginBridge;

// The settings screens, and Realtek drones with their camera's settings.
public class SettingsTests
{
	const int FLAG = 5;

	[Fact]
	public void JieLiSettingsAreSavedAndUsedWhenTheControlScreenOpensAgain ()
	{
		Player player = Phone.Start ("VALLATROMainScene");
		// The aileron trim is pushed to its end before settings open, so that resetParameters has
		// something to put back to 0.
		player.Do ("wait 0.2", "press playButton", "wait 0.6", "touch AILSeekbar 1 0", "press settingButton", "wait 0.2");
		Assert.Equal ("Settings", player.Scene);
		player.Do ("press toggle720", "press toggleHD", "press toggleTF", "choose channelDropdown 1", "press rtsVoiceSwitch",
			"press rightHandModeSwitch", "press debugMode", "press dontLossData", "press resetParameters");
		Assert.Equal ("1", PlayerPrefs.GetString ("JL_SizeMode"));
		Assert.Equal (0, PlayerPrefs.GetInt ("JL_SaveInPhone"));
		Assert.Equal (1, PlayerPrefs.GetInt ("JL_Channel"));
		// The camera bridge must report a buffer size of 2 once these switches are set.
		Assert.Equal (2, Camera.getBufferSize ());
		Assert.True (player.Says (I18n.Instance.s ("ResetSuc")));
		Assert.Equal (0, FYDUIState.Instance.AILSeekbarValue);
		player.Do ("press backButton", "wait 0.2");
		Assert.Equal ("VALLATROMainScene", player.Scene);
		// The log is cleared so that the Contains checks below see only commands sent when the
		// control screen reopens.
		Camera.log.Clear ();
		player.Do ("press playButton", "wait 0.6");
		Assert.Contains ("command 0050 9 1", Camera.log);
		Assert.Contains ("command 0054 1", Camera.log);
		// The screen must reopen with the saved layout: the stick group at (400, -150) and the fps
		// text shown.
		Assert.Equal (new Vector2 (400, -150), ((RectTransform)player.Find ("gasJoystickGroup").transform).anchoredPosition);
		Assert.True (player.Shown ("fpsText"));
	}

	[Fact]
	public void LanguageAndAutoSaveSwitches ()
	{
		Player player = Phone.Start ("BYSettings");
		player.Do ("wait 0.2", "press autoSaveParametersSwitch");
		Assert.False (FYDUIState.Instance.autoSaveParamters);
		// The current language is read first because the switch goes to the other one: Chinese to
		// English, anything else to Chinese.
		bool chinese = FYDUIState.Instance.iszh_cn;
		player.Do ("press languageChange", "wait 0.2");
		Assert.Equal ("BYSettings", player.Scene);
		Assert.Equal (chinese ? I18n.EN_US : I18n.ZH_CN, I18n.Instance.CurrentLocale);
	}

	[Fact]
	public void ZendetecSettingsFlipTheirFlagsAndResetTrims ()
	{
		Player player = Phone.Start ("WoolSetting");
		player.Do ("wait 0.2", "press autoSaveParaButton", "press rightHandModeButton", "press resetParametersButton");
		Assert.False (FYDUIState.Instance.autoSaveParamters);
		Assert.True (FYDUIState.Instance.rightHandMode);
		Assert.Equal ("OnSprite", player.Find<UnityEngine.UI.Image> ("rightHandModeButton").sprite.name);
		Assert.True (player.Says ("Reset successful"));
	}

	[Fact]
	public void ARealtekWifiSwitchesTheGenericScreenToTheRealtekCamera ()
	{
		Settings settings = Phone.Settings ();
		Player player = Phone.Start ("VALLATROControl", settings);
		// The Wi-Fi changes while the screen runs, and 0.6 s later no JL_SYSAREN_Controller may
		// remain, while the camera drone must have frames.
		player.Do ("wait 0.6", "wifi ipcam_77", "wait 0.6");
		Assert.Equal (HardwardType.Realtek, App.hardware);
		Assert.DoesNotContain (Engine.LiveObjects (), o => o.GetComponent<JL_SYSAREN_Controller> () != null);
		Assert.NotNull (settings.Realtek.Time);
		Assert.NotEmpty (settings.Realtek.Frames);
		Assert.StartsWith ("用时: ", player.Text ("usedTimeText"));
		Assert.StartsWith ("rtsp://", Ijk.lastLoaded);
		player.Do ("press turnOutButton", "wait 0.3");
		// The flip command shows as 0x08 in the flag byte of the last frame the camera drone got.
		Assert.Equal (0x08, settings.Realtek.Frames.Last () [FLAG]);
		player.Do ("press photoButton", "press recordButton", "wait 0.2", "press recordButton");
		string media = Path.Combine (settings.Storage, "Drone", "Record");
		Assert.Single (Directory.GetFiles (media, "*.jpg"));
		Assert.Single (Directory.GetFiles (media, "*.mp4"));
	}

	// Each screen with a Realtek controller builds the controller of the Wi-Fi that the phone is
	// on (its name in any case), and swaps both ways when the Wi-Fi changes. The drone listens on an
	// address of its own, which no sender left over from another run reaches.
	[Theory]
	[InlineData ("VALLATROControl", "IPCAM_1")]
	[InlineData ("CAMControl", "IPCAM_1")]
	[InlineData ("F360Control", "IPCAM_1")]
	[InlineData ("FENLAROControl", "IPCAM_1")]
	[InlineData ("KGControl", "RTL8721CSM_1")]
	[InlineData ("RealControl", "IPCAM_1")]
	[InlineData ("DHUFOControl", "IPCAM_1")]
	[InlineData ("WelvaRelControl", "IPCAM_1")]
	[InlineData ("ZendetecControl", "IPCAM_1")]
	[InlineData ("XAControl", "IPCAM_1")]
	public void EachWifiGetsTheControllerOfItsDrone (string scene, string realtek)
	{
		Settings settings = Phone.Settings (realtek);
		settings.DroneAddress = "127.0.0.2";
		Player player = Phone.Start (scene, settings);
		// The loop starts on the camera Wi-Fi, leaves it and comes back, so the swap is checked
		// both ways; the first pass needs no change because the phone already starts on that
		// network.
		foreach (string wifi in new [] { realtek, "wifi_camera_demo", realtek }) {
			// The Wi-Fi is changed while the app is out of focus, and focus is then given back.
			if (wifi != settings.WifiName) player.Do ("focus off", "wifi " + wifi, "focus on");
			player.Do ("wait 0.6");
			settings.WifiName = wifi;
			// Both recorders are cleared or counted just before the 0.3 s window, so the checks
			// below judge only frames sent after the swap has settled.
			settings.Drone.Clear ();
			int sent = settings.Realtek.Frames.Count;
			player.Wait (0.3);
			bool onRealtek = wifi == realtek;
			Assert.Equal (onRealtek ? HardwardType.Realtek : HardwardType.JieLi, App.hardware);
			Assert.Equal (onRealtek, Engine.LiveObjects ().Single (o => Engine.ActiveInHierarchy (o) && o.GetComponent<ProtocolController> () != null).GetComponent<Realtek_SYSAREN_Controller> () != null);
			Assert.Equal (onRealtek, settings.Realtek.Frames.Count > sent);
			// Exactly one of the two drones receives frames in the window.
			Assert.Equal (onRealtek, settings.Drone.Frames.Count == 0);
		}
	}

	[Fact]
	public void RealtekSettingsTalkToTheCamera ()
	{
		Settings settings = Phone.Settings ("ipcam_1");
		Player player = Phone.Start ("HDMainScene", settings);
		player.Do ("wait 0.2", "press settingButton", "wait 0.5");
		Assert.Equal ("RealtekSettings", player.Scene);
		Assert.Contains ("sysInfo", player.Text ("statusText"));
		Assert.Contains ("ipcam_drone", player.Text ("softApText"));
		Assert.True (player.Find<UnityEngine.UI.Toggle> ("toggle720").isOn && player.Find<UnityEngine.UI.Dropdown> ("bitRateDropdown").value == 1);
		// Frame rate choice 2 must become 20 fps and the VGA toggle 640x480 in the camera's saved
		// profile.
		player.Do ("choose frameRateDropdown 2", "press toggleVGA", "type ssidInput newap", "type passwordInput secret99", "press softApSaveButton", "press updateButton", "wait 1");
		Assert.Equal (20L, settings.Realtek.Profile ["fps"]);
		Assert.Equal ("640x480", settings.Realtek.Profile ["resolution"]);
		Assert.Equal ("newap", settings.Realtek.SoftAp ["ssid"]);
		Assert.Equal (150000, settings.Realtek.FirmwareBytes);
		Assert.Equal ("firmware 上传完成", player.Text ("updateText"));
		// The camera goes away: the screen shows why each request failed.
		settings.Realtek.Close ();
		player.Do ("type ssidInput other", "press softApSaveButton", "press updateButton", "wait 1");
		Assert.Contains ("refused", player.Text ("softApText"));
		Assert.Contains ("refused", player.Text ("updateText"));
	}
}
