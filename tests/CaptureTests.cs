/*
 * Drives the app's photo, video-recording and live-view features end to end. Each test starts a
 * scene through Phone.Start with a chosen SD card state and lets it settle. It then sends
 * player.Do commands (presses, waits, focus changes, scene loads) and checks both the UI and the
 * static state of AndroidBridge, which the Camera alias names here in place of UnityEngine.Camera.
 * That bridge keeps a log of request and command strings and flags for the open stream, size, card
 * recording and phone recording, which the tests read after the waits that let the app act. Saved
 * files are counted on disk, under the card folder or under the phone storage's Drone/DroneRecord
 * folder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Camera = com.ralsaro.unity.jlvideoplugin.AndroidBridge;

// Live video, photos and recordings on the JieLi stand-in camera, from the generic and HD screens.
public class CaptureTests
{
	/// <summary>
	/// Only SdCard is changed from Phone.Settings. "offline" sends photos and recordings to phone
	/// storage, as the offline tests check. The 0.6 second wait lets the screen connect before the
	/// test acts.
	/// </summary>
	static Player Fly (string scene, string sdCard = "online")
	{
		Settings settings = Phone.Settings ();
		settings.SdCard = sdCard;
		Player player = Phone.Start (scene, settings);
		player.Wait (0.6);
		return player;
	}

	static string[] Files (string folder, string pattern)
	{
		// A folder that was never created gives an empty array instead of an exception, so a
		// missing folder counts as no files; subfolders are searched too.
		return Directory.Exists (folder) ? Directory.GetFiles (folder, pattern, SearchOption.AllDirectories) : new string[0];
	}

	[Fact]
	public void TheLiveViewOpensShowsFramesAndFollowsTheScreen ()
	{
		Player player = Fly ("VALLATROControl");
		// The first two log lines that mention 0050 must be the request and then the command with
		// arguments 1 0, in that order.
		Assert.Equal (new [] { "request 0050", "command 0050 1 0" }, Camera.log.Where (l => l.Contains ("0050")).Take (2));
		Assert.True (Camera.streamOpen);
		Assert.Equal (640, player.Find<RawImage> ("mainImage").texture.width);
		player.Do ("press moreButton", "press sizeModeButton", "wait 0.3");
		// The bridge's size, the button label and the device's videoWidth (1280) come from
		// different objects, so each is checked on its own.
		Assert.Equal ("1", Camera.size);
		Assert.Equal ("VGA", player.Text ("sizeModeButton/Text"));
		Assert.Equal (1280, JLRemoteDevice.GetInstance ().videoWidth);
		player.Do ("press revButton", "wait 0.2");
		// Rotating the unit x axis by the image's rotation gives x = -1 (to 3 decimals) only if
		// revButton turned the image 180 degrees about y or z.
		Assert.Equal (-1, (player.Find ("mainImage").transform.rotation * new Vector3 (1, 0, 0)).x, 3);
		// Focus off and on stand for the app losing and regaining focus; the stream must close and
		// open again with it.
		player.Do ("focus off");
		Assert.False (Camera.streamOpen);
		player.Do ("focus on", "wait 0.3");
		Assert.True (Camera.streamOpen);
		player.Do ("press vrButton", "wait 0.2");
		Assert.True (player.Shown ("leftImage") && player.Shown ("rightImage"));
		Assert.False (player.Shown ("mainImage"));
		Assert.False (player.Shown ("controlWrapper"));
		// Leaving for the main menu scene must close the stream.
		player.Do ("load VALLATROMainScene", "wait 0.2");
		Assert.False (Camera.streamOpen);
	}

	[Fact]
	public void TheHdScreenOpensThe720Stream ()
	{
		Fly ("HDControl");
		Assert.True (Camera.streamOpen);
		// The HD screen opens with size "1" at once, with no size button pressed.
		Assert.Equal ("1", Camera.size);
	}

	[Theory]
	[InlineData ("VALLATROControl", "Photo saved on the SD card")]
	[InlineData ("HDControl", "Photo saved on the SD card")]
	public void APhotoWithTheCardIsTakenByTheDevice (string scene, string toast)
	{
		Player player = Fly (scene);
		player.Do ("press photoButton", "wait 0.3");
		// Both commands with argument 1 must be in the log; Assert.Contains does not check their
		// order.
		Assert.Contains ("command 0001 1", Camera.log);
		Assert.Contains ("command 0013 1", Camera.log);
		Assert.Single (Files (player.Settings.CardFolder, "*.JPG"));
		Assert.True (player.Says (toast));
		// In the stub, isPlaying stays true from Play until Stop, so this only shows that the
		// shutter sound was started.
		Assert.True (AudioManager.Instance.shutterSource.isPlaying);
	}

	[Theory]
	[InlineData ("VALLATROControl")]
	[InlineData ("HDControl")]
	public void APhotoWithoutTheCardIsSavedOnThePhone (string scene)
	{
		Player player = Fly (scene, "offline");
		player.Do ("press photoButton", "wait 0.3");
		// With the card offline, the photo lands under Storage/Drone/DroneRecord instead of the
		// card folder.
		Assert.Single (Files (Path.Combine (player.Settings.Storage, "Drone", "DroneRecord"), "*.jpg"));
		Assert.True (player.Says ("Photo saved"));
	}

	[Theory]
	[InlineData ("VALLATROControl", "recordButton", "recodingGroup")]
	[InlineData ("HDControl", "cardRecordButton", "cardRecodingGroup")]
	public void RecordingOnTheCardShowsTheCounterAndSavesTheVideo (string scene, string button, string group)
	{
		Player player = Fly (scene);
		// This first start and stop makes one finished recording before the timed one, which is
		// why two AVI files are counted at the end.
		player.Do ("press recordButton", "wait 0.3", "press recordButton", "wait 0.3");
		// The 1.2 second wait puts the recording past one whole second, so the counter must read
		// 00:01.
		player.Do ("press " + button, "wait 1.2");
		Assert.True (Camera.cardRecording);
		Assert.True (player.Shown (group));
		Assert.Equal ("00:01", player.Text (group + "/text"));
		player.Do ("press " + button, "wait 0.3");
		Assert.False (Camera.cardRecording);
		Assert.False (player.Shown (group));
		Assert.Equal (2, Files (player.Settings.CardFolder, "*.AVI").Length);
	}

	[Theory]
	[InlineData ("WSControl")]
	[InlineData ("UFO2017Control")]
	public void RecordingOnThePhoneStopsWhenTheScreenCloses (string scene)
	{
		Player player = Fly (scene, "offline");
		// These screens connect only when connectButton is pressed, so that press comes before
		// recording.
		player.Do ("press connectButton", "wait 0.5", "press recordButton", "wait 0.3");
		Assert.True (Camera.isRecording ());
		player.Do ("load VALLATROMainScene", "wait 0.2");
		Assert.False (Camera.isRecording ());
	}

	// The camera has been switched to photo mode on the drone, so it refuses to record.
	[Theory]
	[InlineData ("CAMControl")]
	[InlineData ("F360Control")]
	[InlineData ("RealControl")]
	public void ACardRecordingTheCameraRefusesShowsNoCounter (string scene)
	{
		Player player = Fly (scene);
		Camera.deviceMode = "1";
		player.Do ("press recordButton", "wait 0.3");
		// The start command is still sent; only the camera's answer is a refusal, so neither the
		// card flag nor the counter comes on.
		Assert.Contains ("command 0014 1", Camera.log);
		Assert.False (Camera.cardRecording);
		Assert.False (player.Shown ("recodingGroup"));
	}

	[Theory]
	[InlineData ("VALLATROControl", "wait 0")]
	[InlineData ("HDControl", "wait 0")]
	[InlineData ("BYControl", "press connectButton")]
	public void RecordingOnThePhoneStopsWhenTheAppGoesToTheBackground (string scene, string connect)
	{
		Player player = Fly (scene, "offline");
		// For the generic and HD screens the connect step is a no-op "wait 0"; BYControl needs
		// connectButton. 2.2 seconds of recording moves the counter off 00:00 and leaves exactly
		// one REC_*.avi in phone storage.
		player.Do (connect, "wait 0.5", "press recordButton", "wait 2.2");
		Assert.True (Camera.isRecording ());
		Assert.True (player.Shown ("recodingGroup"));
		Assert.NotEqual ("00:00", player.Text ("recodingGroup/text"));
		Assert.Single (Files (Path.Combine (player.Settings.Storage, "Drone", "DroneRecord"), "REC_*.avi"));
		// Losing focus must stop the phone recording and hide its counter.
		player.Do ("focus off");
		Assert.False (Camera.isRecording ());
		Assert.False (player.Shown ("recodingGroup"));
	}
}
