/*
 * A popup that shows a URL in a native web view laid over the screen. The web view is created on
 * the first Open, placed by margins scaled from a reference resolution, and reused for later URLs.
 * Every close path and OnDestroy destroy it, and Start closes the popup silently so it begins
 * hidden.
 */
using ObvaTro;

using static ObvaTro.EventEx;




using UnityEngine;

using UnityEngine.Events;

using UnityEngine.UI;


namespace FenbeTia
{
	public class UINoticeWeb : UIPopupGlobal<UINoticeWeb, string>
	{
		#region UnityObject
		[SerializeField]
		private RectOffset m_margin;

		#endregion // UnityObject

		#region Fields
		[SerializeField]
		private string m_szUrl = string.Empty;

		[SerializeField]
		private Vector2 m_referenceResolution = Vector2.zero;

		WebViewObject m_WebviewObject;
		#endregion // Fields

		#region Methods
		/// <summary>
		/// Scales design-time margins to the current screen. A left margin of 40 at reference width
		/// 720 on a 1080-pixel-wide screen gives 1080 × 40 / 720 = 60.
		/// </summary>
		private RectOffset GetRefMargin(RectOffset argMargin, Vector2 argRefResolution)
		{
			return new RectOffset(
				(int)(Screen.width * argMargin.left / argRefResolution.x),
				(int)(Screen.width * argMargin.right / argRefResolution.x),
				(int)(Screen.height * argMargin.top / argRefResolution.y),
				(int)(Screen.height * argMargin.bottom / argRefResolution.y)
				);
		}

		void CreateWebveiw(string argUrl)
		{
			// Only the first call creates and positions the web view; later calls just load the
			// new URL.
			if (m_WebviewObject == null)
			{
				m_WebviewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
				m_WebviewObject.Init(
				(msg) =>
				{
					DebugEmpty.Log(string.Format("CallFromJS[{0}]", msg));
				},
				false,
				string.Empty,
				null,
				null,
				null,
				false);

				RectOffset refMargin = GetRefMargin(m_margin, m_referenceResolution);
				m_WebviewObject.SetMargins(refMargin.left, refMargin.top, refMargin.right, refMargin.bottom);
				m_WebviewObject.SetVisibility(true);
			}

			m_WebviewObject.LoadURL(argUrl);
		}

		void DestroyWebview()
		{
			if (m_WebviewObject != null)
			{
				Destroy(m_WebviewObject);
				m_WebviewObject = null;
			}
		}

		public override UINoticeWeb Open(string argInfo, On onClose = null)
		{
			CreateWebveiw(argInfo);
			return base.Open(argInfo, onClose);
		}

		public override void Close()
		{
			base.Close();

			DestroyWebview();
		}

		public override void CloseSilently()
		{
			base.CloseSilently();

			DestroyWebview();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			DestroyWebview();
		}


		void Start()
		{
			CloseSilently();
		}
		#endregion // Methods
	}
}
