// Stand-in for UnityEngine's GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject (the Unity engine
// is not available here): a GameObject holds a Transform and components; the MonoBehaviour messages (Awake, OnEnable,
// Start, Update, ...) are found by name on the class, as Unity does, and driven by StandIn's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_live;
		internal bool m_dontDestroy;
		Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool copy)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.Attach(this);
			m_components.Add(m_transform);
			if (!copy && !StandIn.s_buildingPrefab) StandIn.Spawn(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here; Unity throws when the tag set is not defined in
		/// the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept as the layer here; Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy { get { return m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); } }
		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (m_live && was != activeInHierarchy) StandIn.SetTreeActive(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (m_destroyed) return null;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type.IsInstanceOfType(m_transform)) return m_transform;
				var rt = (Transform)Activator.CreateInstance(type, true);
				rt.Attach(this);
				rt.CopyFrom(m_transform);
				m_transform.MoveTo(rt);
				m_components[0] = rt;
				m_transform = rt;
				return rt;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			FillSerialized(c, 0);
			c.Attach(this);
			m_components.Add(c);
			if (m_live) StandIn.ComponentAdded(c);
			return c;
		}

		// As a component made in the editor: its serialized arrays, lists, events and [Serializable] classes are never null.
		internal static void FillSerialized(object o, int depth)
		{
			// Filling stops past nesting depth 3 here, while Unity's serializer goes down to a
			// depth of 10.
			if (depth > 3 || o.GetType().Assembly == typeof(Object).Assembly) return;
			foreach (var f in Object.SerializedFields(o.GetType()))
			{
				Type t = f.FieldType;
				if (f.GetValue(o) != null || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType || t.IsAbstract || t.IsInterface) continue;
				object v = t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
					: t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
				if (v == null) continue;
				f.SetValue(o, v);
				if (!t.IsArray && t.Assembly != typeof(Object).Assembly) FillSerialized(v, depth + 1);
			}
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() { var l = new List<T>(); Collect(l, false, false, true); return l.ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			var l = new List<Component>(); CollectType(type, l, true, includeInactive, false);
			return l.Count > 0 ? l[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, true, includeInactive, true); return l.ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); Collect(results, true, includeInactive, true); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { var l = new List<Component>(); CollectType(type, l, true, includeInactive, true); return l.ToArray(); }

		void Collect<T>(List<T> into, bool children, bool includeInactive, bool all)
		{
			var l = new List<Component>(); CollectType(typeof(T), l, children, includeInactive, all);
			foreach (Component c in l) into.Add((T)(object)c);
		}
		void CollectType(Type type, List<Component> into, bool children, bool includeInactive, bool all)
		{
			if (children && !includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) { into.Add(c); if (!all) return; }
			if (!children) return;
			foreach (Transform child in m_transform.m_children)
			{
				child.gameObject.CollectType(type, into, true, includeInactive, all);
				if (!all && into.Count > 0) return;
			}
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in StandIn.s_objects.ToArray())
				if (!go.m_destroyed && go.m_transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
				{
					if (parts.Length == 1) return go;
					Transform t = go.m_transform.Find(string.Join("/", parts, 1, parts.Length - 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			foreach (GameObject go in StandIn.s_objects.ToArray())
				if (!go.m_destroyed && parts.Length == 1 && go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Component : Object
	{
		GameObject m_gameObject;
		internal void Attach(GameObject go) { m_gameObject = go; }

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject != null ? m_gameObject.name : base.name; } set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public bool CompareTag(string tag) { return m_gameObject.tag == tag; }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return m_gameObject.GetComponentInChildren(type); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return m_gameObject.GetComponentInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { m_gameObject.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_gameObject.GetComponentsInChildren(includeInactive, results); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_gameObject.GetComponentsInChildren(type, includeInactive); }

		// life cycle hooks used by StandIn (MonoBehaviour overrides them)
		internal virtual void SI_Activate() { }
		internal virtual void SI_Deactivate() { }
		internal virtual void SI_Destroy() { }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (gameObject != null && gameObject.m_live && gameObject.activeInHierarchy) { if (value) SI_Activate(); else SI_Deactivate(); }
			}
		}
		public bool isActiveAndEnabled { get { return m_enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_onEnabled, m_started;
		internal StandIn.Messages m_messages;
		internal StandIn.Messages messages { get { return m_messages ?? (m_messages = StandIn.Messages.Of(GetType())); } }

		internal override void SI_Activate()
		{
			if (!m_awoken) { m_awoken = true; StandIn.Call(this, messages.Awake); }
			if (m_enabled && !m_onEnabled && !m_destroyed && gameObject.activeInHierarchy) { m_onEnabled = true; StandIn.Call(this, messages.OnEnable); }
		}
		internal override void SI_Deactivate()
		{
			if (!m_onEnabled) return;
			m_onEnabled = false;
			StandIn.Call(this, messages.OnDisable);
		}
		internal override void SI_Destroy()
		{
			if (m_onEnabled) { m_onEnabled = false; StandIn.Call(this, messages.OnDisable); }
			if (m_awoken) StandIn.Call(this, messages.OnDestroy);
			StandIn.StopCoroutines(this, null);
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return StandIn.StartCoroutine(this, routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) StandIn.StopCoroutine(routine); }
		public void StopCoroutine(IEnumerator routine) { if (routine != null) StandIn.StopCoroutines(this, routine); }
		public void StopAllCoroutines() { StandIn.StopCoroutines(this, null); }

	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			GameObject.FillSerialized(so, 0);
			var m = StandIn.Messages.Of(type);
			StandIn.Call(so, m.Awake);
			StandIn.Call(so, m.OnEnable);
			return so;
		}
	}
}
