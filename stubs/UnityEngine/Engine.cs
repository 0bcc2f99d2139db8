// Stand-in for the Unity engine: the player loop. Not a Unity class; stubs/Player drives it.
// It calls Awake, OnEnable, Start, FixedUpdate, Update, OnDisable and OnDestroy in Unity's order,
// runs coroutines and Invoke timers, delivers the plugins' UnitySendMessage calls on the frame
// loop and loads scenes from the start's scene table.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject> ();
		static readonly List<Coroutine> routines = new List<Coroutine> ();
		static readonly List<Scheduled> scheduled = new List<Scheduled> ();
		static readonly List<Object> toDestroy = new List<Object> ();
		static readonly ConcurrentQueue<string[]> messages = new ConcurrentQueue<string[]> ();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo> ();
		static readonly Dictionary<string, Type> javaClasses = new Dictionary<string, Type> ();
		static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode> ();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode> ();
		static List<GameObject> building;
		internal static bool buildingAssets;
		static string pendingScene;
		static AsyncOperation pendingOperation;

		/// <summary>The scene table: the builder of a scene by name, or null for a name it lacks.</summary>
		public static Func<string, Action> Scenes;
		/// <summary>Where Debug writes; standard output unless the start says otherwise.</summary>
		public static TextWriter Output = Console.Out;

		public static string SceneName { get; internal set; } = "";
		public static bool QuitRequested { get; internal set; }
		public static int FrameCount { get; private set; }
		internal static float time, fixedTime, levelLoadTime;
		internal static bool inFixedUpdate;
		static bool inFrame;
		internal static float deltaTime;
		internal static Vector3 acceleration;

		public static string ProductName = "Drone";
		public static string Version = "1.0";
		/// <summary>
		/// Both data paths are the system temp folder in this stub, while Unity gives each its own
		/// folder for the app.
		/// </summary>
		public static string PersistentDataPath = Path.GetTempPath ();
		public static string StreamingAssetsPath = Path.GetTempPath ();
		/// <summary>
		/// The language is fixed to English in this stub, where Unity reports the device's
		/// language.
		/// </summary>
		public static SystemLanguage SystemLanguage = SystemLanguage.English;
		public static string PlayedMovie;

		/// <summary>Registers the stand-in class that answers for a Java class name.</summary>
		public static void RegisterJavaClass (string className, Type type) {
			javaClasses [className] = type;
		}

		internal static Type JavaClass (string className) {
			if (!javaClasses.TryGetValue (className, out Type type))
				throw new Exception ("java.lang.ClassNotFoundException: " + className);
			return type;
		}

		/// <summary>A plugin's UnitySendMessage: queued, then delivered on the frame loop.</summary>
		public static void UnitySendMessage (string objectName, string methodName, string message) {
			messages.Enqueue (new [] { objectName, methodName, message ?? "" });
		}

		public static void PressKey (KeyCode key) { lock (pendingKeys) pendingKeys.Add (key); }
		public static void Tilt (Vector3 value) { acceleration = value; }

		/// <summary>Builds prefab assets: objects that never run and sit in no scene.</summary>
		public static GameObject Asset (Func<GameObject> build) {
			buildingAssets = true;
			try { return build (); } finally { buildingAssets = false; }
		}

		public static IEnumerable<GameObject> LiveObjects () {
			return objects.Where (o => !o.destroyed).ToList ();
		}

		public static IEnumerable<GameObject> Roots () {
			return LiveObjects ().Where (o => o.transform.parentValue == null);
		}

		public static IReadOnlyList<Component> Components (GameObject go) { return go.components; }
		public static IReadOnlyList<Transform> Children (GameObject go) { return go.transform.children; }
		public static bool ActiveInHierarchy (GameObject go) { return go.activeInHierarchy; }

		public static Component AddComponent (GameObject go, Type type) { return go.AddComponent (type); }

		/// <summary>Loads a scene now, as the player does for its first scene.</summary>
		public static void LoadScene (string name) {
			pendingScene = name;
			DoLoadScene ();
		}

		internal static void RequestScene (string name, AsyncOperation operation) {
			pendingScene = name;
			pendingOperation = operation;
		}

		internal static void Register (GameObject go) {
			if (go.isAsset) return;
			objects.Add (go);
			if (building != null) building.Add (go);
		}

		internal static void Added (Component c) {
			if (c.go.isAsset || building != null || !(c is MonoBehaviour mb)) return;
			if (c.go.activeInHierarchy) Enable (mb);
		}

		static void Enable (MonoBehaviour mb) {
			if (!mb.awakened) {
				mb.awakened = true;
				Call (mb, "Awake");
			}
			if (!mb.enabledState && !mb.destroyed && mb.go.activeInHierarchy) {
				mb.enabledState = true;
				Call (mb, "OnEnable");
			}
		}

		internal static void Activate (GameObject go) {
			if (go.isAsset || building != null || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToList ()) {
				if (c is MonoBehaviour mb && !mb.destroyed) Enable (mb);
			}
			foreach (Transform child in go.transform.children.ToList ()) Activate (child.gameObject);
		}

		internal static void Deactivate (GameObject go) {
			if (!go.activeInHierarchy) return;
			foreach (Transform child in go.transform.children.ToList ()) Deactivate (child.gameObject);
			foreach (Component c in go.components.ToList ()) {
				if (c is MonoBehaviour mb && mb.enabledState) {
					mb.enabledState = false;
					StopAll (mb);
					Call (mb, "OnDisable");
				}
			}
		}

		static void StopAll (MonoBehaviour mb) {
			foreach (Coroutine r in routines.Where (r => r.owner == mb)) r.done = true;
		}

		internal static GameObject Clone (GameObject source, Transform parent, Dictionary<Object, Object> map) {
			var copy = new GameObject (source.name);
			copy.activeValue = source.activeValue;
			if (parent != null) copy.transform.SetParent (parent);
			map [source] = copy;
			Transform from = source.transform, to = copy.transform;
			to.position = from.position;
			to.rotation = from.rotation;
			to.localScale = from.localScale;
			if (from is RectTransform rf && to is RectTransform rt) {
				rt.anchoredPosition = rf.anchoredPosition;
				rt.sizeDelta = rf.sizeDelta;
				rt.offsetMin = rf.offsetMin;
				rt.offsetMax = rf.offsetMax;
			}
			foreach (Component c in source.components) {
				Component cc = c is Transform ? copy.transform : (Component)Activator.CreateInstance (c.GetType (), true);
				if (!(c is Transform)) { cc.go = copy; copy.components.Add (cc); }
				map [c] = cc;
			}
			foreach (Transform child in source.transform.children) Clone (child.gameObject, copy.transform, map);
			if (parent == null) {
				foreach (KeyValuePair<Object, Object> pair in map.ToList ()) {
					if (pair.Key is Component original) Object.CopySerialized (original, pair.Value, map);
				}
			}
			return copy;
		}

		internal static void DestroyLater (Object obj) {
			if (!toDestroy.Contains (obj)) toDestroy.Add (obj);
		}

		internal static void DestroyNow (Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				if (go.activeInHierarchy) Deactivate (go);
				foreach (Transform child in go.transform.children.ToList ()) DestroyNow (child.gameObject);
				foreach (Component c in go.components.ToList ()) DestroyNow (c);
				go.transform.SetParent (null);
				go.destroyed = true;
				objects.Remove (go);
			} else if (obj is Component c) {
				if (c is MonoBehaviour mb) {
					if (mb.enabledState) {
						mb.enabledState = false;
						Call (mb, "OnDisable");
					}
					StopAll (mb);
					if (mb.awakened) Call (mb, "OnDestroy");
				}
				c.destroyed = true;
				c.go.components.Remove (c);
			} else {
				obj.destroyed = true;
			}
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine) {
			var r = new Coroutine { owner = owner };
			r.stack.Push (routine);
			routines.Add (r);
			Step (r);
			if (!inFrame) r.lastFrame = FrameCount + 1;
			return r;
		}

		static void Step (Coroutine r) {
			r.lastFrame = FrameCount;
			r.wait = null;
			while (!r.done) {
				IEnumerator top = r.stack.Peek ();
				bool moved;
				try {
					moved = top.MoveNext ();
				} catch (Exception e) {
					Debug.LogException (e);
					r.done = true;
					break;
				}
				if (!moved) {
					r.stack.Pop ();
					if (r.stack.Count == 0) r.done = true;
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested) {
					r.stack.Push (nested);
					continue;
				}
				if (current is WaitForSeconds w) r.resumeAt = time + w.seconds;
				r.wait = current;
				return;
			}
		}

		static bool Ready (Coroutine r, bool endOfFrame) {
			if (r.done || r.owner.destroyed || !r.owner.go.activeInHierarchy) return false;
			if (r.wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || r.lastFrame == FrameCount) return false;
			switch (r.wait) {
			case WaitForSeconds _: return time >= r.resumeAt;
			case Coroutine c: return c.done;
			case WWW www: return www.isDone;
			case AsyncOperation op: return op.isDone;
			default: return true;
			}
		}

		static void RunRoutines (bool endOfFrame) {
			foreach (Coroutine r in routines.ToList ()) {
				if (Ready (r, endOfFrame)) Step (r);
			}
			routines.RemoveAll (r => r.done || r.owner.destroyed);
		}

		class Scheduled
		{
			public MonoBehaviour owner;
			public string method;
			public float at, repeat;
		}

		internal static void Schedule (MonoBehaviour owner, string method, float delay, float repeat) {
			scheduled.Add (new Scheduled { owner = owner, method = method, at = time + delay, repeat = repeat });
		}

		static MethodInfo Find (Type type, string name, int arity) {
			string key = type.FullName + "." + name + "/" + arity;
			if (!methods.TryGetValue (key, out MethodInfo found)) {
				for (Type t = type; t != null && found == null; t = t.BaseType) {
					found = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault (m => m.Name == name && m.GetParameters ().Length == arity);
				}
				methods [key] = found;
			}
			return found;
		}

		internal static void Call (MonoBehaviour mb, string name, params object[] args) {
			MethodInfo m = Find (mb.GetType (), name, args.Length);
			if (m == null) return;
			try {
				object result = m.Invoke (mb, args);
				if (result is IEnumerator routine) StartCoroutine (mb, routine);
			} catch (TargetInvocationException e) {
				Debug.LogException (e.InnerException);
			}
		}

		static List<MonoBehaviour> Running () {
			return objects.Where (o => !o.destroyed && o.activeInHierarchy)
				.SelectMany (o => o.components.OfType<MonoBehaviour> ()).ToList ();
		}

		/// <summary>Runs one frame of the player loop, deltaTime seconds after the last one.</summary>
		public static void Frame (float deltaTime) {
			inFrame = true;
			try {
				RunFrame (deltaTime);
			} finally {
				inFrame = false;
			}
		}

		static void RunFrame (float deltaTime) {
			FrameCount++;
			time += deltaTime;
			Engine.deltaTime = deltaTime;
			lock (pendingKeys) {
				keysDown.Clear ();
				keysDown.UnionWith (pendingKeys);
				pendingKeys.Clear ();
			}
			while (messages.TryDequeue (out string[] m)) Deliver (m [0], m [1], m [2]);
			RunStarts ();
			// This loop runs as many fixed steps as the elapsed time holds, while Unity caps the
			// catch-up in one frame with Time.maximumDeltaTime, so one long frame here can run
			// many FixedUpdate calls.
			while (fixedTime + Time.fixedDeltaTime <= time) {
				fixedTime += Time.fixedDeltaTime;
				inFixedUpdate = true;
				foreach (MonoBehaviour mb in Running ()) {
					if (mb.started && mb.enabledState) Call (mb, "FixedUpdate");
				}
				foreach (Rigidbody body in LiveObjects ().Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<Rigidbody> ()).ToList ())
					body.Step (Time.fixedDeltaTime);
				inFixedUpdate = false;
			}
			RunStarts ();
			foreach (MonoBehaviour mb in Running ()) {
				if (mb.started && mb.enabledState && !mb.destroyed) Call (mb, "Update");
			}
			foreach (Scheduled s in scheduled.ToList ()) {
				if (s.owner.destroyed) { scheduled.Remove (s); continue; }
				if (time < s.at) continue;
				if (s.repeat < 0) scheduled.Remove (s); else s.at += s.repeat;
				Call (s.owner, s.method);
			}
			RunRoutines (false);
			RunRoutines (true);
			foreach (Object o in toDestroy.ToList ()) DestroyNow (o);
			toDestroy.Clear ();
			if (pendingScene != null) DoLoadScene ();
		}

		static void RunStarts () {
			foreach (MonoBehaviour mb in Running ()) {
				if (!mb.started && mb.enabledState && !mb.destroyed) {
					mb.started = true;
					Call (mb, "Start");
				}
			}
		}

		static void Deliver (string objectName, string methodName, string message) {
			GameObject target = GameObject.Find (objectName);
			if (target == null) {
				Debug.Log ("SendMessage: object " + objectName + " not found!");
				return;
			}
			foreach (MonoBehaviour mb in target.components.OfType<MonoBehaviour> ().ToList ()) {
				MethodInfo m = Find (mb.GetType (), methodName, 1);
				if (m != null && m.GetParameters () [0].ParameterType == typeof (string)) Call (mb, methodName, message);
				else if (Find (mb.GetType (), methodName, 0) != null) Call (mb, methodName);
			}
		}

		static void DoLoadScene () {
			string name = pendingScene;
			AsyncOperation operation = pendingOperation;
			pendingScene = null;
			pendingOperation = null;
			Action build = Scenes == null ? null : Scenes (name);
			if (build == null) {
				Debug.LogError ("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (GameObject root in Roots ().Where (o => !o.keptOnLoad).ToList ()) DestroyNow (root);
			building = new List<GameObject> ();
			try {
				build ();
			} finally {
				List<GameObject> built = building;
				building = null;
				SceneName = name;
				levelLoadTime = time;
				foreach (GameObject go in built.Where (o => o.transform.parentValue == null)) Activate (go);
				if (operation != null) operation.isDone = true;
			}
		}

		/// <summary>The app goes to the background (false) or comes back (true).</summary>
		public static void ApplicationFocus (bool focus) {
			foreach (MonoBehaviour mb in Running ()) {
				if (mb.enabledState) Call (mb, "OnApplicationFocus", focus);
			}
		}

		internal static void Quit () { QuitRequested = true; }

		/// <summary>Ends the app: every object goes, as when the player closes.</summary>
		public static void Shutdown () {
			// Shutdown never sends OnApplicationQuit, which Unity sends to the scripts before it
			// destroys the objects on quit; only OnDisable and OnDestroy run here.
			foreach (GameObject root in Roots ().ToList ()) DestroyNow (root);
			objects.Clear ();
			routines.Clear ();
			scheduled.Clear ();
			toDestroy.Clear ();
			while (messages.TryDequeue (out _)) { }
			pendingScene = null;
			SceneName = "";
			QuitRequested = false;
			time = fixedTime = levelLoadTime = 0;
			FrameCount = 0;
			acceleration = Vector3.zero;
			keysDown.Clear ();
			lock (pendingKeys) pendingKeys.Clear ();
			PlayerPrefs.Reload ();
		}
	}
}
