using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Starts the app in the Player as a user would, with its own folders and settings.
public static class Phone
{
	static readonly string runs = Path.Combine (Path.GetTempPath (), "drone-tests");

	// Each test run starts by clearing the folders of the one before.
	static Phone ()
	{
		if (Directory.Exists (runs)) Directory.Delete (runs, true);
	}

	public static Settings Settings (string wifi = "wifi_camera_demo")
	{
		string root = Path.Combine (runs, Guid.NewGuid ().ToString ("N"));
		return new Settings {
			WifiName = wifi, Storage = Path.Combine (root, "storage"), DataPath = Path.Combine (root, "data"),
			CardFolder = Path.Combine (root, "sdcard"), Quiet = true, Output = TextWriter.Null
		};
	}

	public static Player Start (string scene, Settings settings = null)
	{
		return Player.Start (scene, settings ?? Settings ());
	}

	public static string Text (this Player player, string name)
	{
		return player.Find<Text> (name).text;
	}

	public static bool Shown (this Player player, string name)
	{
		GameObject go = player.Find (name);
		return go != null && Engine.ActiveInHierarchy (go);
	}

	/// <summary>Whether some text on the screen reads so (a toast, a label).</summary>
	public static bool Says (this Player player, string text)
	{
		return System.Linq.Enumerable.Any (Engine.LiveObjects (), o => Engine.ActiveInHierarchy (o) && o.GetComponent<Text> () != null && o.GetComponent<Text> ().text == text);
	}

	/// <summary>The last control frame that the drone received, after the app has run a little.</summary>
	public static byte[] Sent (this Player player, double wait = 0.2)
	{
		player.Wait (wait);
		return player.Settings.Drone.Last;
	}

	/// <summary>Runs commands, one a line, and fails on any that the Player refuses.</summary>
	public static void Do (this Player player, params string[] commands)
	{
		foreach (string command in commands) {
			string output = player.Run (command);
			Assert.False (output.StartsWith ("error") || output.StartsWith ("no ") || output.Contains (" not "), command + ": " + output);
		}
	}
}
