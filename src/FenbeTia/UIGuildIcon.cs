/*
 * Shows one guild emblem by number and reports that number through a click callback. The create
 * preview, the emblem grid, list rows and the member view all use it.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;
using Syleto.Obnenor;

namespace FenbeTia
{
	public class UIGuildIcon : MonoBehaviour
	{
		[SerializeField] private Image m_imgIcon;

		private int m_iIconNo;

		private EventEx.Type<int> m_onCallback = new EventEx.Type<int>();

		public void SetIcon(int argIconNo)
		{
			// The number is stored before the image check, so a click still reports it when no
			// image is assigned.
			this.m_iIconNo = argIconNo;
			if (m_imgIcon == null)
				return;
			m_imgIcon.sprite = NResourceManager.LoadSprite(ResourceCategoryType.IconGuild, "Guild_" + argIconNo);
		}

		public void SetClickCallback(EventEx.On<int> argOnClick)
		{
			m_onCallback.Set(argOnClick);
		}

		public void OnClickIcon()
		{
			m_onCallback.Call(m_iIconNo);
		}
	}
}
