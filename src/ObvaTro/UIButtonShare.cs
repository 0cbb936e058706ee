/*
 * Holds share text, subject, chooser title and per-store URLs, and in Start makes the Button on
 * the same object call OnClickShare. A click writes a log line tagged with m_szLogValue.
 */
using UnityEngine;
using UnityEngine.UI;


namespace ObvaTro
{
	[RequireComponent(typeof(Button))]
	public class UIButtonShare : MonoBehaviour
	{
		// PUBLIC: MEMBER_VARIABLES
		//-------------------------------------------------------
		[SerializeField]
		string m_szShareUrlAndroid = string.Empty;
		[SerializeField]
		string m_szShareUrlOneStore = string.Empty;
		[SerializeField]
		string m_szShareUrlIPhone = string.Empty;
		[SerializeField]
		string m_szShareText = string.Empty;
		[SerializeField]
		string m_szShareSubject = string.Empty;
		[SerializeField]
		string m_szChooserTitle = string.Empty;
		[SerializeField]
		string m_szLogValue = string.Empty;

		const string EventShareApp = "ShareApp";
		const string ParameterShareType = "ShareType";
		const string ParameterButtonName = "ButtonName";

		/// <summary>
		/// Returns the Android URL whatever the platform.
		/// </summary>
		string shareUrl
		{
			get
			{
				return this.m_szShareUrlAndroid;
			}
		}

		// PUBLIC: METHODS
		//-------------------------------------------------------
		public void		Initialize(string szText, string szSubject, string szTitle, string szShareUrl)
		{
			this.m_szShareText = szText;
			this.m_szShareSubject = szSubject;
			this.m_szChooserTitle = szTitle;
			// All three store URLs get the same value, replacing what was set in the inspector.
			this.m_szShareUrlAndroid = szShareUrl;
			this.m_szShareUrlOneStore = szShareUrl;
			this.m_szShareUrlIPhone = szShareUrl;
		}

		public void		OnClickShare()
		{
			this.LogShareApp();
		}

		//-------------------------------------------------------
		protected virtual void	Start()
		{
			Button button = this.GetComponent<Button>();
			if (button != null)
			{
				// RemoveAllListeners clears only listeners added from script, so exactly one
				// scripted click handler remains. Start is virtual, so subclasses can extend this
				// setup.
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(this.OnClickShare);
			}
		}

		//-------------------------------------------------------
		void	LogShareApp()
		{
			DebugEmpty.LogFormat("UIButtonShare({0}).LogShareApp()", this.m_szLogValue);
		}
	}
}
