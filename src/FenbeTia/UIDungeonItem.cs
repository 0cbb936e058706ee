/*
 * One dungeon entry: its name and icon, a marker for each day it opens, and a lock when today is
 * not an open day. Clicking opens the ready popup with the stored ID.
 */
using System;
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
	public class UIDungeonItem : MonoBehaviour
	{
		[SerializeField] Text	m_txtDungeonName = null;
		[SerializeField] Image	m_imgIcon = null;
		[SerializeField] GameObject[]	m_objActiveDays = null;
		[SerializeField] GameObject m_objLock = null;

		int m_iDungeonListID;

		public void Initialize(NDungeonListData argDungeonListData)
		{
			if(argDungeonListData == null) return;
			m_iDungeonListID = argDungeonListData.Id;

			if(m_txtDungeonName != null) m_txtDungeonName.SetLocalizedText(argDungeonListData.dungeonName);

			if(m_imgIcon != null)
			{
				Sprite iconSprite = NResourceManager.LoadSprite(ResourceCategoryType.IconCommon, argDungeonListData.iconPath);
				// A missing sprite leaves the image's current sprite in place.
				if(iconSprite != null) m_imgIcon.sprite = iconSprite;
			}

			if(m_objActiveDays != null)
			{
				for(int i = 0, count = m_objActiveDays.Length; i < count; ++i)
				{
					// Marker i corresponds to day number i + 1 in openDays, so the first marker
					// checks for 1.
					m_objActiveDays[i].SafeSetActive(argDungeonListData.openDays.SafeContains(i + 1));
				}
			}

			// Uses the local clock's day of week.
			bool isOpenDay = argDungeonListData.IsOpenDay(TimeManager.LocalNow.DayOfWeek);
			m_objLock.SafeSetActive(!isOpenDay);
		}

		public void OnClickEnter()
		{
			UIDungeonReady.RequestOpen(m_iDungeonListID);
		}
	}
}
