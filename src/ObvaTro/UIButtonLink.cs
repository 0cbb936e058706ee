/*
 * Opens a store link when the Button on the same object is clicked. Start sets the title text and
 * adds OnClickLink to that Button's click event, and a click opens the URL returned by
 * urlCurrentPlatform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
	[RequireComponent(typeof(Button))]
	public class UIButtonLink : MonoBehaviour
	{
		[SerializeField]
		Text m_txtTitle;
		[SerializeField]
		string urlLinkGlobal = string.Empty;
		[SerializeField]
		string urlLinkAndroid = @"https://play.google.com/store/apps/developer?id=SYLETO";
		[SerializeField]
		string urlLinkOneStore = @"onestore://common/search/SYLETO";
		[SerializeField]
		string urlLinkIOS = string.Empty;

		// PROPERTIES
		//-------------------------------------------------------
		public string urlCurrentPlatform
		{
			get
			{
				// Starts from the global link and replaces it with the Android link whenever that
				// is non-empty, so the global link is used only when the Android field is null or
				// empty.
				string url = this.urlLinkGlobal;
				if (!string.IsNullOrEmpty(this.urlLinkAndroid))
				{
					url = this.urlLinkAndroid;
				}

				return (url);
			}
		}

		// RUNTIME_METHODS
		//-------------------------------------------------------
		public void OnClickLink()
		{
			Application.OpenURL(this.urlCurrentPlatform);
		}

		void Start()
		{
			if (this.m_txtTitle != null)
			{
				string szText = "구글 플레이";
				m_txtTitle.SetLocalizedText(szText);
			}

			Button btnClick = this.GetComponent<Button>();
			if (btnClick != null)
			{
				btnClick.onClick.AddListener(this.OnClickLink);
			}
		}
	}
}
