// Stand-in for the Unity engine: pointer events, the scene manager and the Android Java bridge.
// A Java class name finds the stand-in class that the start registered for it (Engine.RegisterJavaClass),
// and a call runs its method of the same name.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine.EventSystems
{
	public interface IPointerDownHandler
	{
		void OnPointerDown (PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp (PointerEventData eventData);
	}

	public interface IDragHandler
	{
		void OnDrag (PointerEventData eventData);
	}

	public class PointerEventData
	{
		internal PointerEventData (Vector2 position) { this.position = position; }

		public Vector2 position { get; private set; }
		/// <summary>
		/// This stub always gives null, while Unity gives the canvas camera for canvases that are
		/// not screen-space overlay.
		/// </summary>
		public Camera pressEventCamera { get { return null; } }
	}
}

namespace UnityEngine
{
	public static class RectTransformUtility
	{
		/// <summary>
		/// This stub ignores the camera, rotation, scale and pivot and always returns true, while
		/// Unity can return false when the point can't be mapped onto the rectangle's plane.
		/// </summary>
		public static bool ScreenPointToLocalPointInRectangle (RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
			localPoint = screenPoint - rect.ScreenCenter;
			return true;
		}
	}

	public class AndroidJavaObject
	{
		readonly Type type;
		readonly object instance;

		internal AndroidJavaObject (Type type, object instance) {
			this.type = type;
			this.instance = instance;
		}

		public AndroidJavaObject (string className, params object[] args) {
			type = Engine.JavaClass (className);
			instance = Activator.CreateInstance (type, args);
		}

		object Run (string methodName, bool isStatic, object[] args) {
			MethodInfo m = type.GetMethods (BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance))
				.FirstOrDefault (x => x.Name == methodName && x.GetParameters ().Length == args.Length);
			if (m == null) throw new Exception ("java.lang.NoSuchMethodError: " + type.Name + "." + methodName);
			try {
				return m.Invoke (isStatic ? null : instance, args);
			} catch (TargetInvocationException e) {
				throw new Exception ("java exception in " + methodName, e.InnerException);
			}
		}

		/// <summary>Releases the Java reference; a stand-in holds none.</summary>
		public void Dispose () { }

		static ReturnType Convert<ReturnType> (object value) {
			if (typeof (ReturnType) == typeof (AndroidJavaObject) && value != null && !(value is AndroidJavaObject))
				value = new AndroidJavaObject (value.GetType (), value);
			return value == null ? default (ReturnType) : (ReturnType)value;
		}

		public void Call (string methodName, params object[] args) { Run (methodName, false, args); }
		public ReturnType Call<ReturnType> (string methodName, params object[] args) { return Convert<ReturnType> (Run (methodName, false, args)); }
		public void CallStatic (string methodName, params object[] args) { Run (methodName, true, args); }
		public ReturnType CallStatic<ReturnType> (string methodName, params object[] args) { return Convert<ReturnType> (Run (methodName, true, args)); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass (string className) : base (Engine.JavaClass (className), null) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene (string sceneName) { Application.LoadLevel (sceneName); }
	}
}
