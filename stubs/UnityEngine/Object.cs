// Stand-in for UnityEngine.Object (the Unity engine is not available here): the base of every engine object,
// with Unity's null semantics (a destroyed object compares equal to null and is false as a bool),
// Instantiate (a copy of a GameObject with its components and children), Destroy, DontDestroyOnLoad and FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		int m_id = System.Threading.Interlocked.Increment(ref s_nextId);
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }
		public int GetInstanceID() { return m_id; }
		public override int GetHashCode() { return m_id; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// ---- Instantiate ----
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, Tuple.Create(position, rotation)); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, false, Tuple.Create(position, rotation)); }
		public static Object Instantiate(Object original) { return Clone(original, null, false, null); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, Tuple.Create(position, rotation)); }

		static Object Clone(Object original, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> pose)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				// A plain member-wise copy: arrays, lists and other objects held in fields are
				// shared with the original, whereas Unity's Instantiate copies the serialized
				// fields through its serializer.
				Object copy = (Object)original.MemberwiseClone();
				copy.ResetIdentity();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CopyTree(srcGo, map);
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
			clone.name = srcGo.name + "(Clone)";
			Transform t = clone.transform;
			if (parent == null || worldStays) { t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
			if (parent != null) t.SetParent(parent, worldStays);
			if (pose != null) { t.position = pose.Item1; t.rotation = pose.Item2; }
			if (!StandIn.s_buildingPrefab) StandIn.Spawn(clone);
			return original is GameObject ? (Object)clone : (Object)map[original];
		}

		void ResetIdentity()
		{
			m_id = System.Threading.Interlocked.Increment(ref s_nextId);
			m_destroyed = false;
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, true);
			map[src] = go;
			go.m_activeSelf = src.m_activeSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			if (src.transform is RectTransform) go.AddComponent(typeof(RectTransform));
			go.transform.CopyFrom(src.transform);
			map[src.transform] = go.transform;
			foreach (Component c in src.m_components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(go);
				if (c is Behaviour b) ((Behaviour)copy).m_enabled = b.m_enabled;
				go.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_children.ToArray())
				CopyTree(child.gameObject, map).transform.SetParentRaw(go.transform);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Type[] s_coreTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject), typeof(ScriptableObject), typeof(object) };
		// The fields Unity would serialize: public or [SerializeField] ones; for the other stand-ins' engine components
		// (this assembly) all their state, since the engine serializes its own components whole.
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] r;
			if (s_fields.TryGetValue(type, out r)) return r;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && Array.IndexOf(s_coreTypes, t) < 0; t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true))
						&& !typeof(Delegate).IsAssignableFrom(f.FieldType)) list.Add(f);
			}
			return s_fields[type] = r = list.ToArray();
		}

		// Copies the fields Unity would serialize; references into the copied tree point at the copies.
		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (var f in SerializedFields(src.GetType()))
			{
				object v = f.GetValue(src);
				if (CopyValue(v, f.FieldType, map, depth, out object copied)) f.SetValue(dst, copied);
			}
		}

		static bool CopyValue(object v, Type declared, Dictionary<object, object> map, int depth, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return true;
			if (v is Object o) { if (map.TryGetValue(o, out object m)) result = m; return true; }
			// Past nesting depth 7 a value is not copied: the field keeps what the new object's
			// constructor set, and a list item stays the original reference; Unity's serializer
			// goes to a depth of 10.
			if (depth > 7) return false;
			Type t = v.GetType();
			if (v is Array arr)
			{
				var na = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) if (CopyValue(arr.GetValue(i), t.GetElementType(), map, depth + 1, out object e)) na.SetValue(e, i);
				result = na; return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var src = (IList)v; var nl = (IList)Activator.CreateInstance(t);
				foreach (object item in src) { CopyValue(item, t.GetGenericArguments()[0], map, depth + 1, out object e); nl.Add(e); }
				result = nl; return true;
			}
			// Structs are kept as they are, so a list or array inside a struct field is shared by
			// the original and the copy, unlike Unity, which copies a serializable struct's fields
			// too.
			if (t.IsValueType) return true;
			if (!t.IsSerializable || typeof(Delegate).IsAssignableFrom(t) || t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			foreach (var f in SerializedFields(t))
				if (CopyValue(f.GetValue(v), f.FieldType, map, depth + 1, out object e)) f.SetValue(n, e);
			result = n; return true;
		}

		// ---- Destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) StandIn.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) StandIn.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
		}

		// ---- Find ----
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in StandIn.FindAll(type, false)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (Object o in StandIn.FindAll(typeof(T), false)) list.Add((T)o);
			return list.ToArray();
		}
		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(StandIn.FindAll(type, false)).ToArray(); }
	}
}
