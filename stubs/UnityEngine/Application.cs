// Stand-in for UnityEngine's Time, Application, Debug and PlayerPrefs (the Unity engine is not available here).
// Time advances by StandIn's simulated frames; Debug prints to the console; PlayerPrefs are kept in a JSON file under
// Application.persistentDataPath, loaded on first use and written on Save (and when the app quits, the driver stops
// or the process exits).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time, s_unscaledTime, s_fixedTime, s_levelLoadTime;
		internal static bool s_inFixed;
		static float s_deltaTime, s_unscaledDeltaTime;

		public static float time { get { return (float)(s_inFixed ? s_fixedTime : s_time); } }
		public static float deltaTime { get { return s_inFixed ? fixedDeltaTime : s_deltaTime; } }
		public static float unscaledTime { get { return (float)s_unscaledTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		public static float fixedTime { get { return (float)s_fixedTime; } }
		/// <summary>
		/// Unlike Unity, where this counts wall-clock seconds since startup, here it is the
		/// simulated unscaled time that Advance adds up, so it does not change within a frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)s_unscaledTime; } }
		public static float timeSinceLevelLoad { get { return (float)(s_time - s_levelLoadTime); } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameCount++;
			s_unscaledDeltaTime = step;
			s_unscaledTime += step;
			s_deltaTime = step * timeScale;
			s_time += s_deltaTime;
		}
		internal static void ResetState()
		{
			s_time = s_unscaledTime = s_fixedTime = s_levelLoadTime = 0;
			s_deltaTime = s_unscaledDeltaTime = 0f;
			s_inFixed = false;
			timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

	public static class Application
	{
		internal static bool s_quitRequested;
		internal static bool s_focused = true;
		static string s_persistentDataPath;

		public static string persistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
				{
					string env = Environment.GetEnvironmentVariable("FENBETIA_DATA");
					s_persistentDataPath = string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "save") : env;
				}
				Directory.CreateDirectory(s_persistentDataPath);
				return s_persistentDataPath;
			}
			// Unity has no setter here; this one saves pending PlayerPrefs to the old folder and
			// clears the prefs cache, so the next read loads PlayerPrefs.json from the new folder.
			set { PlayerPrefs.Save(); PlayerPrefs.ResetCache(); s_persistentDataPath = value; }
		}
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		/// <summary>
		/// Settable here and LinuxPlayer by default; in Unity platform is read-only and reports the
		/// platform that is actually running.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isFocused { get { return s_focused; } }
		public static string version { get; set; } = "1.0.0";
		public static string identifier { get; set; } = "com.fenbetia.standin";
		public static string buildGUID { get { return ""; } }
		public static string installerName { get { return "standin"; } }
		public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.DeveloperBuild; } }
		public static bool genuine { get { return true; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;

		public static void Quit()
		{
			s_quitRequested = true;
			if (!StandIn.inFrame) StandIn.Quit();
		}
		/// <summary>
		/// The exit code is ignored here; Unity uses it as the process exit code where the platform
		/// allows.
		/// </summary>
		public static void Quit(int exitCode) { Quit(); }
		/// <summary>
		/// Only logs the URL; Unity opens it with the system's handler, such as the browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		internal static void ResetState() { s_quitRequested = false; s_focused = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { LogFormat(format, args); }
		public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarningFormat(format, args); }
		public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { LogErrorFormat(format, args); }
		public static void LogException(Exception exception) { Console.WriteLine("[Exception] " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}

	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";
		static Dictionary<string, object> s_values;
		static bool s_dirty, s_hooked;

		static Dictionary<string, object> values
		{
			get
			{
				if (s_values != null) return s_values;
				if (!s_hooked) { s_hooked = true; AppDomain.CurrentDomain.ProcessExit += (s, e) => Save(); }
				s_values = new Dictionary<string, object>();
				string path = Path.Combine(Application.persistentDataPath, FileName);
				if (File.Exists(path))
				{
					try
					{
						var raw = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path));
						foreach (var kv in raw)
							s_values[kv.Key] = kv.Value is long l ? (object)(int)l : kv.Value is double d ? (object)(float)d : kv.Value;
					}
					catch (Exception e) { Debug.LogException(e); }
				}
				return s_values;
			}
		}

		static T Get<T>(string key, T defaultValue) { object v; return values.TryGetValue(key, out v) && v is T t ? t : defaultValue; }
		static void Set(string key, object value) { values[key] = value; s_dirty = true; }

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (values.Remove(key)) s_dirty = true; }
		public static void DeleteAll() { values.Clear(); s_dirty = true; }

		public static void Save()
		{
			if (s_values == null || !s_dirty) return;
			string path = Path.Combine(Application.persistentDataPath, FileName);
			// floats are written with a fraction (1.0), so they read back as floats
			var doc = new Dictionary<string, object>();
			foreach (var kv in s_values)
				doc[kv.Key] = kv.Value is float f ? (object)double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) : kv.Value;
			File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(doc, Formatting.Indented));
			File.Copy(path + ".tmp", path, true);
			File.Delete(path + ".tmp");
			s_dirty = false;
		}

		internal static void ResetCache() { s_values = null; s_dirty = false; }
	}
}
