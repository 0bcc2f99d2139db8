// The start's scene table: for each scene that the app loads by name, the objects that the scene
// holds, their field values and bindings, and the prefab recipes by field name.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds scenes in code instead of loading them: Lookup keeps the run's settings in a static field
/// and returns a function that records the requested name in building and gives that scene's build
/// action, or null for a name the table lacks. Every build action starts with Common, directly or
/// through Prepare, and Common replaces Stage.Layout and Stage.Prefabs, so prefab recipes can be
/// registered only after it runs. The builders then create a main controller through Stage, wire
/// its fields, and bind buttons to handler names listed in pairs in the string arrays. Control
/// reads building to fill a controller's controlScene, and RealtekDevice reads the stored settings
/// for the camera address.
/// </summary>
public static class Scenes
{
	static readonly string[] menuButtons = {
		"playButton", "play", "languageButton", "OnLanguageButtonTouch", "helpButton", "openHelp", "mediaButton", "openMedia", "settingButton", "openSetting",
		"simulatorButton", "openSimulator", "wifiButton", "openWifiSetting", "quitButton", "Quit"
	};

	static Settings settings;
	// The scene that the table is building.
	static string building;

	/// <summary>The table, for the settings of a run (its Menu names the brand whose main menu
	/// VALLATROMainScene holds; the Realtek camera's address goes into its device).</summary>
	public static Func<string, Action> Lookup (Settings settings)
	{
		Scenes.settings = settings;
		string menu = settings.Menu;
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
			{ "VALLATROControl", () => Control (typeof (ControlController), typeof (JL_SYSAREN_Controller), typeof (CustomizationController)) },
			{ "HDControl", () => Control (typeof (HDControlController), typeof (HD_SYSAREN_Controller)) },
			{ "RadioControl", () => Control (typeof (ControlController), typeof (JL_SYSAREN_Controller), typeof (CustomizationController)) },
			{ "YTYLControl", () => Control (typeof (ControlController), typeof (JL_SYSAREN_Controller), typeof (CustomizationController)) },
			{ "CAMControl", () => Control (typeof (CAMControlController), typeof (CAMJL_SYSAREN_Controller)) },
			{ "F360Control", () => Control (typeof (F360ControlController), typeof (F360JL_SYSAREN_Controller)) },
			{ "FENLAROControl", () => Control (typeof (FENLAROControlController), typeof (FENLARO_SYSAREN_Controller)) },
			{ "KGControl", () => Control (typeof (KGControlController), typeof (KG_SYSAREN_Controller)) },
			{ "RealControl", () => Control (typeof (RealControlController), typeof (Real_SYSAREN_Controller)) },
			{ "DHUFOControl", () => Control (typeof (UFOControlController), typeof (UFO_SYSAREN_Controller)) },
			{ "WelvaRelControl", () => Control (typeof (WelvaRelControlController), typeof (WelvaRel_SYSAREN_Controller)) },
			{ "ZendetecControl", () => Control (typeof (WoolControlController), typeof (ZendetecJL_SYSAREN_Controller)) },
			{ "XAControl", () => Control (typeof (XAControlController), typeof (MELVATIA_SYSAREN_Controller)) },
			{ "MediaBrowser", () => Browser (typeof (HDMediaBrowserController), typeof (HDListContainerController)) },
			{ "HDMediaBrowser", () => Browser (typeof (HDMediaBrowserController), typeof (HDListContainerController)) },
			{ "ZendetecMediaBrowser", () => Browser (typeof (WoolMediaBrowserController), typeof (WoolListContainerController)) },
			{ "360FMediaBrowser", () => Browser (typeof (F360MediaBrowserController), typeof (ListContainerController)) },
			{ "Settings", () => Setting (typeof (BYSettingController)) },
			{ "BYSettings", () => Setting (typeof (BYSettingController)) },
			{ "BYSetting", () => Setting (typeof (BYSettingController)) },
			{ "WoolSetting", () => Setting (typeof (WoolSettingController)) },
			{ "RealtekSettings", () => Setting (typeof (RealtekSettingController)) },
			{ "Simulator", Simulator },
			{ "WSControl", () => Direct (typeof (WS_SYSAREN_Controller)) },
			{ "UFO2017Control", () => Direct (typeof (UFO2017_JL_SYSAREN_Controller)) },
			{ "BYControl", () => Direct (typeof (BY_JL_SYSAREN_Controller)) },
		};
		foreach (string help in new [] { "VALLATROHelp", "HDHelp", "DHUFOHelp", "RadioHelp", "WelvarelHelp", "YTYLHelp", "ZendetecHelp" }) {
			table [help] = Help;
		}
		table ["NotRightWifiScene"] = Common;
		return name => {
			building = name;
			return table.TryGetValue (name, out Action build) ? build : null;
		};
	}

	/// <summary>What every scene holds: the Canvas, the NativeHelper object that the devices look
	/// up, and LoadManager with its loading prefab;
	/// and the prefab recipes that screens share.</summary>
	static void Common ()
	{
		Stage.Layout = new Dictionary<string, string> ();
		Stage.Prefabs = new Dictionary<string, Func<GameObject>> ();
		Stage.Prefabs ["toastPrefab"] = () => {
			GameObject toast = Stage.Root ("Toast", typeof (Toast));
			Stage.Child (toast, "Text", typeof (Text));
			return toast;
		};
		Stage.Prefabs ["hudPrefab"] = Stage.Prefabs ["hudPrefabs"] = () => Filled ("HUD", typeof (HUD));
		Stage.Prefabs ["hudWithActionPrefab"] = () => {
			GameObject hud = Filled ("HUDWithAction", typeof (HUD));
			Stage.Child (hud, "cancelButton", typeof (Button));
			return hud;
		};
		Stage.Prefabs ["realtekDeviceObj"] = RealtekDevice;
		Stage.Root ("Canvas");
		Stage.Root ("NativeHelper", typeof (NativeHelper));
		GameObject loadManager = Stage.Root ("LoadManager", typeof (LoadManager));
		Stage.Get<LoadManager> (loadManager).loadingPrefab = Engine.Asset (() => {
			GameObject loading = Stage.Root ("Loading", typeof (Loading));
			Stage.Child (loading, "spinner", typeof (Image), typeof (AutoRotation));
			return loading;
		});
	}

	// The Realtek camera's device, pointed at the camera of the settings.
	static GameObject RealtekDevice ()
	{
		GameObject device = Stage.Root ("RealtekDevice", typeof (RealtekRemoteDevice), typeof (NativeHelper));
		RealtekRemoteDevice remote = Stage.Get<RealtekRemoteDevice> (device);
		remote.urlBase = remote.urlTest = settings.RealtekAddress;
		return device;
	}

	static readonly string[] settingGroups = {
		"sizeGroup", "toggle720 toggleVGA", "qualityGroup", "toggleFluency toggleSD toggleHD",
		"saveGroup", "togglePhone toggleTF", "channelGroup", "channelDropdown",
	};

	static readonly string[] settingButtons = {
		"backButton", "Back", "resetParametersButton", "OnResetParamtersClick",
		"softApSaveButton", "OnSoftApSaveClick", "updateButton", "OnUpdateClick", "cancelUpdateButton", "OnCancelUpdateClick",
	};

	/// <summary>A settings screen: its controller, its toggles in groups (one on at a time), its
	/// switches and buttons.</summary>
	static void Setting (Type controller)
	{
		Common ();
		Stage.Arrange (settingGroups);
		GameObject main = Stage.MainController (controller);
		var screen = (Component)Engine.Components (main) [1];
		foreach (string group in new [] { "sizeGroup", "qualityGroup", "saveGroup" }) {
			Transform holder = main.transform.Find (group);
			if (holder == null) continue;
			var toggleGroup = (ToggleGroup)Engine.AddComponent (holder.gameObject, typeof (ToggleGroup));
			foreach (Toggle toggle in holder.gameObject.GetComponentsInChildren<Toggle> ()) toggle.group = toggleGroup;
		}
		Stage.Buttons (main, screen, settingButtons);
	}

	/// <summary>The simulator: the ground, the drone with its rigid body, sound, smoke and
	/// animation, the camera following it, and the two sticks that fly it.</summary>
	static void Simulator ()
	{
		Common ();
		GameObject ground = Stage.Root ("ground");
		GameObject drone = Stage.Root ("Drone", typeof (Rigidbody), typeof (AudioSource), typeof (Animation), typeof (Drone));
		var flyer = Stage.Get<Drone> (drone);
		flyer.terrainTransform = ground.transform;
		flyer.droneAnimation = Stage.Get<Animation> (drone);
		Stage.Fill (drone, flyer, 1);
		GameObject camera = Stage.Root ("Main Camera", typeof (UnityEngine.Camera), typeof (CameraFollow));
		camera.transform.position = new Vector3 (0, 5, -15);
		Stage.Get<CameraFollow> (camera).following = drone.transform;
		GameObject main = Stage.Root ("MainController", typeof (SimulatorController));
		var simulator = Stage.Get<SimulatorController> (main);
		simulator.drone = flyer;
		Stage.Fill (main, simulator, 0);
		simulator.leftJoystick.bounceVertical = false;
		simulator.leftJoystick.inputVector = new Vector2 (0, -1);
		BackButton (main);
	}

	// A back button that goes to the screen before, through the help screens' OnBack.
	static void BackButton (GameObject main)
	{
		GameObject back = Stage.Child (main, "backButton", typeof (Button), typeof (HDHelpController));
		Stage.Bind (Stage.Get<Button> (back), Stage.Get<HDHelpController> (back), "OnBack");
	}

	// An object made of one component with its fields wired.
	static GameObject Filled (string name, Type type)
	{
		GameObject go = Stage.Root (name);
		Stage.Add (go, type);
		return go;
	}

	static readonly string[] browserButtons = {
		"pictureButton", "OnPictureButtonTouch", "videoButton", "OnVideoButtonTouch",
		"imageButton", "ShowImageList", "videoButton", "ShowVideoList",
	};

	/// <summary>A media browser: its controller, the list panel (listContainer) with its rows,
	/// image preview and video player, the SD card buttons and a back button.</summary>
	static void Browser (Type browser, Type list)
	{
		Common ();
		Stage.Prefabs ["itemPrefab"] = () => {
			GameObject item = Stage.Root ("Item", typeof (Button));
			Stage.Child (item, "thumbnail", typeof (RawImage));
			Stage.Add (item, typeof (ListItem));
			return item;
		};
		Stage.Prefabs ["imagePreviewPrefab"] = () => Filled ("ImagePreview", typeof (ImagePreview));
		GameObject main = Stage.MainController (browser, typeof (NativeHelper));
		var controller = (Component)Engine.Components (main) [1];
		GameObject container = Stage.Field<GameObject> (controller, "listContainer");
		Component panel = Engine.AddComponent (container, list);
		Engine.AddComponent (container, typeof (NativeHelper));
		Stage.Set (panel, "mediaBrowserController", controller);
		Stage.Fill (container, panel, 1);
		Stage.Hide (panel, "videoPlayerController");
		Stage.Bind (Stage.Field<Button> (panel, "actionButton"), panel, "ToggleActionButton");
		Stage.Bind (Stage.Field<Button> (panel, "deleteButton"), panel, "DeleteSelection");
		Stage.Bind (Stage.Field<Button> (panel, "exportButton"), panel, "ExportSelection");
		Stage.Button (container, "closeButton", controller, "HideImageList");
		Stage.Buttons (main, controller, browserButtons);
		Stage.Button (Stage.Field<GameObject> (controller, "TFCardImageWrapper"), "tfImageButton", controller, "ShowTFCardImageList");
		Stage.Button (Stage.Field<GameObject> (controller, "TFCardVideoWrapper"), "tfVideoButton", controller, "ShowTFCardVideoList");
		BackButton (main);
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
		Stage.Text (menu, "titleText", "Connect the phone to the drone's Wi-Fi");
		Stage.Hide (menu, "titleText");
		Stage.Buttons (main, menu, menuButtons);
		if (menu is HDMainController hd) {
			Stage.Button (hd.enterBg.gameObject, "mode1Button", hd, "OnMode1ButtonTouch");
			Stage.Button (hd.enterBg.gameObject, "mode2Button", hd, "OnMode2ButtonTouch");
			Stage.Button (hd.enterBg.gameObject, "returnButton", hd, "OnReturnButtonTouch");
			hd.enterBg.gameObject.SetActive (false);
		}
	}

	static readonly string[] controlLayout = {
		"topBarGroup", "showHideButton moreButton simulatorButton photoButton recordButton mediaButton onOffButton fuweiButton fullReturnButton",
		"controlWrapper", "gasJoystickGroup dirJoystickGroup AILSeekbar ELESeekbar RUDDSeekbar takeOffButton landButton stopButton turnOutButton staticHeightButton gravityButton speedButton uiLineRenderer littleDrone",
		"gasJoystickGroup", "leftJoystick",
		"dirJoystickGroup", "rightJoystick",
		"moreMenuGroup", "revButton vrButton noHeadButton gyroscopeButton sizeModeButton voiceButton drawingButton returnButton",
		"bottomWrapper", "bottomBG bottomButton cardRecordButton",
	};

	static readonly string[] controlButtons = {
		"backButton", "OnBack", "settingButton", "OpenSetting", "mediaButton", "OpenMediaBrowserScene",
		"simulatorButton", "OpenSimulatorScene", "showHideButton", "OnHideControlButtonClick", "onOffButton", "OnHideControlButtonClick",
		"bottomButton", "OnBottomButonTouch", "fullReturnButton", "OnFullReturnButtonClick",
	};

	/// <summary>A flight-control screen: its controller (with its scene's name in controlScene, as a
	/// scene sets it), the JieLi and Realtek prefabs, the sticks,
	/// trims and buttons, and the device's own NativeHelper object.</summary>
	static void Control (Type screen, Type protocol, params Type[] more)
	{
		Prepare (protocol);
		var types = new List<Type> { screen, typeof (NativeHelper) };
		types.AddRange (more);
		GameObject main = Stage.MainController (types.ToArray ());
		var controller = (Component)Engine.Components (main) [1];
		if (Stage.Field<string> (controller, "realtekWifiName") == "") Stage.Set (controller, "realtekWifiName", "ipcam");
		if (controller.GetType ().GetField ("controlScene") != null) Stage.Set (controller, "controlScene", building);
		Stage.Buttons (main, controller, controlButtons);
		Furnish (main, controller);
		GameObject touchArea = Stage.Child (main, "touchArea", typeof (TouchHelper));
		Stage.Bind (Stage.Get<TouchHelper> (touchArea).onTouchedDown, controller, "OnTouchedMain");
		Stage.Hide (controller, "wifiWarnnigDialog");
		if (controller.GetType ().GetField ("fullReturnButton") != null) Stage.Hide (controller, "fullReturnButton");
	}

	// What a control scene holds beside its screen: the layout, and the prefab recipes.
	static void Prepare (Type protocol)
	{
		Common ();
		Stage.Arrange (controlLayout);
		Stage.Prefabs ["jieLiDeviceObj"] = () => Stage.Root ("JLDevice", typeof (JLRemoteDevice), typeof (JLMessageReceiver), typeof (NativeHelper));
		Stage.Prefabs ["jieLiProtocolObj"] = () => Protocol (protocol);
		Stage.Prefabs ["jieLiRTViewObj"] = () => {
			GameObject view = Stage.Root ("JLRTView", typeof (JLRTPlayControl));
			JLRTPlayControl live = Stage.Get<JLRTPlayControl> (view);
			live.autoPlayWhenConnected = true;
			Stage.Fill (view, live, 1);
			return view;
		};
		Stage.Prefabs ["realtekprotocolObj"] = () => Protocol (typeof (Realtek_SYSAREN_Controller));
		Stage.Prefabs ["realtekRTViewObj"] = () => {
			GameObject view = Stage.Root ("RealtekRTView", typeof (RawImage), typeof (IjkPlayer), typeof (RealtekRTPlayControl));
			RealtekRTPlayControl live = Stage.Get<RealtekRTPlayControl> (view);
			live.ijkPlayer = Stage.Get<IjkPlayer> (view);
			Stage.Fill (view, live, 1);
			return view;
		};
	}

	// The parts of a control screen that its scripts look up on the objects of its fields.
	static void Furnish (GameObject main, Component controller)
	{
		foreach (string group in new [] { "recodingGroup", "cardRecodingGroup" }) {
			if (controller.GetType ().GetField (group) != null) Stage.Add (Stage.Field<GameObject> (controller, group), typeof (RecordGroup));
		}
		Stage.Add (Stage.Field<GameObject> (controller, "dirJoystickGroup"), typeof (CanvasGroup));
		var mover = (MoveOnPath)Stage.Add (Stage.Field<Image> (controller, "littleDrone").gameObject, typeof (MoveOnPath));
		UILineRenderer line = Stage.Field<UILineRenderer> (controller, "uiLineRenderer");
		line.moveOnPath = mover;
		((RectTransform)line.transform).sizeDelta = new Vector2 (1280, 720);
	}

	static readonly string[] protocolButtons = {
		"photoButton", "OnPhotoClick", "recordButton", "OnRecordClick", "previewButton", "OnPreviewClick",
		"takeOffButton", "TakeOff", "landButton", "Land", "turnOutButton", "TurnOut", "stopButton", "Stop",
		"staticHeightButton", "OnStaticHeightClick", "gravityButton", "OnGravityClick", "revButton", "OnRevButtonClick",
		"vrButton", "OnVRButtonClick", "noHeadButton", "OnNoHeadButtonClick", "gyroscopeButton", "OnGyroscopeButtonClick",
		"speedButton", "OnSpeedButtonClick", "sizeModeButton", "OnSizeModeButtonClick", "drawingButton", "OnDrawingModeButtonClick",
		"voiceButton", "OnVoiceButtonClick", "returnButton", "OnReturnBackButtonClick",
	};

	/// <summary>A protocol controller that no screen makes, directly in a scene of its own: the
	/// device, the live view and the controller with its sticks and buttons bound to its handlers.</summary>
	static void Direct (Type protocol)
	{
		Prepare (protocol);
		GameObject device = Stage.Prefabs ["jieLiDeviceObj"] ();
		GameObject view = Stage.Prefabs ["jieLiRTViewObj"] ();
		GameObject main = Stage.MainController (protocol, typeof (NativeHelper));
		var controller = (ProtocolController)Engine.Components (main) [1];
		view.transform.SetParent (main.transform);
		Stage.Set (controller, "rtPlayControl", Stage.Get<JLRTPlayControl> (view));
		for (int i = 0; i < protocolButtons.Length; i += 2) {
			FieldInfo f = protocol.GetField (protocolButtons [i]);
			if (f != null && f.GetValue (controller) != null) Stage.Bind ((Button)f.GetValue (controller), controller, protocolButtons [i + 1]);
		}
		Stage.Button (main, "connectButton", Stage.Get<JLRemoteDevice> (device), "CreateClient");
		Furnish (main, controller);
	}

	static GameObject Protocol (Type protocol)
	{
		GameObject go = Stage.Root (protocol.Name, protocol, typeof (NativeHelper));
		Component controller = Engine.Components (go) [1];
		Stage.Fill (go, controller, 1, f => f.FieldType == typeof (Sprite) || f.Name == "toastPrefab");
		FieldInfo left = protocol.GetField ("leftJoystickPostion"), right = protocol.GetField ("rightJoystickPostion");
		if (left != null) left.SetValue (controller, new Vector2 (-400, -150));
		if (right != null) right.SetValue (controller, new Vector3 (400, -150, 0));
		return go;
	}
}
