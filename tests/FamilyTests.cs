/*
 * Each test opens one control screen in a fresh Player, presses its buttons through Do, then reads
 * the last frame the drone received via Sent, which first lets the app run for its wait in
 * seconds. The constants index that frame: bytes 0 and 7 hold fixed head and tail values, 1 and 3
 * the aileron and throttle sticks, and 5 a bit field of flight commands. Waits add up, so a flag
 * read with Sent(1.0) after a plain Sent() is seen 1.2 s after the press.
 */
using Xunit;

// Each drone family flown from its own control screen: the frame its drone receives after a command.
public class FamilyTests
{
	const int HEAD = 0, AIL = 1, THR = 3, FLAG = 5, TAIL = 7;

	/// <summary>
	/// Waits half a second after start so the screen is up before the first command; Do fails the
	/// test on any command the Player refuses.
	/// </summary>
	static Player Fly (string scene, params string[] commands)
	{
		Player player = Phone.Start (scene);
		player.Wait (0.5);
		player.Do (commands);
		return player;
	}

	// Screens whose controller doesn't force altitude hold get it from the user first.
	[Theory]
	[InlineData ("RadioControl", "press staticHeightButton")]
	[InlineData ("YTYLControl", "press staticHeightButton")]
	[InlineData ("FENLAROControl", "press staticHeightButton")]
	[InlineData ("F360Control", "wait 0")]
	[InlineData ("ZendetecControl", "wait 0")]
	public void TakeOffSendsItsFlagInAltitudeHold (string scene, string altitudeHold)
	{
		// "wait 0" is a command that does nothing, so screens that hold altitude on their own
		// share the theory without a button press.
		Player player = Fly (scene, altitudeHold, "press takeOffButton");
		byte[] frame = player.Sent ();
		Assert.Equal (new [] { 0x66, 0x80, 0x01, 0x99 }, new int[] { frame [HEAD], frame [THR], frame [FLAG], frame [TAIL] });
	}

	[Fact]
	public void F360LandsAgainAfterATakeOff ()
	{
		Player player = Fly ("F360Control", "press landButton");
		Assert.Equal (0x02, player.Sent () [FLAG]);
		player.Do ("wait 1", "press takeOffButton", "wait 1.2", "press landButton");
		Assert.Equal (0x02, player.Sent () [FLAG]);
	}

	[Fact]
	public void ZendetecHeadlessSetsItsBitUntilPressedAgain ()
	{
		Player player = Fly ("ZendetecControl", "press moreButton", "press noHeadButton");
		Assert.Equal (0x10, player.Sent () [FLAG]);
		player.Do ("press noHeadButton");
		Assert.Equal (0, player.Sent () [FLAG]);
	}

	[Fact]
	public void CamFliesWithItsTwoSpeeds ()
	{
		Player player = Fly ("CAMControl", "press takeOffButton", "touch rightJoystick 1 0");
		byte[] frame = player.Sent ();
		Assert.Equal (0x01, frame [FLAG]);
		Assert.Equal (255, frame [AIL]);
		player.Do ("press speedButton");
		// The second speed shrinks full right stick: 128 + 64 + 1 = 193, an offset of 65 from the
		// centre 128 instead of the 127 that 255 gives.
		Assert.Equal (128 + 64 + 1, player.Sent () [AIL]);
	}

	[Fact]
	public void KgTakeOffLatchesStartAndThenStop ()
	{
		Player player = Fly ("KGControl", "press staticHeightButton", "touch leftJoystick 0 1", "press takeOffButton");
		// Sent(1.2) reads the frame 1.2 s after the press, with the left stick held full up so
		// throttle shows 255.
		byte[] frame = player.Sent (1.2);
		Assert.Equal (0x02, frame [FLAG]);
		Assert.Equal (255, frame [THR]);
		player.Do ("press takeOffButton");
		Assert.Equal (0x04, player.Sent () [FLAG]);
	}

	[Theory]
	[InlineData ("RealControl")]
	[InlineData ("WelvaRelControl")]
	public void CcFramesCarryTheLand (string scene)
	{
		Player player = Fly (scene, "press staticHeightButton", "press landButton");
		byte[] frame = player.Sent ();
		Assert.Equal (new [] { 0xCC, 0x02, 0x33 }, new int[] { frame [HEAD], frame [FLAG], frame [TAIL] });
	}

	[Fact]
	public void UfoLockButtonSendsLockForASecond ()
	{
		Player player = Fly ("DHUFOControl", "press lockButton");
		Assert.Equal (0x20, player.Sent () [FLAG]);
		// Read 1.2 s after the press, after the lock's second has run out.
		Assert.Equal (0, player.Sent (1.0) [FLAG]);
	}

	[Fact]
	public void XaTakeOffUsesItsOwnBit ()
	{
		Player player = Fly ("XAControl", "press staticHeightButton", "press takeOffButton");
		Assert.Equal (0x02, player.Sent () [FLAG]);
	}

	[Fact]
	public void XaFlipHoldsItsBitWhileTheStickFlips ()
	{
		Player player = Fly ("XAControl", "press turnOutButton", "touch rightJoystick 0 1");
		// Masked with 0x40 because other flag bits may be set; the bit must be set 0.1 s after the
		// flick and clear 0.5 s after it.
		Assert.Equal (0x40, player.Sent (0.1) [FLAG] & 0x40);
		Assert.Equal (0, player.Sent (0.4) [FLAG] & 0x40);
	}

	[Fact]
	public void WsStopIsTheTopBit ()
	{
		Player player = Fly ("WSControl", "press connectButton", "wait 0.5", "press staticHeightButton", "press stopButton");
		Assert.Equal (0x80, player.Sent () [FLAG] & 0x80);
		player.Do ("load WSControl", "wait 0.5");
		player.Settings.Drone.Clear ();
		// Clearing the recorded frames after the reload makes the head byte come from a frame the
		// new screen sent.
		Assert.Equal (0x66, player.Sent (0.3) [HEAD]);
	}

	[Fact]
	public void Ufo2017TakeOffSendsLandThenTakeOff ()
	{
		Player player = Fly ("UFO2017Control", "press connectButton", "wait 0.5", "press staticHeightButton", "press takeOffButton");
		Assert.Equal (0x02, player.Sent () [FLAG] & 0x03);
		Assert.Equal (0x01, player.Sent (1.0) [FLAG] & 0x03);
	}

	[Fact]
	public void ByTakeOff ()
	{
		Player player = Fly ("BYControl", "press connectButton", "wait 0.5", "press staticHeightButton", "press takeOffButton");
		Assert.Equal (0x01, player.Sent () [FLAG]);
	}
}
