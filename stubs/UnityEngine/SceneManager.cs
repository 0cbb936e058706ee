// Stand-in for UnityEngine.SceneManagement (the Unity engine is not available here): scenes are builders that the host
// registers (SceneManager.RegisterScene); the build index is the order of registration (0 = title). Loading a scene
// destroys the objects of the current scene (not the DontDestroyOnLoad ones) and runs the builder; the new objects get
// Awake/OnEnable once the builder has returned, as the objects of a loaded scene do.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		readonly int m_index;
		internal Scene(int index) { m_index = index; }
		public int buildIndex { get { return m_index; } }
		public string name { get { return SceneManager.NameOf(m_index); } }
		public string path { get { return name; } }
		public bool isLoaded { get { return true; } }
		public bool IsValid() { return m_index >= 0; }
		public override string ToString() { return name; }
	}

	public static class SceneManager
	{
		static readonly List<string> s_names = new List<string>();
		static readonly List<Action> s_builders = new List<Action>();
		static readonly List<Pending> s_pending = new List<Pending>();
		static int s_active;

		class Pending { public int index; public LoadSceneMode mode; public AsyncOperation op; public bool ready; }

		/// <summary>Registers the builder of a scene; the build index is the registration order (0 = title).</summary>
		public static void RegisterScene(string name, Action build)
		{
			int i = s_names.IndexOf(name);
			if (i >= 0) s_builders[i] = build;
			else { s_names.Add(name); s_builders.Add(build); }
		}

		internal static string NameOf(int index) { return index >= 0 && index < s_names.Count ? s_names[index] : ""; }
		public static Scene GetActiveScene() { return new Scene(s_active); }

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Queue(s_names.IndexOf(sceneName), sceneName, mode, false); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Queue(sceneBuildIndex, "#" + sceneBuildIndex, mode, false); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(s_names.IndexOf(sceneName), sceneName, mode, true); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(sceneBuildIndex, "#" + sceneBuildIndex, mode, true); }

		static AsyncOperation Queue(int index, string what, LoadSceneMode mode, bool async)
		{
			if (index < 0 || index >= s_names.Count)
			{
				Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings (SceneManager.RegisterScene)");
				return null;
			}
			if (!async && !StandIn.inFrame) { Load(index, mode); return null; }
			var p = new Pending { index = index, mode = mode, op = async ? new AsyncOperation() : null, ready = !async };
			s_pending.Add(p);
			return p.op;
		}

		// called by StandIn at the end of each frame: a synchronous load happens then, an asynchronous one a frame later
		internal static void EndOfFrame()
		{
			foreach (Pending p in s_pending.ToArray())
			{
				if (!p.ready) { p.ready = true; p.op.progress = 0.9f; continue; }
				if (p.op != null && !p.op.allowSceneActivation) continue;
				s_pending.Remove(p);
				Load(p.index, p.mode);
				if (p.op != null) p.op.Complete();
			}
		}

		static void Load(int index, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				StandIn.DestroySceneObjects();
				s_active = index;
				Time.s_levelLoadTime = Time.s_time;
			}
			if (s_builders[index] != null) StandIn.BuildScene(s_builders[index]);
		}

		internal static void ResetState() { s_names.Clear(); s_builders.Clear(); s_pending.Clear(); s_active = 0; }
	}
}
