// The start: it does the Unity player's part. It loads a scene from the scene table (Scenes.cs),
// runs the frame loop in real time and takes typed commands, so that a person, or a test, can
// use every screen without a phone.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Player
{
	public const string Commands =
		"press <object>|<label>      tap a button or toggle, or the button that shows a label\n" +
		"type <object> <text>        type into a text field\n" +
		"choose <object> <index>     pick an entry of a dropdown list\n" +
		"call <handler> [args]       call a public handler of the screen, as a button bound to it would\n" +
		"touch|drag|release <object> <x> <y>   a finger on a stick, trim bar or drawing area (x, y from -1 to 1)\n" +
		"tilt <x> <y> <z>            tilt the phone (acceleration)\n" +
		"back                        the Back key\n" +
		"callback <object> <method> [arg]   a plugin's call back into the app\n" +
		"wifi <ssid>                 the phone joins another Wi-Fi network\n" +
		"dialog <index>              tap a button of the dialog that is up\n" +
		"focus on|off                the app comes back or goes to the background\n" +
		"wait <seconds>              let the app run\n" +
		"show                        print what the screen holds\n" +
		"load <scene>                load a scene\n" +
		"quit                        end the app";

	static bool snapshotTaken;
	static Player current;
	readonly Stopwatch clock = Stopwatch.StartNew ();
	double lastFrame;
	readonly Dictionary<string, GameObject> touched = new Dictionary<string, GameObject> ();

	public Settings Settings { get; private set; }

	public static Player Start (string scene, Settings settings = null)
	{
		if (current != null) current.Stop ();
		ResetStatics ();
		var player = current = new Player { Settings = settings ?? Settings.FromEnvironment () };
		player.Settings.Apply ();
		Engine.LoadScene (scene);
		player.Frame ();
		return player;
	}

	// Each start is a new run of the app: the static state of the app, the plugins and the engine
	// goes back to what it was before the first frame (collections as fresh copies).
	static readonly List<KeyValuePair<FieldInfo, object>> initial = new List<KeyValuePair<FieldInfo, object>> ();

	static void ResetStatics ()
	{
		Engine.Shutdown ();
		if (!snapshotTaken) {
			snapshotTaken = true;
			var assemblies = new [] { typeof (App).Assembly, typeof (Engine).Assembly, typeof (Umeng.GA).Assembly };
			foreach (Type type in assemblies.SelectMany (a => a.GetTypes ()).Where (t => !t.ContainsGenericParameters)) {
				foreach (FieldInfo f in type.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!f.IsLiteral && !f.IsInitOnly) initial.Add (new KeyValuePair<FieldInfo, object> (f, Copy (f.GetValue (null))));
				}
			}
			return;
		}
		foreach (KeyValuePair<FieldInfo, object> field in initial) field.Key.SetValue (null, Copy (field.Value));
	}

	static object Copy (object value)
	{
		if (value is Array a) return a.Clone ();
		if (value is System.Collections.ICollection && value.GetType ().IsGenericType) return Activator.CreateInstance (value.GetType (), value);
		return value;
	}

	public string Scene { get { return Engine.SceneName; } }
	public bool Ended { get { return Engine.QuitRequested; } }

	/// <summary>Runs one frame, as long after the last one as real time says.</summary>
	public void Frame ()
	{
		double now = clock.Elapsed.TotalSeconds;
		// Delta time is held between 0.001 and 0.1 seconds. Unity limits Time.deltaTime with
		// Time.maximumDeltaTime, which defaults to a third of a second.
		float dt = (float)Math.Min (0.1, Math.Max (0.001, now - lastFrame));
		lastFrame = now;
		Engine.Frame (dt);
	}

	/// <summary>Lets the app run for a while in real time.</summary>
	public void Wait (double seconds)
	{
		double end = clock.Elapsed.TotalSeconds + seconds;
		while (clock.Elapsed.TotalSeconds < end && !Ended) {
			Thread.Sleep (10);
			Frame ();
		}
	}

	public void Stop ()
	{
		Engine.Shutdown ();
		Settings.Release ();
		current = null;
	}

	public GameObject Find (string name)
	{
		return Engine.LiveObjects ().FirstOrDefault (o => o.name == name && Engine.ActiveInHierarchy (o))
			?? Engine.LiveObjects ().FirstOrDefault (o => Path (o) == name || Path (o).EndsWith ("/" + name));
	}

	static string Path (GameObject go)
	{
		return go.transform.parent == null ? go.name : Path (go.transform.parent.gameObject) + "/" + go.name;
	}

	public T Find<T> (string name) where T : class
	{
		GameObject go = Find (name);
		return go == null ? null : go.GetComponent<T> ();
	}

	/// <summary>Runs one typed command, then a frame; returns what it prints.</summary>
	public string Run (string line)
	{
		string[] words = line.Trim ().Split (new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words [0].StartsWith ("#")) return "";
		string result;
		try {
			result = Execute (words [0], words.Skip (1).ToArray (), line.Trim ());
		} catch (Exception e) {
			result = "error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
		}
		if (!Ended && words [0] != "wait" && words [0] != "quit") Frame ();
		return result;
	}

	GameObject Need (string name)
	{
		GameObject go = Find (name);
		if (go == null || !Engine.ActiveInHierarchy (go)) throw new ArgumentException ("no object " + name + " on the screen");
		return go;
	}

	// The button that shows a text, such as a row of a list named after its file.
	GameObject Labelled (string text)
	{
		foreach (GameObject go in Engine.LiveObjects ().Where (Engine.ActiveInHierarchy)) {
			Text label = go.GetComponent<Text> ();
			if (label == null || label.text != text) continue;
			for (Transform t = go.transform; t != null; t = t.parent) {
				if (t.gameObject.GetComponent<Button> () != null) return t.gameObject;
			}
		}
		throw new ArgumentException ("no object " + text + " on the screen");
	}

	static float Number (string s)
	{
		return float.Parse (s, CultureInfo.InvariantCulture);
	}

	string Execute (string command, string[] args, string line)
	{
		switch (command) {
		case "press": {
			GameObject pressed = Find (args [0]) != null ? Need (args [0]) : Labelled (line.Substring (6).Trim ());
			Selectable target = pressed.GetComponent<Button> () ?? (Selectable)pressed.GetComponent<Toggle> ();
			if (target == null) return args [0] + " is not a button";
			if (!target.interactable) return args [0] + " is not interactable";
			if (target is Toggle toggle) toggle.isOn = !toggle.isOn;
			else ((Button)target).onClick.Invoke ();
			return "";
		}
		case "call":
			return CallHandler (args [0], args.Skip (1).ToArray ());
		case "touch":
		case "drag":
		case "release": {
			GameObject go = Need (args [0]);
			RectTransform rect = (RectTransform)go.transform;
			Vector2 half = rect.sizeDelta * 0.5f;
			Vector2 point = rect.ScreenCenter + new Vector2 (Number (args [1]) * half.x, Number (args [2]) * half.y);
			var data = new PointerEventData (point);
			// The pointer handlers of the named object's own components are called directly.
			// Unity's EventSystem instead raycasts the point and sends each event to the first
			// object up the hierarchy that handles it, and sends pointer-up and drag only to the
			// object that took the press.
			foreach (Component c in Engine.Components (go).ToList ()) {
				if (command == "touch" && c is IPointerDownHandler down) down.OnPointerDown (data);
				if (command == "drag" && c is IDragHandler drag) drag.OnDrag (data);
				if (command == "release" && c is IPointerUpHandler up) up.OnPointerUp (data);
			}
			return "";
		}
		case "type":
			// Setting InputField.text from code fires onValueChanged. Unlike a person finishing an
			// edit, it never fires onEndEdit.
			Need (args [0]).GetComponent<InputField> ().text = string.Join (" ", args.Skip (1));
			return "";
		case "choose":
			Need (args [0]).GetComponent<Dropdown> ().value = int.Parse (args [1]);
			return "";
		case "tilt":
			Engine.Tilt (new Vector3 (Number (args [0]), Number (args [1]), Number (args [2])));
			return "";
		case "back":
			Engine.PressKey (KeyCode.Escape);
			return "";
		case "callback":
			Engine.UnitySendMessage (args [0], args [1], string.Join (" ", args.Skip (2)));
			return "";
		case "wifi":
			com.ralsaro.unity.nativehelper.NativeHelper.ChangeWifi (args.Length > 0 ? line.Substring (5).Trim () : "");
			return "";
		case "dialog":
			com.ralsaro.unity.nativehelper.NativeHelper.Answer (int.Parse (args [0]));
			return "";
		case "focus":
			Engine.ApplicationFocus (args [0] == "on");
			return "";
		case "wait":
			Wait (Number (args [0]));
			return "";
		case "show":
			return Screen ();
		case "load":
			Application.LoadLevel (args [0]);
			return "";
		case "quit":
			Application.Quit ();
			return "";
		case "help":
			return Commands;
		}
		return "unknown command " + command + "; help lists them";
	}

	string CallHandler (string method, string[] args)
	{
		GameObject main = Find ("MainController");
		IEnumerable<Component> candidates = (main == null ? new Component[0] : Engine.Components (main))
			.Concat (Engine.LiveObjects ().Where (Engine.ActiveInHierarchy).SelectMany (Engine.Components));
		foreach (Component c in candidates) {
			MethodInfo m = c.GetType ().GetMethods (BindingFlags.Public | BindingFlags.Instance)
				.FirstOrDefault (x => x.Name == method && x.GetParameters ().Length == args.Length);
			if (m == null) continue;
			object[] values = m.GetParameters ().Select ((p, i) => Convert (args [i], p.ParameterType)).ToArray ();
			m.Invoke (c, values);
			return "";
		}
		return "no handler " + method + " on the screen";
	}

	object Convert (string value, Type type)
	{
		if (type == typeof (string)) return value;
		if (type == typeof (bool)) return value == "true" || value == "on" || value == "1";
		if (type == typeof (int)) return int.Parse (value);
		if (type == typeof (float)) return Number (value);
		if (typeof (Component).IsAssignableFrom (type)) return Engine.Components (Need (value)).FirstOrDefault (type.IsInstanceOfType);
		throw new ArgumentException ("can't pass " + value + " as " + type.Name);
	}

	/// <summary>The active objects of the screen, with their texts, sprites, textures and alpha.</summary>
	public string Screen ()
	{
		var text = new StringBuilder ("[" + Scene + "]\n");
		foreach (GameObject root in Engine.Roots ()) Describe (root, 0, text);
		return text.ToString ();
	}

	static void Describe (GameObject go, int depth, StringBuilder text)
	{
		if (!go.activeSelf) return;
		var parts = new List<string> ();
		foreach (Component c in Engine.Components (go)) {
			switch (c) {
			case Text t: if (t.text != "") parts.Add ("\"" + t.text + "\""); break;
			case Image i: if (i.sprite != null) parts.Add ("sprite " + i.sprite.name); break;
			case RawImage r: if (r.texture != null) parts.Add ("texture " + r.texture.width + "x" + r.texture.height); break;
			case CanvasGroup g: parts.Add ("alpha " + g.alpha); break;
			case Toggle t: parts.Add (t.isOn ? "on" : "off"); break;
			case Switch s: parts.Add (s.isOn ? "on" : "off"); break;
			case Dropdown d: parts.Add ("entry " + d.value); break;
			case Selectable s: if (!s.interactable) parts.Add ("not interactable"); break;
			case Rigidbody r: parts.Add ("at " + r.transform.position + ", speed " + r.velocity.magnitude.ToString ("0.0")); break;
			case UnityEngine.Camera view: parts.Add ("field of view " + view.fieldOfView.ToString ("0.0")); break;
			}
		}
		text.Append (new string (' ', depth * 2)).Append (go.name);
		if (parts.Count > 0) text.Append (": ").Append (string.Join (", ", parts));
		text.Append ('\n');
		foreach (Transform child in Engine.Children (go)) Describe (child.gameObject, depth + 1, text);
	}
}
