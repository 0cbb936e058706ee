/*
 * Shows a unit card's icon, loaded from the passive skill icon category, and its name; a null card
 * clears the name, and the current sprite is kept whenever no icon loads.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
	public class UIOpenChestSlotCard : MonoBehaviour
	{
		[SerializeField] private Image m_imgIcon;
		[SerializeField] private Text m_txtName;

		public void SetUnitCard(NArtifact argUnitCard)
		{
			var icon = default(Sprite);
			var name = string.Empty;
			if(argUnitCard != null)
			{
				icon = NResourceManager.LoadSprite(ResourceCategoryType.IconPassiveSkill, argUnitCard.icon);
				name = argUnitCard.name;
			}
			if(m_imgIcon != null && icon != null)
			{
				m_imgIcon.sprite = icon;
			}
			if(m_txtName != null)
			{
				m_txtName.text = name;
			}
		}
	}
}
