/*
 * Say passes words to the recognizer through the Player's callback command, sending them to
 * PocketSphinxObject first as a partial and then as a final result, and each word must show in the
 * next drone frame. The drawing tests press out a path on uiLineRenderer and read the aileron and
 * elevator bytes it produces.
 */
using UnityEngine;
using Xunit;
using Sphinx = com.ralsaro.unity.pocketsphinx_plugin.PocketSphinxPlugin;

// Voice commands through the PocketSphinx stand-in, and flying a drawn path, on the generic screen.
public class VoiceAndDrawingTests
{
	const int AIL = 1, ELE = 2, THR = 3, FLAG = 5;

	static void Say (Player player, string words)
	{
		player.Do ("callback PocketSphinxObject OnPartialResult " + words, "callback PocketSphinxObject OnResult " + words);
	}

	[Fact]
	public void EnglishWordsFlyTheDroneAndLeavingAltitudeHoldStopsListening ()
	{
		Player player = Phone.Start ("VALLATROControl");
		player.Do ("wait 0.5", "press staticHeightButton", "press moreButton", "press voiceButton");
		Assert.Equal ("en", Sphinx.setup);
		Assert.True (Sphinx.listening);
		Say (player, "take off");
		Assert.Equal (0x01, player.Sent () [FLAG]);
		Assert.True (player.Says ("take off"));
		Say (player, "higher");
		Assert.Equal (255, player.Sent () [THR]);
		// "higher" is a pulse: full throttle 255 in the first frame, back to centre 128 half a
		// second later.
		Assert.Equal (128, player.Sent (0.5) [THR]);
		Say (player, "forward");
		// Forward moves the elevator 52 above centre, 128 + 52 = 180; the Chinese left below moves
		// the aileron the same amount down, 128 - 52 = 76.
		Assert.Equal (180, player.Sent () [ELE]);
		player.Do ("press staticHeightButton");
		Assert.False (Sphinx.listening);
	}

	[Fact]
	public void ChineseWordsAfterAChineseMenu ()
	{
		Player player = Phone.Start ("VALLATROMainScene");
		player.Do ("wait 0.2", "press playButton", "wait 0.5", "press staticHeightButton", "press moreButton", "press voiceButton");
		Assert.Equal ("zh-ptm", Sphinx.setup);
		Say (player, "向左");
		Assert.Equal (76, player.Sent () [AIL]);
	}

	[Fact]
	public void ADrawnPathFliesTheLittleDroneAndSteersTheRightStick ()
	{
		Player player = Phone.Start ("VALLATROControl");
		player.Do ("wait 0.5", "press moreButton", "press drawingButton");
		Assert.Equal (0, player.Find<CanvasGroup> ("dirJoystickGroup").alpha);
		Assert.True (player.Shown ("uiLineRenderer") && player.Shown ("littleDrone"));
		player.Do ("touch uiLineRenderer -0.6 0", "drag uiLineRenderer -0.9 0", "release uiLineRenderer -0.9 0");
		// A stroke lying wholly left of centre leaves the aileron at centre 128.
		Assert.Equal (128, player.Sent () [AIL]);
		player.Do ("touch uiLineRenderer 0.2 0", "drag uiLineRenderer 0.5 0", "drag uiLineRenderer 0.8 0", "release uiLineRenderer 0.8 0");
		byte[] frame = player.Sent (0.3);
		// The rightward stroke gives aileron 141, 13 above centre, with the elevator at centre; by
		// 1.8 s after the release the aileron is back at 128.
		Assert.Equal (new [] { 141, 128 }, new int[] { frame [AIL], frame [ELE] });
		Assert.True (((RectTransform)player.Find ("littleDrone").transform).anchoredPosition.x > 128);
		Assert.Equal (128, player.Sent (1.5) [AIL]);
		player.Do ("press showHideButton");
		Assert.False (player.Shown ("uiLineRenderer"));
		Assert.Equal (1, player.Find<CanvasGroup> ("dirJoystickGroup").alpha);
	}

	[Fact]
	public void TheHdBottomReturnButtonLeavesDrawing ()
	{
		Player player = Phone.Start ("HDControl");
		player.Do ("wait 0.5", "press moreButton", "press drawingButton", "press bottomReturnButton", "touch rightJoystick 1 0");
		Assert.Equal (255, player.Sent () [AIL]);
	}
}
