// The start's scene building: objects and components as a scene file would hold them. Reference
// fields that a scene would wire and that are still empty get a new child object named after the
// field; GameObject fields named in the prefab recipes get a prefab asset instead.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Stage
{
	/// <summary>Prefab recipes by field name, for the scene being built.</summary>
	public static Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>> ();

	public static GameObject Root (string name, params Type[] types)
	{
		var go = new GameObject (name);
		foreach (Type t in types) Make (go, t);
		return go;
	}

	public static GameObject Child (GameObject parent, string name, params Type[] types)
	{
		GameObject go = Root (name, types);
		go.transform.SetParent (parent.transform);
		return go;
	}

	/// <summary>The screen's root object, its components and everything they refer to.</summary>
	public static GameObject MainController (params Type[] types)
	{
		GameObject main = Root ("MainController", types);
		foreach (Component c in Engine.Components (main).ToList ()) Fill (main, c, 0);
		return main;
	}

	public static T Get<T> (GameObject go) where T : class
	{
		return Engine.Components (go).OfType<T> ().FirstOrDefault ();
	}

	static Component Make (GameObject go, Type t)
	{
		Component c = Engine.AddComponent (go, t);
		if (c is Button || c is Toggle || c is Dropdown) {
			Engine.AddComponent (go, typeof (Image));
			Child (go, "Icon", typeof (Image));
			Child (go, "Text", typeof (Text));
		} else if (c is IjkPlayer) {
			Engine.AddComponent (go, typeof (RawImage));
		} else if (c is Joystick) {
			Engine.AddComponent (go, typeof (Image));
			GameObject knob = Child (go, "JoystickKnob", typeof (Image));
			Child (knob, "Circle", typeof (Image));
		}
		return c;
	}

	static IEnumerable<FieldInfo> Fields (Type type)
	{
		for (Type t = type; t != null && t != typeof (MonoBehaviour); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!f.IsInitOnly && (f.IsPublic || f.GetCustomAttribute<SerializeField> () != null)) yield return f;
			}
		}
	}

	/// <summary>Where an object sits: the field (or group) whose object holds it, for the screen being built.</summary>
	public static Dictionary<string, string> Layout = new Dictionary<string, string> ();

	/// <summary>Wires the empty reference fields of a component; only, if given, picks the fields.</summary>
	public static void Fill (GameObject owner, Component c, int depth, Func<FieldInfo, bool> only = null)
	{
		foreach (FieldInfo f in Fields (c.GetType ())) {
			if (only == null || only (f)) FillField (owner, c, f, depth);
		}
	}

	static void FillField (GameObject owner, Component c, FieldInfo f, int depth)
	{
		Type t = f.FieldType;
		if (f.GetValue (c) is UnityEngine.Object o && o) return;
		string parentName;
		if (Layout.TryGetValue (f.Name, out parentName)) owner = Parent (owner, c, parentName, depth);
		if (t == typeof (GameObject)) {
			Func<GameObject> recipe;
			f.SetValue (c, Prefabs.TryGetValue (f.Name, out recipe) ? Engine.Asset (recipe) : Child (owner, f.Name));
		} else if (t == typeof (Sprite)) {
			f.SetValue (c, new Sprite (f.Name));
		} else if (t == typeof (Transform) || t == typeof (RectTransform)) {
			f.SetValue (c, Child (owner, f.Name).transform);
		} else if (typeof (Component).IsAssignableFrom (t) && !t.IsAbstract && depth < 3 && Wired (t)) {
			GameObject child = Child (owner, f.Name);
			Component made = Make (child, t);
			f.SetValue (c, made);
			Fill (child, made, depth + 1);
			if (made is Switch s) Bind ((Button)Engine.AddComponent (child, typeof (Button)), s, "OnTouched");
		}
	}

	static GameObject Parent (GameObject owner, Component c, string name, int depth)
	{
		FieldInfo f = c.GetType ().GetField (name);
		if (f == null) {
			Transform group = owner.transform.Find (name);
			return group != null ? group.gameObject : Child (owner, name);
		}
		FillField (owner, c, f, depth);
		object value = f.GetValue (c);
		return value as GameObject ?? ((Component)value).gameObject;
	}

	// Components that a screen makes or finds itself at run time are left empty, and so is the
	// little drone's MoveOnPath, which the scene wires to the drone itself.
	static bool Wired (Type t)
	{
		for (Type b = t; b != null; b = b.BaseType) {
			if (b.Name == "ProtocolController" || b.Name == "JLRTPlayControl" || b.Name == "RealtekRTPlayControl"
				|| b.Name == "JLRemoteDevice" || b.Name == "RealtekRemoteDevice" || b.Name == "MoveOnPath") return false;
		}
		return true;
	}

	/// <summary>A button or event bound to a public handler, as in a scene file.</summary>
	public static void Bind (UnityEvent e, Component target, string method)
	{
		MethodInfo m = target.GetType ().GetMethod (method, Type.EmptyTypes);
		e.AddListener (() => m.Invoke (target, null));
	}

	/// <summary>A button bound to a handler; a handler that takes a Button gets this one.</summary>
	public static void Bind (Button button, Component target, string method)
	{
		MethodInfo m = target.GetType ().GetMethod (method, new [] { typeof (Button) });
		if (m == null) Bind (button.onClick, target, method);
		else button.onClick.AddListener (() => m.Invoke (target, new object[] { button }));
	}

	/// <summary>A button of the screen that a scene file binds to a handler.</summary>
	public static void Button (GameObject parent, string name, Component target, string method)
	{
		GameObject go = Child (parent, name, typeof (Button));
		Bind (Get<Button> (go), target, method);
	}

	/// <summary>Buttons bound to handlers, by (name, handler) pairs: the target's own Button field of
	/// that name, else a new button of the screen. A pair whose handler the target lacks, or whose
	/// name is bound already, is passed over.</summary>
	public static void Buttons (GameObject parent, Component target, string[] pairs)
	{
		var bound = new HashSet<string> ();
		for (int i = 0; i < pairs.Length; i += 2) {
			if (target.GetType ().GetMethod (pairs [i + 1]) == null || !bound.Add (pairs [i])) continue;
			FieldInfo f = target.GetType ().GetField (pairs [i]);
			if (f != null) Bind ((Button)f.GetValue (target), target, pairs [i + 1]);
			else Button (parent, pairs [i], target, pairs [i + 1]);
		}
	}

	/// <summary>Puts the objects of fields into groups, by (group, "field field ...") pairs.</summary>
	public static void Arrange (string[] pairs)
	{
		for (int i = 0; i < pairs.Length; i += 2) {
			foreach (string child in pairs [i + 1].Split (' ')) Layout [child] = pairs [i];
		}
	}

	/// <summary>Adds a component to an object of the scene and wires its fields.</summary>
	public static Component Add (GameObject go, Type type)
	{
		Component c = Make (go, type);
		Fill (go, c, 1);
		return c;
	}

	public static T Field<T> (Component c, string name) where T : class
	{
		return c.GetType ().GetField (name).GetValue (c) as T;
	}

	public static void Set (Component c, string name, object value)
	{
		c.GetType ().GetField (name).SetValue (c, value);
	}

	public static void Text (Component c, string field, string text)
	{
		Component target = Field<Component> (c, field);
		Get<Text> (target.gameObject).text = text;
	}

	public static void Hide (Component c, string field)
	{
		object value = c.GetType ().GetField (field).GetValue (c);
		(value is GameObject go ? go : ((Component)value).gameObject).SetActive (false);
	}
}
