// Stand-in for UnityEngine's screen, input and immediate-mode GUI statics (the Unity engine is not available here):
// Screen, Input (no device: nothing is pressed; the host or a test may hand in touches and release a key), Event, GUI, TextEditor,
// QualitySettings, StaticBatchingUtility, ScreenCapture, RectTransformUtility, AndroidJavaClass/Object, Gizmos.
using System;
using System.IO;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>A portrait phone screen of 1080 x 1920 pixels with no cutout.</summary>
	public static class Screen
	{
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, KeypadEnter = 271 }

	/// <summary>There is no device: no key is down and there are no touches unless SetTouches handed some in
	/// or ReleaseKey released a key.</summary>
	public static class Input
	{
		static Touch[] s_touches = new Touch[0];
		static KeyCode s_keyUp = KeyCode.None;

		/// <summary>For the host and tests: the touches that Input reports until the next call.</summary>
		public static void SetTouches(params Touch[] touches) { s_touches = touches ?? new Touch[0]; }

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }

		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && key == s_keyUp; }

		/// <summary>For the host and tests: the key is released in the next frame; GetKeyUp reports it for that frame only.</summary>
		public static void ReleaseKey(KeyCode key) { s_keyUp = key; }
		internal static void EndFrame() { s_keyUp = KeyCode.None; }
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Ignore = 11 }

	/// <summary>The GUI event being handled; with no device it is always an empty layout event.</summary>
	public class Event
	{
		public static Event current { get; set; } = new Event();

		public EventType type { get; set; } = EventType.Layout;
		public Vector2 mousePosition { get; set; }
		public KeyCode keyCode { get; set; }
		public char character { get; set; }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum HorizontalWrapMode { Wrap, Overflow }
	public enum VerticalWrapMode { Truncate, Overflow }

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	/// <summary>Immediate-mode GUI: nothing is drawn.</summary>
	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	public static class GUIUtility
	{
		/// <summary>The clipboard (kept in memory).</summary>
		public static string systemCopyBuffer { get; set; } = "";
	}

	public class TextEditor
	{
		int m_selectStart, m_selectEnd;

		public string text { get; set; } = "";

		public void SelectAll() { m_selectStart = 0; m_selectEnd = text.Length; }

		public void Copy()
		{
			int from = Math.Min(m_selectStart, text.Length), to = Math.Min(m_selectEnd, text.Length);
			if (to > from) GUIUtility.systemCopyBuffer = text.Substring(from, to - from);
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public static class StaticBatchingUtility
	{
		/// <summary>Batching is a drawing optimisation; there is no drawing, so nothing changes.</summary>
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
	}

	/// <summary>Nothing is rendered, so a capture is a blank image of the screen's size.</summary>
	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }

		public static void CaptureScreenshot(string filename, int superSize)
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(filename));
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllBytes(filename, CaptureScreenshotAsTexture(superSize).EncodeToPNG());
		}

		public static Texture2D CaptureScreenshotAsTexture(int superSize)
		{
			int s = Math.Max(superSize, 1);
			return new Texture2D(Screen.width * s, Screen.height * s);
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>
		/// Screen point to the rectangle's local space: through the camera onto the rectangle's plane, or
		/// straight through when there is no camera (an overlay canvas). False if the ray misses the plane.
		/// </summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world;
			if (cam == null)
				world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			else
			{
				Ray ray = cam.ScreenPointToRay(screenPoint);
				Vector3 normal = rect.rotation * Vector3.back;
				float denom = Vector3.Dot(ray.direction, normal);
				if (Math.Abs(denom) < 1e-6f) return false;
				float t = Vector3.Dot(rect.position - ray.origin, normal) / denom;
				if (t < 0f) return false;
				world = ray.GetPoint(t);
			}
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}

	/// <summary>Not on Android: the Java classes are plain objects and every call returns the default value.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	/// <summary>Editor drawing aids: nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireMesh(Mesh mesh, Vector3 position) { }
	}
}
