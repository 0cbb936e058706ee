// Stand-in for the Unity player loop (the Unity engine is not available here): the frame driver that the host and the
// tests call. One frame: Start of new behaviours, FixedUpdate at Time.fixedDeltaTime steps, Update, coroutines,
// LateUpdate, OnFrame, end of frame (WaitForEndOfFrame, Destroy, scene loads). An exception in a callback is logged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class StandIn
	{
		/// <summary>Unscaled length of one simulated frame, in seconds.</summary>
		public const float FrameTime = 1f / 30f;

		public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static event Action OnFrame;

		internal static bool s_buildingPrefab;
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Func<GameObject>> s_prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static bool s_inFrame, s_quitDone;
		static int s_fixedStep;
		internal static bool inFrame { get { return s_inFrame; } }

		// ---------------- driver ----------------
		public static void RunFrame()
		{
			if (s_quitDone) return;
			s_inFrame = true;
			try
			{
				Time.Advance(FrameTime);
				RunStarts();
				while (Time.timeScale > 0f && Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-6)
				{
					Time.s_fixedTime += Time.fixedDeltaTime;
					Time.s_inFixed = true;
					s_fixedStep++;
					foreach (MonoBehaviour mb in s_behaviours.ToArray())
						if (mb.m_onEnabled && mb.m_started && !mb.m_destroyed) Call(mb, mb.messages.FixedUpdate);
					RunCoroutines(2);
					Time.s_inFixed = false;
				}
				RunStarts();
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
					if (mb.m_onEnabled && mb.m_started && !mb.m_destroyed) Call(mb, mb.messages.Update);
				RunCoroutines(1);
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
					if (mb.m_onEnabled && mb.m_started && !mb.m_destroyed) Call(mb, mb.messages.LateUpdate);
				if (OnFrame != null) try { OnFrame(); } catch (Exception e) { Debug.LogException(e); }
				RunCoroutines(3);
				for (int i = 0; i < s_destroyQueue.Count; i++)
					if (s_destroyQueue[i].Value <= Time.s_time) { Object o = s_destroyQueue[i].Key; s_destroyQueue.RemoveAt(i--); DestroyNow(o); }
				SceneManager.EndOfFrame();
				s_behaviours.RemoveAll(b => b.m_destroyed);
				s_objects.RemoveAll(g => g.m_destroyed);
				s_coroutines.RemoveAll(c => c.m_done);
				Input.EndFrame();
			}
			finally { Time.s_inFixed = false; s_inFrame = false; }
			// Once quit has run, each later RunFrame returns at once, so the objects stay as they
			// are instead of the player exiting as a Unity build does.
			if (Application.s_quitRequested) Quit();
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_onEnabled && !mb.m_started && !mb.m_destroyed) { mb.m_started = true; Call(mb, mb.messages.Start); }
		}

		/// <summary>Runs frames until maxFrames or Application.Quit; returns the number of frames run.</summary>
		public static int RunFrames(int maxFrames)
		{
			int n = 0;
			while (n < maxFrames && !Application.s_quitRequested) { RunFrame(); n++; }
			PlayerPrefs.Save();
			return n;
		}

		/// <summary>Destroys every object and clears scenes, prefabs, coroutines, time and the quit state.</summary>
		public static void Reset()
		{
			s_inFrame = false;
			foreach (GameObject go in s_objects.ToArray()) if (!go.m_destroyed && go.transform.parent == null) DestroyNow(go);
			s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_destroyQueue.Clear();
			s_prefabBuilders.Clear(); s_prefabs.Clear();
			s_fixedStep = 0; s_quitDone = false; s_deferred = null;
			Input.EndFrame();
			Time.ResetState();
			Application.ResetState();
			SceneManager.ResetState();
			PlayerPrefs.ResetCache();
			Resources.ClearCache();
			DG.Tweening.DOTween.KillAll();
		}

		/// <summary>Sends OnApplicationFocus(!paused) and OnApplicationPause(paused), as when the app leaves or returns to the foreground.</summary>
		public static void SetApplicationPause(bool paused)
		{
			Application.s_focused = !paused;
			foreach (MonoBehaviour mb in s_behaviours.ToArray()) if (!mb.m_destroyed && mb.m_onEnabled) Call(mb, mb.messages.OnApplicationFocus, new object[] { !paused });
			foreach (MonoBehaviour mb in s_behaviours.ToArray()) if (!mb.m_destroyed && mb.m_onEnabled) Call(mb, mb.messages.OnApplicationPause, new object[] { paused });
		}

		/// <summary>Lets Resources.Load(path) return a prefab: build runs once, its objects stay out of the scene until instantiated.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			path = path.Replace('\\', '/').Trim('/');
			s_prefabBuilders[path] = build;
			s_prefabs.Remove(path);
		}

		internal static GameObject LoadPrefab(string path)
		{
			GameObject go;
			if (s_prefabs.TryGetValue(path, out go) && go) return go;
			Func<GameObject> build;
			if (!s_prefabBuilders.TryGetValue(path, out build)) return null;
			bool was = s_buildingPrefab;
			s_buildingPrefab = true;
			try { go = build(); }
			catch (Exception e) { Debug.LogException(e); go = null; }
			finally { s_buildingPrefab = was; }
			if (go != null) s_prefabs[path] = go;
			return go;
		}

		internal static void Quit()
		{
			if (s_quitDone) return;
			s_quitDone = true;
			foreach (MonoBehaviour mb in s_behaviours.ToArray()) if (!mb.m_destroyed) Call(mb, mb.messages.OnApplicationQuit);
			PlayerPrefs.Save();
		}

		// ---------------- messages ----------------
		internal sealed class Messages
		{
			public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause, OnApplicationFocus;
			static readonly Dictionary<Type, Messages> s_cache = new Dictionary<Type, Messages>();

			public static Messages Of(Type type)
			{
				Messages m;
				if (s_cache.TryGetValue(type, out m)) return m;
				m = new Messages();
				foreach (FieldInfo f in typeof(Messages).GetFields())
					f.SetValue(m, Find(type, f.Name, f.Name == "OnApplicationPause" || f.Name == "OnApplicationFocus" ? 1 : 0));
				return s_cache[type] = m;
			}
			static MethodInfo Find(Type type, string name, int args)
			{
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && !mi.IsAbstract && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == args) return mi;
				return null;
			}
		}

		internal static void Call(Object target, MethodInfo m, object[] args = null)
		{
			if (m == null) return;
			try
			{
				object r = m.Invoke(target, args);
				// A message method that returns IEnumerator is run as a coroutine whichever
				// message it is; Unity allows that for Start but reports an error for Update,
				// FixedUpdate and LateUpdate.
				if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
		}

		// ---------------- objects ----------------
		internal static void Spawn(GameObject root)
		{
			MarkLive(root);
			if (s_deferred != null) s_deferred.AddRange(root.GetComponentsInChildren<Component>(true));
			else if (root.activeInHierarchy) SetTreeActive(root, true);
		}
		static void MarkLive(GameObject go)
		{
			if (go.m_live) return;
			go.m_live = true;
			s_objects.Add(go);
			foreach (Component c in go.m_components) if (c is MonoBehaviour mb) s_behaviours.Add(mb);
			foreach (Transform child in go.transform.m_children) MarkLive(child.gameObject);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb) s_behaviours.Add(mb);
			if (s_deferred != null) s_deferred.Add(c);
			else if (c.gameObject.activeInHierarchy) c.SI_Activate();
		}

		// Runs a scene builder the way Unity loads a scene: the components it adds get Awake/OnEnable only once the
		// whole scene stands, so an Awake finds the components added after its own.
		static List<Component> s_deferred;
		internal static void BuildScene(Action build)
		{
			List<Component> outer = s_deferred;
			s_deferred = new List<Component>();
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally
			{
				List<Component> added = s_deferred;
				s_deferred = outer;
				if (outer != null) outer.AddRange(added);
				else foreach (Component c in added) if (!c.m_destroyed && c.gameObject.m_live && c.gameObject.activeInHierarchy) c.SI_Activate();
			}
		}

		internal static void SetTreeActive(GameObject go, bool active)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_destroyed) continue;
				if (active) { if (!go.activeInHierarchy) return; c.SI_Activate(); }
				else { c.SI_Deactivate(); if (c is MonoBehaviour mb) StopCoroutines(mb, null); }
			}
			foreach (Transform child in go.transform.m_children.ToArray())
				if (child.gameObject.m_activeSelf && !child.gameObject.m_destroyed) SetTreeActive(child.gameObject, active);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, (float)Time.s_time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			if (obj is GameObject go)
			{
				if (go.m_live && go.activeInHierarchy) SetTreeActive(go, false);
				DestroyTree(go);
				go.transform.SetParentRaw(null);
			}
			else if (obj is Transform) Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c.gameObject.m_live) c.SI_Destroy();
				c.m_destroyed = true;
				c.gameObject.m_components.Remove(c);
			}
			else obj.m_destroyed = true;
		}
		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray()) { if (go.m_live) c.SI_Destroy(); c.m_destroyed = true; }
			go.m_destroyed = true;
			foreach (Transform child in go.transform.m_children.ToArray()) DestroyTree(child.gameObject);
		}

		internal static List<Object> FindAll(Type type, bool includeInactive)
		{
			var list = new List<Object>();
			foreach (GameObject go in s_objects)
			{
				if (go.m_destroyed || !includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				else foreach (Component c in go.m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) list.Add(c);
			}
			return list;
		}

		internal static void DestroySceneObjects()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.transform.parent == null && !go.m_dontDestroy) DestroyNow(go);
		}

		// ---------------- coroutines ----------------
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) { Debug.LogError("Coroutine routine is null"); return null; }
			if (owner.m_destroyed || !owner.gameObject.m_live || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = owner, m_routine = routine };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (!co.m_done)
			{
				if (co.m_stack.Count == 0) { Finish(co); return; }
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, co.m_owner); Finish(co); return; }
				if (co.m_done) return;
				if (!more) { co.m_stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.m_stack.Push(nested); continue; }
				co.m_wait = y;
				co.m_waitFrame = Time.frameCount;
				co.m_waitFixed = s_fixedStep;
				if (y is WaitForSeconds ws) co.m_until = Time.s_time + ws.m_Seconds;
				else if (y is Coroutine other)
				{
					if (other.m_done) co.m_wait = null;
					else (other.m_waiters ?? (other.m_waiters = new List<Coroutine>())).Add(co);
				}
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			if (co.m_done) return;
			co.m_done = true;
			co.m_stack.Clear();
			if (co.m_waiters == null) return;
			foreach (Coroutine w in co.m_waiters) if (!w.m_done && w.m_wait == co) Advance(w);
			co.m_waiters = null;
		}

		// phase: 1 = after Update, 2 = after a FixedUpdate step, 3 = end of frame
		static void RunCoroutines(int phase)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done) continue;
				object w = co.m_wait;
				bool ready;
				if (w is WaitForFixedUpdate) ready = phase == 2 && s_fixedStep > co.m_waitFixed;
				else if (w is WaitForEndOfFrame) ready = phase == 3;
				else if (phase != 1) ready = false;
				else if (w is Coroutine) ready = false;
				else if (w is AsyncOperation op) ready = op.isDone;
				else if (w is WaitForSeconds) ready = Time.s_time >= co.m_until && co.m_waitFrame < Time.frameCount;
				else ready = co.m_waitFrame < Time.frameCount;
				if (ready) Advance(co);
			}
		}

		internal static void StopCoroutine(Coroutine co) { Finish(co); }
		internal static void StopCoroutines(MonoBehaviour owner, object key)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
				if (!co.m_done && co.m_owner == (object)owner && (key == null || key == co.m_routine))
					Finish(co);
		}

	}
}
