using UnityEngine;
using UnityEngine.UI;
using ObvaTro.EncryptType;
using ObvaTro.ObservableType;

namespace ObvaTro
{
	/// <summary>
	/// Safe-area variant whose border reserves room for an ad banner. The border is dropped once
	/// the banner is removed by purchase.
	/// </summary>
	public class UICanvasSafeBannerArea : UICanvasSafeArea
	{
		[SerializeField]
		private bool m_bUseBorderOnly = false;

		/// <summary>
		/// The last applied anchorMin.
		/// </summary>
		Vector2 m_anchorAppliedMin = Vector2.zero;
		/// <summary>
		/// The last applied anchorMax.
		/// </summary>
		Vector2 m_anchorAppliedMax = Vector2.zero;
		/// <summary>
		/// The rectangle of the applied banner border.
		/// </summary>
		Rect m_borderApplied = Rect.zero;

		/// <summary>
		/// Change anchor of the rect transforms by safe area.
		/// </summary>
		public override void ApplySafeArea(ScreenOrientation orientation)
		{
			// Border-only mode ignores the device safe area and insets the full canvas (0..1) by
			// the banner border alone.
			if (m_bUseBorderOnly)
			{
				Vector2 anchorMin = Vector2.zero;
				Vector2 anchorMax = Vector3.one;
				ApplyBorder(orientation, ref anchorMin, ref anchorMax);
				ApplySafeArea(anchorMin, anchorMax);
			}
			else
			{
				base.ApplySafeArea(orientation);
			}
		}

		/// <summary>
		/// Add extra border when apply safe area.
		/// </summary>
		protected override void ApplyBorder(ScreenOrientation orientation, ref Vector2 anchorMin, ref Vector2 anchorMax)
		{
			m_borderApplied = Rect.zero;

			// While the banner is removed, m_borderApplied stays zero, so RestoreBorder has
			// nothing to undo.
			if (IAPManager.isBannerRemoved == false)
			{
				if (orientation == ScreenOrientation.Portrait)
				{
					m_borderApplied = anchorPortrait;
				}
				else if (orientation == ScreenOrientation.Landscape)
				{
					m_borderApplied = anchorLandscape;
				}

				if (m_borderApplied != Rect.zero)
				{
					anchorMin.x += m_borderApplied.xMin;
					anchorMin.y += m_borderApplied.yMin;
					anchorMax.x -= m_borderApplied.width;
					anchorMax.y -= m_borderApplied.height;
				}
			}

			// Kept so RestoreBorder can take the border back out without recomputing the safe
			// area.
			m_anchorAppliedMin = anchorMin;
			m_anchorAppliedMax = anchorMax;
		}

		/// <summary>
		/// Restore the body area unapplied banner.
		/// </summary>
		void RestoreBorder()
		{
			// Exactly reverses the inset from ApplyBorder, giving the anchors as they would be
			// without the banner.
			if (m_borderApplied != Rect.zero)
			{
				m_anchorAppliedMin.x -= m_borderApplied.xMin;
				m_anchorAppliedMin.y -= m_borderApplied.yMin;
				m_anchorAppliedMax.x += m_borderApplied.width;
				m_anchorAppliedMax.y += m_borderApplied.height;
			}
			m_borderApplied = Rect.zero;
			ApplySafeArea(m_anchorAppliedMin, m_anchorAppliedMax);
		}

		#region Banner Event
		/// <summary>
		/// Banner remove event.
		/// </summary>
		void OnBannerRemoved(ObEncBool bRemoved)
		{
			// Only a removal is handled. A false value leaves the current border in place.
			if (bRemoved)
			{
				RestoreBorder();
			}
		}
		#endregion

		#region Unity Event
		/// <summary>
		/// Deinitialize.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			IAPManager.isBannerRemoved.DelObserver(OnBannerRemoved);
		}
		/// <summary>
		/// Initialize.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			IAPManager.isBannerRemoved.AddObserver(OnBannerRemoved, false);
		}
		#endregion
	}
}
