/*
 * Publishes screen orientation, screen resolution, the UI camera and the Escape/Back key through
 * static events and properties that other UI scripts read and observe. The values are refreshed
 * whenever this canvas's RectTransform changes size. Start also forces one refresh after it sets
 * full-screen mode.
 */
using UnityEngine;
using static ObvaTro.EventEx;

namespace ObvaTro
{
	[RequireComponent(typeof(Canvas))]
	[RequireComponent(typeof(RectTransform))]
	public class UIEventManager : MonoBehaviour
	{
		static Camera s_uiCamera = null;

		[SerializeField]
		private bool m_bFullScreen = true;

		#region Property: (Read only) orientation, resolution
		/// <summary>
		/// The current orientation event.
		/// </summary>
		public static EventEx.Value<ScreenOrientation> onScreenOrientation;
		public static ScreenOrientation orientation
		{
			get
			{
				// Reads the last value stored in the event. It holds a meaningful value only after
				// Awake has run on an instance.
				return onScreenOrientation.value;
			}
		}

		/// <summary>
		/// The current resolution event.
		/// </summary>
		public static EventEx.Value<Vector2> onScreenResolution;
		public static Vector2 resolution
		{
			get
			{
				return onScreenResolution.value;
			}
		}
		#endregion


		/// <summary>
		/// The callback of the ESC or Back button.
		/// </summary>
		public static EventEx.Type onInputEscape;

		void OnRectTransformDimensionsChange()
		{
			// Left and right landscape both collapse to Landscape, and upside-down collapses to
			// Portrait. Observers such as the safe-area code compare against only those two
			// values.
			ScreenOrientation tmpOrientation = Screen.orientation;
			if (tmpOrientation == ScreenOrientation.LandscapeLeft || tmpOrientation == ScreenOrientation.LandscapeRight)
			{
				tmpOrientation = ScreenOrientation.Landscape;
			}
			else if (tmpOrientation == ScreenOrientation.PortraitUpsideDown)
			{
				tmpOrientation = ScreenOrientation.Portrait;
			}

			onScreenOrientation.value = tmpOrientation;
			onScreenResolution.value = new Vector2(Screen.width, Screen.height);
		}

		/// <summary>
		/// Initialize.
		/// </summary>
		void Awake()
		{
			onScreenOrientation.value = Screen.orientation;
			// Takes the camera from the Canvas required on this object. It stays null if the
			// Canvas has no world camera.
			s_uiCamera = GetComponent<Canvas>().worldCamera;
		}
		/// <summary>
		/// Initialize.
		/// </summary>
		void Start()
		{
			Screen.fullScreen = this.m_bFullScreen;
			// Publishes the initial orientation and resolution once, without waiting for a resize
			// callback.
			OnRectTransformDimensionsChange();
		}

		void Update()
		{
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				// Focused UIFocusObjects handle Escape first. The global onInputEscape fires only
				// when none of them handled it.
				if (UIFocusObject.ProcessEscapeObjects() == false)
				{
					onInputEscape.Call();
				}
			}
		}

		#region Property: (Read only) uiCamera
		public static Camera uiCamera
		{
			get
			{
				return s_uiCamera;
			}
		}
		#endregion
	}
}
