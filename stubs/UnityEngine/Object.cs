// Stand-in for the Unity engine (UnityEngine.Object): the base of every engine object, with
// Unity's "destroyed objects compare equal to null", Destroy and Instantiate (a copy of the
// object with its components, serialized field values and children, as Unity's serializer makes it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public string name {
			get { return this is Component c ? c.gameObject.name : objectName; }
			set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
		}

		/// <summary>
		/// Uses the short type name, giving "Main (Camera)", unlike Unity, which gives the
		/// namespaced name, as in "Main (UnityEngine.Camera)".
		/// </summary>
		public override string ToString () { return name + " (" + GetType ().Name + ")"; }

		static bool IsNull (Object o) { return ReferenceEquals (o, null) || o.destroyed; }
		public static bool operator == (Object a, Object b) {
			if (IsNull (a) || IsNull (b)) return IsNull (a) && IsNull (b);
			return ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object exists) { return !IsNull (exists); }
		public override bool Equals (object other) { return other is Object o ? this == o : other == null && IsNull (this); }
		public override int GetHashCode () { return base.GetHashCode (); }

		public static void Destroy (Object obj) {
			if (!IsNull (obj)) Engine.DestroyLater (obj);
		}

		public static void DestroyImmediate (Object obj) {
			if (!IsNull (obj)) Engine.DestroyNow (obj);
		}

		public static void DontDestroyOnLoad (Object target) {
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go != null) go.transform.root.gameObject.keptOnLoad = true;
		}

		public static T Instantiate<T> (T original) where T : Object {
			GameObject source = original is Component c ? c.gameObject : original as GameObject;
			var map = new Dictionary<Object, Object> ();
			GameObject copy = Engine.Clone (source, null, map);
			copy.name = source.name + "(Clone)";
			Engine.Activate (copy);
			return (T)map [original];
		}

		public static Object Instantiate (Object original) { return Instantiate<Object> (original); }

		// Copies the values that Unity serializes: public and [SerializeField] fields of serializable types.
		internal static void CopySerialized (object from, object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType (); t != null && t != typeof (Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (IsSerialized (f)) f.SetValue (to, CopyValue (f.GetValue (from), map));
				}
			}
		}

		internal static bool IsSerialized (FieldInfo f) {
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField> () == null) return false;
			return IsSerializableType (f.FieldType);
		}

		internal static bool IsSerializableType (Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof (string) || typeof (Object).IsAssignableFrom (t)) return true;
			// A jagged array or a List of lists passes this test, so its values get copied, while
			// Unity does not serialize such nested collections.
			if (t.IsArray) return t.GetArrayRank () == 1 && IsSerializableType (t.GetElementType ());
			if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>)) return IsSerializableType (t.GetGenericArguments () [0]);
			if (typeof (Delegate).IsAssignableFrom (t) || t.IsInterface || t.IsAbstract) return false;
			if (t.Namespace != null && t.Namespace.StartsWith ("System")) return false;
			if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsSerializable;
			return t.IsSerializable && !t.IsGenericTypeDefinition;
		}

		// The value Unity gives a serialized field left empty: "", an empty array or list, a new instance.
		internal static object EmptyValue (Type t) {
			if (t == typeof (string)) return "";
			if (t.IsArray) return Array.CreateInstance (t.GetElementType (), 0);
			if (typeof (Object).IsAssignableFrom (t) || t.IsValueType) return null;
			object value = Activator.CreateInstance (t, true);
			FillEmpty (value);
			return value;
		}

		internal static void FillEmpty (object target) {
			for (Type t = target.GetType (); t != null && t != typeof (Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (IsSerialized (f) && f.GetValue (target) == null && f.FieldType != target.GetType ()) {
						object v = EmptyValue (f.FieldType);
						if (v != null) f.SetValue (target, v);
					}
				}
			}
		}

		static object CopyValue (object value, Dictionary<Object, Object> map) {
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue (o, out Object mapped) ? mapped : o;
			Type t = value.GetType ();
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType) return value;
			if (value is Array a) {
				Array copy = Array.CreateInstance (t.GetElementType (), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue (CopyValue (a.GetValue (i), map), i);
				return copy;
			}
			if (value is IList list) {
				IList copy = (IList)Activator.CreateInstance (t);
				foreach (object item in list) copy.Add (CopyValue (item, map));
				return copy;
			}
			object clone = Activator.CreateInstance (t, true);
			CopySerialized (value, clone, map);
			return clone;
		}
	}

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public abstract class PropertyAttribute : Attribute
	{
	}
}
