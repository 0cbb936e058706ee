/*
 * Global message popup that shows a title and a message. RequestOpen packs the two strings into
 * Info and goes through the static open request of UIPopupGlobal, which reaches the live
 * instance's Open override. That override opens the popup first, then sets both texts through
 * SetLocalizedText and skips any Text that is not assigned. Start closes the popup silently so it
 * begins hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace ObvaTro
{
	public class UIPopupOk : UIPopupGlobal<UIPopupOk, UIPopupOk.Info>
	{
		public struct Info
		{
			private	string	m_szTitle;
			private	string	m_szMessage;

			public	Info(string argTitle, string argMessage)
			{
				m_szTitle		= argTitle;
				m_szMessage		= argMessage;
			}

			public	string	title
			{
				get
				{
					return m_szTitle;
				}
			}

			public	string	message
			{
				get
				{
					return m_szMessage;
				}
			}
		}

		[SerializeField]
		protected Text		m_txtTitle;

		[SerializeField]
		protected Text		m_txtMessage;

		public static UIPopupOk		RequestOpen(string argTitle, string argMessage, EventEx.On argClickClose = null)
		{
			return RequestOpen(new Info(argTitle, argMessage), argClickClose);
		}

		public override UIPopupOk	Open(Info argInfo, EventEx.On onClose = null)
		{
			base.Open(argInfo, onClose);

			if (m_txtTitle != null)		m_txtTitle.SetLocalizedText(argInfo.title);
			if (m_txtMessage != null)	m_txtMessage.SetLocalizedText(argInfo.message);

			return this;
		}

		protected virtual void Start()
		{
			CloseSilently();
		}
	}
}
