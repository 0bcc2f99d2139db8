// Stand-in for the Unity engine: GameObject, Component, Behaviour, MonoBehaviour, Transform and
// RectTransform. Objects hold their components and children; the lifecycle calls are made by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool activeValue = true;
		internal bool keptOnLoad;
		internal bool isAsset;

		public GameObject (string name) {
			this.name = name;
			isAsset = Engine.buildingAssets;
			// Every object gets a RectTransform in this stub, even outside a canvas, while Unity
			// gives a plain Transform to objects that are not UI.
			transform = (Transform)Attach (new RectTransform ());
			Engine.Register (this);
		}

		public Transform transform { get; private set; }

		public bool activeSelf { get { return activeValue; } }

		/// <summary>
		/// This is internal here, while Unity makes activeInHierarchy public.
		/// </summary>
		internal bool activeInHierarchy {
			get { return activeValue && (transform.parentValue == null || transform.parentValue.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value) {
			if (activeValue == value) return;
			if (value) {
				activeValue = true;
				Engine.Activate (this);
			} else {
				Engine.Deactivate (this);
				activeValue = false;
			}
		}

		Component Attach (Component c) {
			c.go = this;
			components.Add (c);
			return c;
		}

		public T AddComponent<T> () where T : Component {
			return (T)AddComponent (typeof (T));
		}

		internal Component AddComponent (Type type) {
			Component c = (Component)Activator.CreateInstance (type, true);
			FillEmpty (c);
			Attach (c);
			Engine.Added (c);
			return c;
		}

		public T GetComponent<T> () {
			foreach (Component c in components) {
				if (c is T t) return t;
			}
			return default (T);
		}

		public T GetComponentInChildren<T> () {
			return GetComponentsInChildren<T> ().FirstOrDefault ();
		}

		public T[] GetComponentsInChildren<T> () {
			var found = new List<T> ();
			Collect (this, found);
			return found.ToArray ();
		}

		static void Collect<T> (GameObject go, List<T> found) {
			if (!go.activeValue) return;
			found.AddRange (go.components.OfType<T> ());
			foreach (Transform child in go.transform.children) Collect (child.gameObject, found);
		}

		public static GameObject Find (string name) {
			return Engine.LiveObjects ().FirstOrDefault (o => o.name == name && o.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }

		public T GetComponent<T> () { return go.GetComponent<T> (); }
		public T GetComponentInChildren<T> () { return go.GetComponentInChildren<T> (); }
		public T[] GetComponentsInChildren<T> () { return go.GetComponentsInChildren<T> (); }
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awakened, enabledState, started;

		public Coroutine StartCoroutine (IEnumerator routine) {
			return Engine.StartCoroutine (this, routine);
		}

		public void StopCoroutine (Coroutine routine) {
			if (routine != null) routine.done = true;
		}

		public void Invoke (string methodName, float time) {
			Engine.Schedule (this, methodName, time, -1);
		}

		public void InvokeRepeating (string methodName, float time, float repeatRate) {
			Engine.Schedule (this, methodName, time, repeatRate);
		}
	}

	public class Transform : Component
	{
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform> ();

		/// <summary>
		/// Position is stored as a plain world value in this stub, so moving or rotating a parent
		/// leaves its children where they are, unlike Unity, where children follow their parent.
		/// </summary>
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = new Vector3 (1, 1, 1);

		public Transform parent {
			get { return parentValue; }
			set { SetParent (value); }
		}

		internal Transform root { get { return parentValue == null ? this : parentValue.root; } }

		public void SetParent (Transform parent) {
			if (parentValue != null) parentValue.children.Remove (this);
			parentValue = parent;
			if (parent != null) parent.children.Add (this);
		}

		public Transform Find (string n) {
			Transform current = this;
			foreach (string part in n.Split ('/')) {
				current = current.children.FirstOrDefault (c => c.name == part);
				if (current == null) return null;
			}
			return current;
		}

		public Transform FindChild (string n) { return Find (n); }

		public void Rotate (Vector3 eulers) {
			rotation = rotation * Quaternion.Euler (eulers);
		}

		public void LookAt (Vector3 worldPosition) {
			rotation = Quaternion.LookRotation (worldPosition - position);
		}

		public Vector3 TransformDirection (Vector3 direction) {
			return rotation * direction;
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get; set; }
		public Vector2 sizeDelta { get; set; } = new Vector2 (100, 100);
		public Vector2 offsetMin { get; set; }
		public Vector2 offsetMax { get; set; }

		/// <summary>
		/// The rectangle is always centred on the pivot in this stub, while in Unity it depends on
		/// the pivot set on the RectTransform.
		/// </summary>
		public Rect rect { get { return new Rect (-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

		// The centre of the rectangle on the screen: the anchored positions added up to the root,
		// whose centre is the middle of the screen.
		internal Vector2 ScreenCenter {
			get {
				var parentRect = parentValue as RectTransform;
				Vector2 origin = parentRect != null ? parentRect.ScreenCenter : new Vector2 (Screen.width / 2f, Screen.height / 2f);
				return origin + anchoredPosition;
			}
		}
	}
}
