/*
 * Checks the flight frames that the control screens send, and the screen behaviour around them.
 * Each test starts a scene with Phone.Start, sometimes with Settings kept by the test whose Drone
 * records the frames received, then acts through player.Do and reads the latest frame with
 * player.Sent. Where a flag's timing matters, Sent is given a number of seconds. A frame, as
 * asserted here, is eight bytes: the 0x66 header, aileron, elevator, throttle, rudder, a flag
 * byte, an XOR check of bytes 1 to 5, and 0x99. Static state such as App.hardware, the
 * JLRemoteDevice instance and PlayerPrefs carries across scene loads within a test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The generic (VALLATROControl) and HD (HDControl) control screens flying the JieLi stand-in drone.
public class ControlTests
{
	/// <summary>
	/// Byte indexes into the frame; byte 0 is the 0x66 header and byte 6 the XOR check.
	/// </summary>
	const int AIL = 1, ELE = 2, THR = 3, RUDD = 4, FLAG = 5;
	/// <summary>
	/// Bits of the FLAG byte; a flip sends FLIP and FLIP2 together, 0x08 | 0x40 = 0x48.
	/// </summary>
	const int TAKE_OFF = 0x01, LAND = 0x02, STOP = 0x04, FLIP = 0x08, HEADLESS = 0x10, RETURN = 0x20, FLIP2 = 0x40, GYRO = 0x80;

	/// <summary>
	/// A null settings leaves the choice to Phone.Start; the half-second wait lets the screen
	/// connect and start sending before the test acts.
	/// </summary>
	static Player Fly (string scene, Settings settings = null)
	{
		Player player = Phone.Start (scene, settings);
		player.Wait (0.5);
		return player;
	}

	[Theory]
	[InlineData ("VALLATROMainScene", "wait 0")]
	[InlineData ("HDMainScene", "press mode1Button")]
	public void EnteringTheScreenConnectsAndStartsSendingWithOneDevice (string menu, string enter)
	{
		Settings settings = Phone.Settings ();
		settings.DroneAddress = "127.0.0.3";
		Player player = Phone.Start (menu, settings);
		// On the generic menu, enter is a no-op "wait 0"; the HD menu needs mode1Button before its
		// control screen opens.
		player.Do ("wait 0.2", "press playButton", enter, "wait 0.6");
		Assert.Equal (HardwardType.JieLi, App.hardware);
		Assert.True (JLRemoteDevice.GetInstance ().isConnected);
		Assert.Equal (JLCommon.ARGS_SDCARD_ONLINE, JLRemoteDevice.GetInstance ().sdCardState);
		Assert.True (player.Shown ("background/JLRTView(Clone)"));
		// At rest, aileron, elevator and rudder sit at 0x80, throttle at 0 and no flag is set; the
		// check byte is 0x80 ^ 0x80 ^ 0x00 ^ 0x80 ^ 0x00 = 0x80.
		Assert.Equal (new byte[] { 0x66, 0x80, 0x80, 0x00, 0x80, 0x00, 0x80, 0x99 }, player.Sent ());
		settings.Drone.Clear ();
		player.Wait (0.6);
		// After Clear, 0.6 seconds must bring between 1 and 25 frames: sending goes on steadily,
		// neither stopped nor flooding.
		Assert.InRange (settings.Drone.Frames.Count, 1, 25);
		// Going back and entering again must leave exactly one live object with a JLRemoteDevice,
		// not one per visit.
		player.Do ("call OnBack", "wait 0.2", "press playButton", enter, "wait 0.6");
		Assert.Single (Engine.LiveObjects (), o => o.GetComponent<JLRemoteDevice> () != null);
		Assert.Equal (0x66, player.Sent () [0]);
		// The link breaks and comes back: only the screen that is up answers it.
		player.Do ("callback JLDevice(Clone) OnError lost", "wait 0.8");
		settings.Drone.Clear ();
		player.Wait (0.6);
		Assert.InRange (settings.Drone.Frames.Count, 1, 25);
	}

	// A lost link while the phone is still on the drone's Wi-Fi reconnects and loads the screen
	// again; a screen loaded before it no longer answers.
	[Theory]
	[InlineData ("VALLATROControl")]
	[InlineData ("KGControl")]
	[InlineData ("XAControl")]
	[InlineData ("FENLAROControl")]
	[InlineData ("DHUFOControl")]
	public void ALostLinkLoadsTheScreenAgain (string scene)
	{
		Settings settings = Phone.Settings ();
		settings.DroneAddress = "127.0.0.4";
		Player player = Phone.Start (scene, settings);
		player.Do ("wait 0.6", "load " + scene, "wait 0.6");
		// Kept to prove, after the error, that the scene was loaded again: a new MainController
		// must replace this one.
		GameObject screen = player.Find ("MainController");
		player.Do ("callback JLDevice(Clone) OnError lost", "wait 0.8");
		Assert.Equal (scene, player.Scene);
		Assert.NotSame (screen, player.Find ("MainController"));
		settings.Drone.Clear ();
		player.Wait (0.6);
		Assert.InRange (settings.Drone.Frames.Count, 1, 25);
	}

	[Theory]
	[InlineData ("VALLATROControl", 167, 133)]
	[InlineData ("HDControl", 166, 131)]
	public void SticksSpeedAndTrimsMakeTheFrame (string scene, int aileronAt30, int trimmedCentre)
	{
		Player player = Fly (scene);
		player.Do ("touch leftJoystick 0 1");
		Assert.Equal (255, player.Sent () [THR]);
		player.Do ("drag leftJoystick -1 0");
		byte[] frame = player.Sent ();
		Assert.Equal (0, frame [RUDD]);
		// While the stick is held, its centre gives throttle 128, unlike the 0 sent at rest.
		Assert.Equal (128, frame [THR]);
		player.Do ("touch rightJoystick 1 0");
		frame = player.Sent ();
		Assert.Equal (new [] { 255, 128 }, new int[] { frame [AIL], frame [ELE] });
		// Byte 6 must equal the XOR of bytes 1 to 5, here for a frame with aileron at 255.
		Assert.Equal (frame [AIL] ^ frame [ELE] ^ frame [THR] ^ frame [RUDD] ^ frame [FLAG], frame [6]);
		player.Do ("press speedButton");
		Assert.Equal ("30%", player.Text ("speedButton/Text"));
		// At 30% a full stick no longer reaches 255: the generic screen gives 167 and the HD
		// screen 166, so the two scale a little differently.
		Assert.Equal (aileronAt30, player.Sent () [AIL]);
		player.Do ("release rightJoystick 0 0", "touch AILSeekbar 1 0");
		// With the stick released, one right step on the aileron trim moves the centre from 128 to
		// 133 on the generic screen and to 131 on HD.
		Assert.Equal (trimmedCentre, player.Sent () [AIL]);
	}

	[Fact]
	public void TrimsAreSavedForTheNextRun ()
	{
		Settings settings = Phone.Settings ();
		Player player = Fly ("VALLATROControl", settings);
		player.Do ("touch ELESeekbar -1 0", "touch ELESeekbar -1 0");
		player.Stop ();
		// The same Settings object is passed again, so the trims saved by the stopped run are read
		// back on this start.
		player = Fly ("VALLATROControl", settings);
		// Two left steps on the elevator trim must come back as 119, written here as 128 - 8 - 1.
		Assert.Equal (128 - 8 - 1, player.Sent () [ELE]);
	}

	[Theory]
	[InlineData ("VALLATROControl")]
	[InlineData ("HDControl")]
	public void AltitudeHoldTakeOffLandAndStopSendTheirFlagForASecond (string scene)
	{
		Player player = Fly (scene);
		// takeOffButton shows only while altitude hold is on.
		Assert.False (player.Shown ("takeOffButton"));
		player.Do ("press staticHeightButton");
		// With altitude hold on, throttle rests at 128 and returns there when the stick is
		// released.
		Assert.Equal (128, player.Sent () [THR]);
		player.Do ("touch leftJoystick 0 1", "release leftJoystick 0 1");
		Assert.Equal (128, player.Sent () [THR]);
		// Each button sets its own flag in the next frame, and one second later the flag byte is
		// back to 0.
		foreach (var button in new [] { ("takeOffButton", TAKE_OFF), ("landButton", LAND), ("stopButton", STOP) }) {
			player.Do ("press " + button.Item1);
			Assert.Equal (button.Item2, player.Sent () [FLAG]);
			Assert.Equal (0, player.Sent (1.0) [FLAG]);
		}
		player.Do ("press staticHeightButton");
		// Turning altitude hold off drops the resting throttle back to 0.
		Assert.Equal (0, player.Sent () [THR]);
		Assert.False (player.Shown ("takeOffButton"));
	}

	[Theory]
	[InlineData ("VALLATROControl")]
	[InlineData ("HDControl")]
	public void FlipHeadlessReturnGyroAndGravityShowInTheFrame (string scene)
	{
		Player player = Fly (scene);
		player.Do ("press turnOutButton", "touch rightJoystick 0 1");
		byte[] frame = player.Sent (0.1);
		Assert.Equal (FLIP | FLIP2, frame [FLAG]);
		Assert.Equal (255, frame [ELE]);
		player.Do ("release rightJoystick 0 0");
		// Releasing the stick ends the flip, so within 0.4 seconds the flag byte is 0 again.
		Assert.Equal (0, player.Sent (0.4) [FLAG]);
		player.Do ("press moreButton", "press noHeadButton");
		Assert.Equal (HEADLESS, player.Sent () [FLAG]);
		// The second press of noHeadButton and returnButton switches each off again before the
		// next button, so each frame shows only one flag.
		player.Do ("press noHeadButton", "press returnButton");
		Assert.Equal (RETURN, player.Sent () [FLAG]);
		player.Do ("press returnButton", "press gyroscopeButton");
		Assert.Equal (GYRO, player.Sent () [FLAG]);
		// Gyro is a one-second pulse, unlike headless and return, which stay on until pressed
		// again.
		Assert.Equal (0, player.Sent (1.0) [FLAG]);
		// In gravity mode, tilting the phone left gives aileron 0, and the right stick held to the
		// right no longer changes it.
		player.Do ("press gravityButton", "tilt -1 0 0");
		Assert.Equal (0, player.Sent () [AIL]);
		player.Do ("touch rightJoystick 1 0");
		Assert.Equal (0, player.Sent () [AIL]);
	}

	// A screen switched off and on again still runs each button's command once.
	[Theory]
	[InlineData ("VALLATROControl")]
	[InlineData ("HDControl")]
	[InlineData ("CAMControl")]
	[InlineData ("F360Control")]
	[InlineData ("FENLAROControl")]
	[InlineData ("KGControl")]
	[InlineData ("RealControl")]
	[InlineData ("DHUFOControl")]
	[InlineData ("WelvaRelControl")]
	[InlineData ("ZendetecControl")]
	[InlineData ("XAControl")]
	public void AScreenSwitchedOffAndOnOpensItsMoreMenuWithOnePress (string scene)
	{
		Player player = Fly (scene);
		GameObject main = player.Find ("MainController");
		// Deactivating and then reactivating runs the screen's disable and enable paths before the
		// press.
		main.SetActive (false);
		main.SetActive (true);
		player.Do ("press moreButton");
		Assert.True (player.Shown ("moreMenuGroup"));
	}

	[Fact]
	public void HdReturnStopsWhenTheRightStickMoves ()
	{
		Player player = Fly ("HDControl");
		player.Do ("press moreButton", "press returnButton");
		Assert.Equal (RETURN, player.Sent () [FLAG]);
		player.Do ("touch rightJoystick 0 1");
		// On HD any move of the right stick cancels return, so the flag byte is 0 in the next
		// frame.
		Assert.Equal (0, player.Sent () [FLAG]);
	}

	[Fact]
	public void HidingTheControlsPausesSendingAndIsSaved ()
	{
		Player player = Fly ("VALLATROControl");
		player.Do ("press showHideButton");
		Assert.False (player.Shown ("controlWrapper"));
		// The hidden state is saved in PlayerPrefs under hide_control as 1.
		Assert.Equal (1, PlayerPrefs.GetInt ("hide_control"));
		player.Wait (0.2);
		player.Settings.Drone.Clear ();
		// Sent gives null when no frame has arrived since Clear, which shows that sending is
		// paused.
		Assert.Null (player.Sent ());
		// A touch on touchArea fades the top bar to 0 and disables moreButton; the second touch
		// below brings them back before the controls are shown again.
		player.Do ("touch touchArea 0 0");
		Assert.Equal (0, player.Find<CanvasGroup> ("topBarGroup").alpha);
		Assert.False (player.Find<UnityEngine.UI.Button> ("moreButton").interactable);
		player.Do ("touch touchArea 0 0", "press showHideButton");
		Assert.True (player.Shown ("controlWrapper"));
		Assert.Equal (0x66, player.Sent () [0]);
	}

	[Fact]
	public void HdScreenChromeHidesItsBarsAndOpensItsDrawerAndFullScreen ()
	{
		Player player = Fly ("HDControl");
		player.Do ("press bottomButton");
		// bottomButton slides the bottom bar to anchored y 84.5 and swaps its own sprite to
		// bottomDown.
		Assert.Equal (84.5f, ((RectTransform)player.Find ("bottomBG").transform).anchoredPosition.y);
		Assert.Equal ("bottomDown", player.Find<UnityEngine.UI.Image> ("bottomButton").sprite.name);
		player.Do ("press onOffButton");
		// Full screen shows fullReturnButton and hides the photo button; fullReturnButton brings
		// the controls back and hides itself.
		Assert.True (player.Shown ("fullReturnButton"));
		Assert.False (player.Shown ("photoButton"));
		player.Do ("touch touchArea 0 0");
		Assert.Equal (0, player.Find<CanvasGroup> ("topBarGroup").alpha);
		player.Do ("touch touchArea 0 0");
		Assert.Equal (1, player.Find<CanvasGroup> ("topBarGroup").alpha);
		player.Do ("press fullReturnButton");
		Assert.True (player.Shown ("controlWrapper"));
		Assert.False (player.Shown ("fullReturnButton"));
	}

	[Fact]
	public void MoreMenuUnknownWifiAndTheScreensItOpens ()
	{
		Player player = Phone.Start ("VALLATROMainScene");
		player.Do ("wait 0.2", "press playButton", "wait 0.6");
		Assert.False (player.Shown ("moreMenuGroup"));
		player.Do ("press moreButton");
		Assert.True (player.Shown ("moreMenuGroup"));
		player.Do ("wifi HomeNetwork");
		// An unknown network clears the hardware type and disconnects the device.
		Assert.Equal (HardwardType.Unknown, App.hardware);
		Assert.False (JLRemoteDevice.GetInstance ().isConnected);
		var camera = com.ralsaro.unity.jlvideoplugin.AndroidBridge.log;
		// The list is cleared under a lock on itself, so the single 0027 request counted below is
		// one made after the switch to wifi_camera_demo.
		lock (camera) camera.Clear ();
		player.Do ("wifi wifi_camera_demo", "wait 0.5");
		Assert.True (JLRemoteDevice.GetInstance ().isConnected);
		Assert.Single (camera, l => l == "request 0027");
		player.Do ("press backButton", "wait 0.2");
		Assert.Equal ("VALLATROMainScene", player.Scene);
		player.Do ("press playButton", "wait 0.2");
		// Each button must open its scene; loading VALLATROControl again returns to the control
		// screen for the next button.
		foreach (var open in new [] { ("mediaButton", "MediaBrowser"), ("settingButton", "Settings"), ("simulatorButton", "Simulator") }) {
			player.Do ("press " + open.Item1, "wait 0.2");
			Assert.Equal (open.Item2, player.Scene);
			player.Do ("load VALLATROControl", "wait 0.2");
		}
	}
}
