/*
 * Each test starts a main menu scene, sometimes with a menu variant chosen through Settings.Menu,
 * and checks what its buttons open and what they leave in shared state such as
 * I18n.Instance.CurrentLocale, FYDUIState.Instance.staticHeightMode or the static fields of the
 * plugin bridges. The "wifi" command changes the network name the app sees, and "load" opens a
 * scene directly, so a test can return to a menu without pressing a back button.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Each row gives the scene, its menu variant (empty for scenes without one), the locale the
	/// menu must start in, and whether pressing the altitude hold switch turns staticHeightMode on.
	/// </summary>
	[Theory]
	[InlineData ("VALLATROMainScene", "VALLATRO", I18n.ZH_CN, true)]
	[InlineData ("VALLATROMainScene", "ARE", I18n.PLK, true)]
	[InlineData ("VALLATROMainScene", "Ody", I18n.EN_US, true)]
	[InlineData ("VALLATROMainScene", "Raptor", I18n.EN_US, true)]
	[InlineData ("HDMainScene", "", I18n.ZH_CN, true)]
	[InlineData ("DHUFOMainScene", "", I18n.EN_US, true)]
	[InlineData ("RadioMainScene", "", I18n.ZH_CN, true)]
	[InlineData ("WelvarelMainScene", "", I18n.ZH_CN, true)]
	[InlineData ("YTYLMainScene", "", I18n.EN_US, true)]
	[InlineData ("ZendetecMainScene", "", I18n.ES, false)]
	public void EachMainMenuStartsAndChecksTheWifi (string scene, string menu, string locale, bool bindsAltitudeHold)
	{
		Settings settings = Phone.Settings ();
		settings.Menu = menu;
		Player player = Phone.Start (scene, settings);
		player.Wait (0.2);
		Assert.Equal (scene, player.Scene);
		Assert.Equal (locale, I18n.Instance.CurrentLocale);
		Assert.EndsWith ("1.0", player.Text ("versionText"));
		// The switch label must read OFF in the English locale and something else in every other
		// locale.
		Assert.Equal (locale == I18n.EN_US, player.Text ("fixedModeSwitch/text") == "OFF");
		Assert.False (player.Shown ("titleText"));
		// titleText is hidden on the default network, appears once the phone moves to HomeNetwork,
		// and hides again on a Radiofly name.
		player.Do ("wifi HomeNetwork");
		Assert.True (player.Shown ("titleText"));
		player.Do ("wifi Radiofly-1234");
		Assert.False (player.Shown ("titleText"));
		player.Do ("press fixedModeSwitch");
		Assert.Equal (bindsAltitudeHold, FYDUIState.Instance.staticHeightMode);
	}

	[Fact]
	public void AltitudeHoldLastsToTheNextRun ()
	{
		Settings settings = Phone.Settings ();
		Player player = Phone.Start ("RadioMainScene", settings);
		player.Do ("wait 0.2", "press fixedModeSwitch");
		// The same Settings object, with the same folders, is passed to the second Start, and the
		// switch must come back on.
		player.Stop ();
		player = Phone.Start ("RadioMainScene", settings);
		player.Wait (0.2);
		Assert.True (player.Find<Switch> ("fixedModeSwitch").isOn);
	}

	[Theory]
	[InlineData ("VALLATROMainScene", "VALLATRO", "press languageChange", I18n.EN_US)]
	[InlineData ("VALLATROMainScene", "ARE", "press languageChange", I18n.EN_US)]
	[InlineData ("HDMainScene", "", "press languageButton", I18n.EN_US)]
	public void TheLanguageSwitchReloadsTheMenuInTheOtherLanguage (string scene, string menu, string press, string locale)
	{
		Settings settings = Phone.Settings ();
		settings.Menu = menu;
		Player player = Phone.Start (scene, settings);
		player.Wait (0.2);
		// From each menu's starting language both presses must land on English, with the same
		// scene reloaded.
		player.Do (press, "wait 0.2");
		Assert.Equal (locale, I18n.Instance.CurrentLocale);
		Assert.Equal (scene, player.Scene);
		Assert.Equal ("OFF", player.Text ("fixedModeSwitch/text"));
	}

	[Theory]
	[InlineData ("VALLATROMainScene", "VALLATRO", "VALLATROControl", "VALLATROHelp")]
	[InlineData ("DHUFOMainScene", "", "DHUFOControl", "DHUFOHelp")]
	[InlineData ("RadioMainScene", "", "RadioControl", "RadioHelp")]
	[InlineData ("WelvarelMainScene", "", "WelvaRelControl", "WelvarelHelp")]
	[InlineData ("YTYLMainScene", "", "YTYLControl", "YTYLHelp")]
	[InlineData ("ZendetecMainScene", "", "ZendetecControl", "ZendetecHelp")]
	public void PlayAndHelpOpenTheirScreensAndHelpGoesBack (string scene, string menu, string control, string help)
	{
		Settings settings = Phone.Settings ();
		settings.Menu = menu;
		Player player = Phone.Start (scene, settings);
		player.Do ("wait 0.2", "press helpButton", "wait 0.1");
		Assert.Equal (help, player.Scene);
		player.Do ("press backButton", "wait 0.2");
		Assert.Equal (scene, player.Scene);
		player.Do ("press playButton", "wait 0.1");
		Assert.Equal (control, player.Scene);
	}

	[Fact]
	public void HdModeButtonsSetAltitudeHoldAndOpenTheHdScreen ()
	{
		Player player = Phone.Start ("HDMainScene");
		player.Do ("wait 0.2", "press playButton");
		// Play on this menu first shows the enterBg mode panel instead of leaving the scene.
		Assert.True (player.Shown ("enterBg"));
		player.Do ("press returnButton");
		Assert.False (player.Shown ("enterBg"));
		player.Do ("press playButton", "press mode2Button", "wait 0.1");
		Assert.Equal ("HDControl", player.Scene);
		Assert.True (FYDUIState.Instance.staticHeightMode);
		// The first mode press left the menu, so the scene is loaded again to reach the panel.
		player.Do ("load HDMainScene", "wait 0.1", "press playButton", "press mode1Button", "wait 0.1");
		Assert.False (FYDUIState.Instance.staticHeightMode);
	}

	[Theory]
	[InlineData ("HDMainScene", "wifi_camera_demo", "Settings")]
	[InlineData ("HDMainScene", "IPCAM-5G", "RealtekSettings")]
	[InlineData ("HDControl", "IPCAM-5G", "RealtekSettings")]
	[InlineData ("ZendetecMainScene", "Zendetec_UFO", "WoolSetting")]
	public void SettingsOpenForTheWifiThePhoneIsOn (string scene, string wifi, string settingsScene)
	{
		// The Wi-Fi name alone picks which settings scene opens, from a control screen as well as
		// from a menu.
		Player player = Phone.Start (scene, Phone.Settings (wifi));
		player.Do ("wait 0.2", "press settingButton", "wait 0.1");
		Assert.Equal (settingsScene, player.Scene);
	}

	[Fact]
	public void WifiSettingsMediaAndTheSimulatorThroughTheLoadingOverlayOpen ()
	{
		Player player = Phone.Start ("YTYLMainScene");
		player.Do ("press wifiButton");
		Assert.Equal (1, com.ralsaro.unity.nativehelper.NativeHelper.wifiSettingsOpened);
		player.Do ("press mediaButton", "wait 0.1");
		Assert.Equal ("MediaBrowser", player.Scene);
		player.Do ("load YTYLMainScene", "wait 0.1", "press simulatorButton");
		// The loading overlay is shown at once, and the simulator scene only arrives within the
		// next 0.2 s.
		Assert.True (player.Shown ("Canvas/Loading(Clone)"));
		player.Do ("wait 0.2");
		Assert.Equal ("Simulator", player.Scene);
	}

	[Fact]
	public void QuitAndTheBackKeyEndTheApp ()
	{
		Player player = Phone.Start ("VALLATROMainScene");
		// The control screen connects the camera bridge, and the connection stays after Back to
		// the menu until Quit.
		player.Do ("wait 0.2", "press playButton", "wait 0.6", "press backButton", "wait 0.2");
		Assert.True (com.ralsaro.unity.jlvideoplugin.AndroidBridge.connected);
		player.Do ("press quitButton");
		Assert.False (com.ralsaro.unity.jlvideoplugin.AndroidBridge.connected);
		Assert.True (player.Ended);
		player = Phone.Start ("DHUFOMainScene");
		// "back" is the device back key.
		player.Do ("back", "wait 0.1");
		Assert.True (player.Ended);
	}

	[Fact]
	public void TheIntroPlaysItsMovieThenOpensTheMenu ()
	{
		Player player = Phone.Start ("DHLanuch");
		// The movie is started as soon as the scene loads, before any wait.
		Assert.Equal ("intro.mp4", Engine.PlayedMovie);
		player.Wait (0.2);
		Assert.Equal ("DHUFOMainScene", player.Scene);
	}
}
