/*
 * Draws an equipment slot. With an item it shows the rune icon and a grade border; with no item it
 * shows only the background for the slot's equip type.
 */
using UnityEngine;

using UnityEngine.UI;


namespace FenbeTia
{
	public class UIItemIcon : MonoBehaviour
	{
		#region Defines
		[SerializeField]
		private Image m_imgEquipType;

		[SerializeField]
		private Image m_imgIcon;

		[SerializeField]
		private Image m_imgBorder;

		[SerializeField]
		private bool m_bUserBorderColor;
		#endregion // Defines

		#region Methods
		public void SetEquipItem(EquipItemData argItemData, EQUIP_TYPE argEquipType = EQUIP_TYPE.NONE)
		{
			bool bShowIcon = false;
			Sprite sprEquipTypeBg = null;
			Sprite sprIcon = null;
			Sprite sprItemGradeBorder = null;
			Color clrItemGradeBorder = Color.white;
			if (argItemData != null)
			{
				bShowIcon = true;
				sprIcon = NResourceManager.LoadSprite(ResourceCategoryType.IconRune, argItemData.iconPath);
				if (m_bUserBorderColor == true)
				{
					clrItemGradeBorder = NSpriteSettings.GetGradeBorderColor(argItemData.grade);
				}
				else
				{
					sprItemGradeBorder = NSpriteSettings.GetGradeBorder(argItemData.grade);
				}
			}
			else
			{
				sprEquipTypeBg = NSpriteSettings.GetEquipTypeBg(argEquipType);
			}

			if (m_imgEquipType != null)
			{
				// The background sprite is always null when an item is given, which hides the type
				// image.
				if (sprEquipTypeBg != null)
				{
					m_imgEquipType.sprite = sprEquipTypeBg;
					m_imgEquipType.enabled = true;
				}
				else
				{
					m_imgEquipType.enabled = false;
				}
			}

			if (m_imgIcon != null)
			{
				m_imgIcon.sprite = sprIcon;
				m_imgIcon.enabled = bShowIcon;
			}

			if (m_imgBorder != null)
			{
				m_imgBorder.enabled = bShowIcon;
				if (bShowIcon == true)
				{
					// m_bUserBorderColor chooses between tinting the border with the grade colour
					// and swapping its sprite. Only one of the two changes, so the other keeps
					// whatever it already held.
					if (m_bUserBorderColor == true)
					{
						m_imgBorder.color = clrItemGradeBorder;
					}
					else
					{
						m_imgBorder.sprite = sprItemGradeBorder;
					}
				}
			}
		}

		#endregion // Methods
	}
}
