/*
 * Keeps a set of RectTransforms inside the device's safe area by turning its pixel rectangle into
 * normalized anchors and then trimming an optional per-orientation border. Start subscribes to the
 * orientation and resolution events of UIEventManager, and OnDestroy removes both subscriptions.
 * Either event leads into ApplySafeArea(orientation). That method reads the cutout, skips the work
 * when the rectangle equals the one last applied, and otherwise runs ApplyBorder and then writes
 * the anchors. Subclasses can override ApplySafeArea and ApplyBorder to change either stage.
 */
using UnityEngine;
using UnityEngine.UI;
using Syleto.Obnenor;
using ObvaTro.EncryptType;
using ObvaTro.ObservableType;

namespace ObvaTro
{
	[RequireComponent(typeof(RectTransform))]
	public class UICanvasSafeArea : MonoBehaviour
	{
		/// <summary>
		/// Targets whose anchorMin and anchorMax are overwritten. Null entries are skipped.
		/// </summary>
		[SerializeField]
		private RectTransform[] m_arrRectTransforms;
		/// <summary>
		/// When true, both border rects are read as pixels and divided by the current screen size
		/// before use. When false, they are read as anchor fractions.
		/// </summary>
		[SerializeField]
		protected bool m_bPixel = false;
		/// <summary>
		/// Border used only for ScreenOrientation.Portrait. xMin and yMin inset the lower-left
		/// corner, while width and height are subtracted from anchorMax and so act as right and top
		/// insets.
		/// </summary>
		[SerializeField]
		protected Rect m_borderPortrait = new Rect(0, 0, 0, 0);
		[SerializeField]
		protected Rect m_borderLandscape = new Rect(0, 0, 0, 0);

		/// <summary>
		/// Last safe area applied. It starts at Rect.zero, so the first call applies unless the
		/// cutout itself is zero.
		/// </summary>
		private Rect m_currentSafeArea = Rect.zero;

		#region Property: (Read only) anchor
		protected Rect anchorPortrait
		{
			get
			{
				if (m_bPixel)
				{
					return PixelToAnchor(m_borderPortrait);
				}
				return m_borderPortrait;
			}
		}
		protected Rect anchorLandscape
		{
			get
			{
				if (m_bPixel)
				{
					return PixelToAnchor(m_borderLandscape);
				}
				return m_borderLandscape;
			}
		}
		#endregion

		/// <summary>
		/// Change pixel to anchor.
		/// </summary>
		private static Rect PixelToAnchor(Rect argRectPixel)
		{
			// Example on a 1080x2340 screen: a pixel border (0, 100, 0, 120) becomes (0, 0.0427,
			// 0, 0.0513).
			return new Rect(
				argRectPixel.x / UnityEngine.Screen.width,
				argRectPixel.y / UnityEngine.Screen.height,
				argRectPixel.width / UnityEngine.Screen.width,
				argRectPixel.height / UnityEngine.Screen.height);
		}

		/// <summary>
		/// Pixel rectangle of the safe area adjusted for notches, speaker grille, sensor housing, etc.
		/// </summary>
		public static Rect GetSafeArea()
		{
			return ObnenorSDKManager.GetCutout(true, true);
		}

		/// <summary>
		/// Change anchor of the rect transforms by safe area.
		/// </summary>
		public virtual void ApplySafeArea(ScreenOrientation orientation)
		{
			// Pixel rectangle taken from the SDK cutout, in the same units as Screen.width and
			// Screen.height.
			Rect safeArea = GetSafeArea();
			// When the safe area has not changed, the call returns here. An orientation change
			// alone therefore re-applies no border.
			if (m_currentSafeArea == safeArea)
			{
				return;
			}
			m_currentSafeArea = safeArea;

			Vector2 resolution = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
			DebugEmpty.LogFormat("ApplySafeArea() : Screen.safeArea = {0}", m_currentSafeArea);

			Vector2 anchorMin;
			// Example: at 1080x2340 with a safe area of (0, 100, 1080, 2140), anchorMin is (0,
			// 0.0427) and anchorMax is (1, (100+2140)/2340 ≈ 0.957).
			anchorMin.x = m_currentSafeArea.x / resolution.x;
			anchorMin.y = m_currentSafeArea.y / resolution.y;

			Vector2 anchorMax;
			anchorMax.x = (m_currentSafeArea.x + m_currentSafeArea.width) / resolution.x;
			anchorMax.y = (m_currentSafeArea.y + m_currentSafeArea.height) / resolution.y;
			
			// The border must be applied after the pixel-to-anchor step because it works in anchor
			// space.
			ApplyBorder(orientation, ref anchorMin, ref anchorMax);
			ApplySafeArea(anchorMin, anchorMax);
		}

		/// <summary>
		/// Change anchor of the rect transforms by safe area.
		/// </summary>
		protected void ApplySafeArea(Vector2 anchorMin, Vector2 anchorMax)
		{
			DebugEmpty.LogFormat("ApplySafeArea(anchorMin = {0}, anchorMax = {1})", anchorMin, anchorMax);

			if (m_arrRectTransforms != null)
			{
				for (int i = 0; i < m_arrRectTransforms.Length; ++i)
				{
					if (m_arrRectTransforms[i] == null)
					{
						continue;
					}
					m_arrRectTransforms[i].anchorMin = anchorMin;
					m_arrRectTransforms[i].anchorMax = anchorMax;
				}
			}
		}

		/// <summary>
		/// Add extra border when apply safe area.
		/// </summary>
		protected virtual void ApplyBorder(ScreenOrientation orientation, ref Vector2 anchorMin, ref Vector2 anchorMax)
		{
			Rect rectBorder = Rect.zero;
			// Only the two normalized values that UIEventManager produces get a border. Any other
			// orientation value leaves the anchors as computed.
			if (orientation == ScreenOrientation.Portrait)
			{
				rectBorder = anchorPortrait;
			}
			else if (orientation == ScreenOrientation.Landscape)
			{
				rectBorder = anchorLandscape;
			}

			if (rectBorder != Rect.zero)
			{
				anchorMin.x += rectBorder.xMin;
				anchorMin.y += rectBorder.yMin;
				anchorMax.x -= rectBorder.width;
				anchorMax.y -= rectBorder.height;
			}
		}

		/// <summary>
		/// Screen orientation event.
		/// </summary>
		void OnScreenOrientation(ScreenOrientation orientation)
		{
			ApplySafeArea(orientation);
		}
		/// <summary>
		/// Screen resolution event.
		/// </summary>
		void OnScreenResolution(Vector2 resolution)
		{
			// The resolution event carries no orientation, so the current one is read from
			// UIEventManager.
			ApplySafeArea(UIEventManager.orientation);
		}

		/// <summary>
		/// Deinitialize.
		/// </summary>
		protected virtual void OnDestroy()
		{
			UIEventManager.onScreenOrientation.DelObserver(OnScreenOrientation);
			UIEventManager.onScreenResolution.DelObserver(OnScreenResolution);
		}
		/// <summary>
		/// Initialize.
		/// </summary>
		protected virtual void Start()
		{
			UIEventManager.onScreenOrientation.AddObserver(OnScreenOrientation, true);
			UIEventManager.onScreenResolution.AddObserver(OnScreenResolution, false);
		}
	}
}
