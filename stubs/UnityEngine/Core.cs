// Stand-in for the Unity engine: vectors, rotations, colours, time, input, screen, logging,
// the application and PlayerPrefs (kept in a file under persistentDataPath, so they last from
// run to run).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2 (0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y); } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? new Vector2 (x / m, y / m) : zero; } }

		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }
		public static Vector2 operator * (Vector2 a, float d) { return new Vector2 (a.x * d, a.y * d); }
		public static bool operator == (Vector2 a, Vector2 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator != (Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }
		/// <summary>
		/// Equals uses the tolerant == defined above, so two vectors about 1e-5 apart are equal
		/// here, unlike Unity, whose Equals compares the components exactly and keeps the tolerance
		/// for == alone.
		/// </summary>
		public override bool Equals (object o) { return o is Vector2 v && v == this; }
		public override int GetHashCode () { return x.GetHashCode () ^ y.GetHashCode (); }
		public override string ToString () { return "(" + x.ToString ("0.00") + ", " + y.ToString ("0.00") + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3 (float x, float y) : this (x, y, 0) { }

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 down { get { return new Vector3 (0, -1, 0); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public override string ToString () { return "(" + x.ToString ("0.00") + ", " + y.ToString ("0.00") + ", " + z.ToString ("0.00") + ")"; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		internal Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }

		public static Quaternion AngleAxis (float angle, Vector3 axis) {
			float m = axis.magnitude;
			if (m < 1e-6f) return identity;
			double half = angle * Math.PI / 360;
			float s = (float)Math.Sin (half) / m;
			return new Quaternion (axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos (half));
		}

		// Unity's order: z first, then x, then y.
		public static Quaternion Euler (float x, float y, float z) {
			return AngleAxis (y, Vector3.up) * AngleAxis (x, new Vector3 (1, 0, 0)) * AngleAxis (z, Vector3.forward);
		}

		public static Quaternion Euler (Vector3 euler) { return Euler (euler.x, euler.y, euler.z); }

		internal static Quaternion LookRotation (Vector3 forward) {
			if (forward.magnitude < 1e-6f) return identity;
			float yaw = (float)(Math.Atan2 (forward.x, forward.z) * 180 / Math.PI);
			float flat = (float)Math.Sqrt (forward.x * forward.x + forward.z * forward.z);
			float pitch = (float)(-Math.Atan2 (forward.y, flat) * 180 / Math.PI);
			return Euler (pitch, yaw, 0);
		}

		public Vector3 eulerAngles {
			get {
				double sinX = 2 * (w * x - y * z);
				float ex = (float)(Math.Abs (sinX) >= 1 ? Math.Sign (sinX) * 90 : Math.Asin (sinX) * 180 / Math.PI);
				float ey = (float)(Math.Atan2 (2 * (w * y + x * z), 1 - 2 * (x * x + y * y)) * 180 / Math.PI);
				float ez = (float)(Math.Atan2 (2 * (w * z + x * y), 1 - 2 * (x * x + z * z)) * 180 / Math.PI);
				return new Vector3 ((ex + 360) % 360, (ey + 360) % 360, (ez + 360) % 360);
			}
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion (
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion r, Vector3 p) {
			Quaternion v = new Quaternion (p.x, p.y, p.z, 0);
			Quaternion q = r * v * new Quaternion (-r.x, -r.y, -r.z, r.w);
			return new Vector3 (q.x, q.y, q.z);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color (float r, float g, float b) : this (r, g, b, 1) { }

		public static Color black { get { return new Color (0, 0, 0); } }
		public static Color white { get { return new Color (1, 1, 1); } }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Mathf
	{
		public static float Abs (float f) { return Math.Abs (f); }
		public static int Clamp (int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Lerp (float a, float b, float t) { t = t < 0 ? 0 : t > 1 ? 1 : t; return a + (b - a) * t; }
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.inFixedUpdate ? fixedDeltaTime : Engine.deltaTime; } }
		/// <summary>
		/// Always 0.02 with no setter here, unlike Unity, where 0.02 is only the default and
		/// scripts or project settings can change it.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeSinceLevelLoad { get { return Engine.time - Engine.levelLoadTime; } }
	}

	public enum KeyCode
	{
		Escape
	}

	public static class Input
	{
		public static Vector3 acceleration { get { return Engine.acceleration; } }
		public static bool GetKeyDown (KeyCode key) { return Engine.keysDown.Contains (key); }
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int sleepTimeout { get; set; }
		/// <summary>
		/// Fixed at 1280 by 720 in this stub, unlike Unity, which reports the current resolution of
		/// the device's screen.
		/// </summary>
		public static int width { get { return 1280; } }
		internal static int height { get { return 720; } }
	}

	public static class Debug
	{
		static readonly object gate = new object ();

		static void Write (string text) {
			lock (gate) Engine.Output.WriteLine (text);
		}

		public static void Log (object message) { Write (message == null ? "Null" : message.ToString ()); }
		public static void LogError (object message) { Write ("Error: " + message); }
		internal static void LogException (Exception e) { Write ("Exception: " + e); }
	}

	public enum RuntimePlatform
	{
		Android
	}

	public enum SystemLanguage
	{
		Chinese, ChineseSimplified, ChineseTraditional, English, Spanish, Polish
	}

	public class AsyncOperation
	{
		internal bool isDone;
	}

	public sealed class Application
	{
		public static string productName { get { return Engine.ProductName; } }
		public static string version { get { return Engine.Version; } }
		public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
		public static string streamingAssetsPath { get { return Engine.StreamingAssetsPath; } }
		public static SystemLanguage systemLanguage { get { return Engine.SystemLanguage; } }
		/// <summary>
		/// Always Android here, unlike Unity, which reports the platform the player is actually
		/// running on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string loadedLevelName { get { return Engine.SceneName; } }

		public static void LoadLevel (string name) { Engine.RequestScene (name, null); }

		public static AsyncOperation LoadLevelAsync (string levelName) {
			var operation = new AsyncOperation ();
			Engine.RequestScene (levelName, operation);
			return operation;
		}

		public static void Quit () { Engine.Quit (); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;

		static string FilePath { get { return Path.Combine (Engine.PersistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> Values {
			get {
				if (values == null) {
					values = File.Exists (FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>> (File.ReadAllText (FilePath))
						: new Dictionary<string, JsonElement> ();
				}
				return values;
			}
		}

		internal static void Reload () { values = null; }

		/// <summary>
		/// Rewrites the whole prefs file on every set, unlike Unity, which keeps changes in memory
		/// and writes them to disk on PlayerPrefs.Save or when the application quits.
		/// </summary>
		static void Set (string key, object value) {
			lock (typeof (PlayerPrefs)) {
				Values [key] = JsonSerializer.SerializeToElement (value);
				Directory.CreateDirectory (Engine.PersistentDataPath);
				File.WriteAllText (FilePath, JsonSerializer.Serialize (Values));
			}
		}

		public static int GetInt (string key, int defaultValue) {
			return Values.TryGetValue (key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32 () : defaultValue;
		}

		public static int GetInt (string key) { return GetInt (key, 0); }

		public static string GetString (string key) {
			return Values.TryGetValue (key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString () : "";
		}

		public static void SetInt (string key, int value) { Set (key, value); }
		public static void SetString (string key, string value) { Set (key, value); }
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static T FromJson<T> (string json) {
			T value = JsonSerializer.Deserialize<T> (json, options);
			Object.FillEmpty (value);
			return value;
		}
	}

	public enum FullScreenMovieControlMode
	{
		CancelOnInput
	}

	public static class Handheld
	{
		// Plays nothing: it tells the start which movie would play, and returns when it "ends".
		public static bool PlayFullScreenMovie (string path, Color bgColor, FullScreenMovieControlMode controlMode) {
			Debug.Log ("Handheld: playing movie " + path);
			Engine.PlayedMovie = path;
			return true;
		}
	}
}
