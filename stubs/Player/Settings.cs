// The start's settings, from environment variables: they point every address that the app names
// at this machine and say what the phone reports (see the README).
using System;
using System.IO;
using UnityEngine;

public class Settings
{
	public string WifiName = "wifi_camera_demo";
	public string DroneAddress = "127.0.0.1";
	public string FtpAddress = "ftp://127.0.0.1:2121/";
	public string RealtekAddress = "http://127.0.0.1:8080";
	public string Storage;
	public string DataPath;
	public string CardFolder;
	public string SdCard = "online";
	public string Language = "English";
	public string Menu = "VALLATRO";
	public bool Quiet;
	/// <summary>Where the stand-ins print what they do (the drone's frames, dialogs).</summary>
	public TextWriter Output = Console.Out;

	/// <summary>The drone's control receiver, while the app runs.</summary>
	public DroneReceiver Drone { get; private set; }
	SdCardServer card;

	/// <summary>The Realtek camera, while the app runs.</summary>
	public RealtekCamera Realtek { get; private set; }

	static string Env (string name, string fallback)
	{
		string value = Environment.GetEnvironmentVariable (name);
		return string.IsNullOrEmpty (value) ? fallback : value;
	}

	public static Settings FromEnvironment ()
	{
		string home = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "DronePlayer");
		var s = new Settings ();
		s.WifiName = Env ("DRONE_SSID", s.WifiName);
		s.DroneAddress = Env ("DRONE_IP", s.DroneAddress);
		s.FtpAddress = Env ("DRONE_FTP", s.FtpAddress);
		s.RealtekAddress = Env ("DRONE_REALTEK", s.RealtekAddress);
		s.Storage = Env ("DRONE_STORAGE", Path.Combine (home, "storage"));
		s.DataPath = Env ("DRONE_DATA", Path.Combine (home, "data"));
		s.CardFolder = Env ("DRONE_CARD", Path.Combine (home, "sdcard"));
		s.SdCard = Env ("DRONE_SDCARD", s.SdCard);
		s.Language = Env ("DRONE_LANGUAGE", s.Language);
		s.Menu = Env ("DRONE_MENU", s.Menu);
		s.Quiet = Env ("DRONE_QUIET", "") == "1";
		return s;
	}

	/// <summary>Sets the engine, the app's addresses and the plugin stand-ins up for a run.</summary>
	public void Apply ()
	{
		Directory.CreateDirectory (Storage);
		Directory.CreateDirectory (DataPath);
		Directory.CreateDirectory (CardFolder);
		Engine.PersistentDataPath = DataPath;
		Engine.StreamingAssetsPath = Path.Combine (AppContext.BaseDirectory, "StreamingAssets");
		Engine.SystemLanguage = (SystemLanguage)Enum.Parse (typeof (SystemLanguage), Language);
		Engine.Output = Quiet ? TextWriter.Null : Console.Out;
		Engine.Scenes = Scenes.Lookup (this);
		JLCommon.AP_MODE_DEVICE_IP = DroneAddress;
		App.JL_FTP_ADDRESS = FtpAddress;
		com.ralsaro.unity.nativehelper.NativeHelper.wifiSSID = WifiName;
		com.ralsaro.unity.nativehelper.NativeHelper.storageDirectory = Storage;
		Engine.RegisterJavaClass ("com.ralsaro.unity.nativehelper.NativeHelper", typeof (com.ralsaro.unity.nativehelper.NativeHelper));
		Engine.RegisterJavaClass ("com.ralsaro.unity.jlvideoplugin.AndroidBridge", typeof (com.ralsaro.unity.jlvideoplugin.AndroidBridge));
		Engine.RegisterJavaClass ("com.ralsaro.unity.pocketsphinx_plugin.PocketSphinxPlugin", typeof (com.ralsaro.unity.pocketsphinx_plugin.PocketSphinxPlugin));
		Engine.RegisterJavaClass ("com.ralsaro.unity.ijkplayer.IjkPlayerPluginBridge", typeof (com.ralsaro.unity.ijkplayer.IjkPlayerPluginBridge));
		com.ralsaro.unity.jlvideoplugin.AndroidBridge.sdCardState = SdCard == "online" ? "1" : SdCard == "offline" ? "0" : "-1";
		com.ralsaro.unity.jlvideoplugin.AndroidBridge.cardFolder = CardFolder;
		PluginLog.Output = Output;
		// The drone, its card and the app share this process: enough pool threads for all of them.
		System.Threading.ThreadPool.SetMinThreads (16, 16);
		Drone = new DroneReceiver (DroneAddress);
		var ftp = new Uri (FtpAddress);
		card = new SdCardServer (CardFolder, ftp.Host, ftp.IsDefaultPort ? 21 : ftp.Port, App.JL_FTP_USER, App.JL_FTP_PASS);
		Realtek = new RealtekCamera (RealtekAddress);
	}

	/// <summary>Stops what Apply started.</summary>
	public void Release ()
	{
		if (Drone != null) Drone.Close ();
		if (card != null) card.Stop ();
		if (Realtek != null) Realtek.Close ();
		Realtek = null;
		Drone = null;
		card = null;
	}
}
