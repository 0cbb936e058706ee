using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
	/// <summary>
	/// Switches the CanvasScaler match between width and height so the reference layout fits the
	/// screen's aspect ratio.
	/// </summary>
	[RequireComponent(typeof(CanvasScaler))]
	public class UICanvasScaler : MonoBehaviour
	{
		/// <summary>
		/// Static and shared by every instance, so when several scalers exist the last one to run
		/// Awake sets the values.
		/// </summary>
		static Vector2 s_referenceResolution = Vector2.zero;
		static float s_fReferenceAspectRatio = 1f;

		/// <summary>
		/// Gets the aspect ratio of the reference resolution.
		/// </summary>
		public static float GetReferenceAspectRatio()
		{
			// Aspect ratios here are height divided by width. The reverse helpers use width
			// divided by height.
			return UICanvasScaler.GetAspectRatio(s_referenceResolution);
		}

		/// <summary>
		/// Gets the reverse aspect ratio of the reference resolution.
		/// </summary>
		public static float GetReferenceReverseAspectRatio()
		{
			return UICanvasScaler.GetReverseAspectRatio(s_referenceResolution);
		}

		/// <summary>
		/// Aspect ratio calculator.
		/// </summary>
		public static float GetAspectRatioMultiplier()
		{
			Vector2 resoultion = UIEventManager.resolution;
			// A screen wider than the reference scales by height. Example: reference 720x1280 on
			// 1920x1080 gives 1280 / 1080 = 1.185.
			if (s_fReferenceAspectRatio > UICanvasScaler.GetAspectRatio(resoultion))
			{
				return s_referenceResolution.y / resoultion.y;
			}
			return s_referenceResolution.x / resoultion.x;
		}

		/// <summary>
		/// Gets the aspect ratio of the given resolution.
		/// </summary>
		public static float GetAspectRatio(Vector2 argResolution)
		{
			return argResolution.y / argResolution.x;
		}

		/// <summary>
		/// Gets the reverse aspect ratio of the given resolution.
		/// </summary>
		public static float GetReverseAspectRatio(Vector2 argResolution)
		{
			return argResolution.x / argResolution.y;
		}


		#region Script properties
		/// <summary>
		/// The canvas scaler of the UI.
		/// </summary>
		private CanvasScaler m_canvasScaler;
		#endregion

		/// <summary>
		/// Screen resolution event.
		/// </summary>
		void OnScreenResolution(Vector2 argResolution)
		{
			if (m_canvasScaler == null)
			{
				return;
			}

			float tmpMethod = m_canvasScaler.matchWidthOrHeight;
			float newMethod = 0f;

			// 1 matches height and 0 matches width. A relatively wider screen matches height, so
			// the full reference height stays on screen.
			if (s_fReferenceAspectRatio > GetAspectRatio(argResolution))
			{
				newMethod = 1f;
			}

			if (tmpMethod == newMethod)
			{
				return;
			}
			m_canvasScaler.matchWidthOrHeight = newMethod;
		}

		/// <summary>
		/// Deinitialize.
		/// </summary>
		void OnDestroy()
		{
			UIEventManager.onScreenResolution.DelObserver(OnScreenResolution);
		}
		/// <summary>
		/// Initialize.
		/// </summary>
		void Awake()
		{
			// Read in Awake so the static ratio is set before Start subscribes and receives the
			// first resolution.
			m_canvasScaler = GetComponent<CanvasScaler>();
			if (m_canvasScaler != null)
			{
				s_referenceResolution = m_canvasScaler.referenceResolution;
				s_fReferenceAspectRatio = UICanvasScaler.GetAspectRatio(s_referenceResolution);
			}
		}
		/// <summary>
		/// Initialize.
		/// </summary>
		void Start()
		{
			UIEventManager.onScreenResolution.AddObserver(OnScreenResolution, true);
		}
	}
}
