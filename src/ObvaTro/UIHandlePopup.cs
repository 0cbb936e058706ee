/*
 * Serializable holder for a popup's title and message Text fields. InitUIHandle sets both as
 * localized text, ClearUIHandle empties them, and any unassigned field is skipped.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ObvaTro
{
	[Serializable]
	public struct UIHandlePopup
	{
		[SerializeField]
		private Text m_txtTitle;
		[SerializeField]
		private Text m_txtMessage;

		public void InitUIHandle(string szTitle, string szMessage)
		{
			if (m_txtTitle != null)
			{
				TextEx.SetLocalizedText(m_txtTitle, szTitle);
			}

			if (m_txtMessage != null)
			{
				TextEx.SetLocalizedText(m_txtMessage, szMessage);
			}
		}
		public void ClearUIHandle()
		{
			if (m_txtTitle != null)
			{
				TextEx.ClearText(m_txtTitle);
			}

			if (m_txtMessage != null)
			{
				TextEx.ClearText(m_txtMessage);
			}
		}
	}
}
