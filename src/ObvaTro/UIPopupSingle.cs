/*
 * One-button popup built on the named registry of UIPopup. CreatePopup gets or creates the
 * instance by name, then fills the title and message through the popup handle and the button label
 * and click handler through UIHandleButton. Clicking OK closes the popup, which clears both
 * handles and removes the button listeners, and then runs the caller's callback. The shorter
 * overload uses "OK" as the button text.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace ObvaTro
{
	[System.Serializable]
	public struct UIHandleButton
	{
		[SerializeField]
		private Text	m_txtButton;

		[SerializeField]
		private Button	m_btnOK;

		public void InitUIHandle(string szButton, UnityEngine.Events.UnityAction callback)
		{
			if (m_txtButton != null)
			{
				m_txtButton.SetLocalizedText(szButton);
			}
			if (m_btnOK != null)
			{
				// AddListener appends, so listeners build up unless cleared; ClearUIHandle removes
				// them on each close.
				m_btnOK.onClick.AddListener(callback);
			}
		}

		public void ClearUIHandle()
		{
			if (m_txtButton != null)
			{
				m_txtButton.ClearText();
			}
			if (m_btnOK != null)
			{
				m_btnOK.onClick.RemoveAllListeners();
			}
		}
	}

	public class UIPopupSingle : UIPopup
	{
		[SerializeField]
		private UIHandleButton m_uiButton;

		public static UIPopupSingle CreatePopup(GameObject prefab, Transform parent, string popupName, string title, string message, EventEx.On onClickOk)
		{
			// Passes "OK" as the button text to the full overload.
			return CreatePopup(prefab, parent, popupName, title, message, "OK", onClickOk);
		}

		public static UIPopupSingle CreatePopup(GameObject prefab, Transform parent, string popupName, string title, string message, string btnOkText, EventEx.On onClickOk)
		{
			UIPopupSingle	obj	= InitPopup<UIPopupSingle>(prefab, popupName, parent);
			if (obj != null)
			{
				obj.InitPopupSingle(title, message, btnOkText, onClickOk);
			}
			return obj;
		}

		public void InitPopupSingle(string szTitle, string szMessage, string szButton, EventEx.On callback)
		{
			m_uiPopup.InitUIHandle(szTitle, szMessage);
			m_uiButton.InitUIHandle(szButton, () => { OnClickOK(callback); });
		}

		private void OnClickOK(EventEx.On onClickOk)
		{
			EventEx.On	closeCallback	= onClickOk;
			// Closing comes before the callback, so a callback that sets this popup up again keeps
			// its new listeners instead of losing them to Clear.
			ClosePopup();

			if (closeCallback != null)
			{
				closeCallback();
			}
		}

		protected override void Clear()
		{
			base.Clear();
			m_uiButton.ClearUIHandle();
		}
	}
}
