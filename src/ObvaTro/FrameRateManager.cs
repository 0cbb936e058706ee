/*
 * Controls Unity frame pacing and watches for sustained slowdowns. Awake applies either a
 * serialized vSync count or a frame rate kept in prefs, through observers that the static
 * constructor registers. Update keeps a smoothed frame time and raises onLowFrameDetected once
 * until it is reset. OnGUI can draw the resulting fps.
 */
using UnityEngine;
using static ObvaTro.EventEx;

namespace ObvaTro
{
	/// <summary>
	/// Inspector-editable look of the fps label; the format "0.# fps" renders 59.94 as "59.9 fps".
	/// </summary>
	[System.Serializable]
	public class FrameRateDisplayOption
	{
		[SerializeField] private TextAnchor m_textAnchor = default(TextAnchor);
		[SerializeField] private int m_iFontSize = 100;
		[SerializeField] private Color m_color = Color.red;

		[SerializeField] private string m_format = "0.# fps";

		Rect m_rect;
		GUIStyle m_style;

		private static Rect GetRect()
		{
			return new Rect(0.0f, 0.0f, Screen.width, Screen.height);
		}

		private static GUIStyle GetStyle(TextAnchor textAnchor, int fontSize, Color color)
		{
			return new GUIStyle()
			{
				alignment = textAnchor,
				fontSize = fontSize,
				normal = { textColor = color }
			};
		}

		private GUIStyle GetStyle()
		{
			return GetStyle(m_textAnchor, m_iFontSize, m_color);
		}

		public void DisplayFps(float fps)
		{
			// The rect and style are built on the first draw only, so later changes to the fields
			// or to the screen size are not picked up.
			if(m_style == null)
			{
				m_rect = GetRect();
				m_style = GetStyle();
			}

			GUI.Label(m_rect, fps.ToString(m_format), m_style);
		}
	}

	public class FrameRateManager : MonoBehaviour
	{
		public static Value<int> currentVSyncCount = new Value<int>();
		public static Type onLowFrameDetected = new Type();

		public static PrefsInt currentFrameRate = new PrefsInt("PREFS_FRAME_RATE", 0);

		[SerializeField] int m_iVSyncCount = 0;
		[SerializeField] int m_iTargetFrameRate = 60;

		[SerializeField] bool m_isShowFrameRate = false;
		[SerializeField] FrameRateDisplayOption m_fFrameRateDisplay = null;

		[SerializeField] int m_iLowFrameAlert = 20;

		float m_fDeltaTime = 0.0f;

		float m_fLowFrameDeltaTIme = 0;
		float m_fLowFrameDetectedTime = 0.0f;
		static bool s_bLowFrameDetected = false;

		/// <summary>
		/// Hooks both shared values once per type, so assigning either of them applies the setting.
		/// </summary>
		static FrameRateManager()
		{
			currentVSyncCount.AddObserver(ApplyVSyncCount, false);
			currentFrameRate.Subscribe(ApplyFrameRate, false);
		}

		public static void ResetLowFrameDetection()
		{
			s_bLowFrameDetected = false;
		}

		/// <summary>
		/// Does not write currentFrameRate, so RestoreFrameRate can return to the stored rate.
		/// </summary>
		public static void SetManualFrameRate(int argFrameRate)
		{
			ApplyFrameRate(argFrameRate);
		}

		public static void RestoreFrameRate()
		{
			ApplyFrameRate(currentFrameRate.Value);
		}

		static void ApplyVSyncCount(int newVSyncCount)
		{
			int iVSyncCount = QualitySettings.vSyncCount;
			if (iVSyncCount == newVSyncCount)
				return;

			QualitySettings.vSyncCount = newVSyncCount;

			DebugEmpty.LogFormat("FrameRateManager.ApplyVSyncCount({0}) : previous vSyncCount = {1}", newVSyncCount, iVSyncCount);
		}

		static void ApplyFrameRate(int newFrameRate)
		{
			// vSync is cleared first because Unity ignores targetFrameRate while vSyncCount is
			// non-zero.
			ApplyVSyncCount(0);

			int iFrameRate = Application.targetFrameRate;
			if (iFrameRate == newFrameRate)
				return;

			Application.targetFrameRate = newFrameRate;

			DebugEmpty.LogFormat("FrameRateManager.ApplyFrameRate({0}) : previous targetFrameRate = {1}", newFrameRate, iFrameRate);
		}

		private void Awake()
		{
			// A positive vSync count wins. Otherwise a stored rate of 0 means first run, so the
			// serialized target is stored and then applied through the subscription.
			if (m_iVSyncCount > 0)
			{
				currentVSyncCount.value = m_iVSyncCount;
			}
			else
			{
				if (currentFrameRate.Value == 0)
				{
					currentFrameRate.Value = m_iTargetFrameRate;
				}
				else
				{
					RestoreFrameRate();
				}
			}
		}

		private void Start()
		{
			if (m_iLowFrameAlert > 0)
			{
				// Turns the fps threshold into a frame time: 20 fps gives 0.05 s. A threshold of
				// zero or less leaves this at 0, which disables detection.
				m_fLowFrameDeltaTIme = 1.0f / m_iLowFrameAlert;
			}
		}

		void Update()
		{
			// This is a moving average with weight 0.1: from 0.016 s, one 0.116 s frame moves it
			// to 0.026 s.
			m_fDeltaTime += (Time.unscaledDeltaTime - m_fDeltaTime) * 0.1f;

			if (s_bLowFrameDetected == false && m_fLowFrameDeltaTIme > 0 && m_fDeltaTime > m_fLowFrameDeltaTIme)
			{
				// The timestamp starts at 0, so a slow average within the first 2 s after startup
				// fires at once. Since slow frames arrive milliseconds apart, a sustained drop
				// fires on its second frame.
				var deltaTime = Time.realtimeSinceStartup - m_fLowFrameDetectedTime;
				m_fLowFrameDetectedTime = Time.realtimeSinceStartup;

				// 2초 간격으로 2회 이상 프레임 저하 체크.
				if(deltaTime < 2.0f)
				{
					s_bLowFrameDetected = true;
					onLowFrameDetected.Call();
				}
			}
		}

		private void OnGUI()
		{
			if (m_isShowFrameRate)
			{
				if (m_fFrameRateDisplay == null)
				{
					m_fFrameRateDisplay = new FrameRateDisplayOption();
				}

				// While the average is still 0, this division yields infinity.
				float fps = 1.0f / m_fDeltaTime;
				m_fFrameRateDisplay.DisplayFps(fps);
			}
		}
	}
}
