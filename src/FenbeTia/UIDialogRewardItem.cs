/*
 * Fills one reward row in a dialog from a currency amount, an equipment item, or a unit card with
 * a count. Each Initialize overload first calls SetMode to choose which of the two child layouts
 * is visible. It then writes only the UI references that are assigned and skips any that are null.
 * The maker class produces these rows as children.
 */
namespace FenbeTia
{
	using ObvaTro;
	using UnityEngine;
	using UnityEngine.UI;

	public class UIDialogRewardItem : MonoBehaviour
	{
		[SerializeField]
		private UICurrencyAmount m_uiCurrency = null;
		[SerializeField]
		private UIItemIcon m_uiItemIcon = null;

		[SerializeField]
		private GameObject m_objNormalMode = null;
		[SerializeField]
		private GameObject m_objCardMode = null;
		[SerializeField]
		private Image m_imgUnitCard = null;		

		[SerializeField]
		private Text m_txtItemName = null;

		public void Initialize(CurrencyAmount argCurrencyAmount)
		{
			SetMode(false);

			// Currency rows show no name text, so any name left from an earlier item in this row
			// is cleared.
			if(m_txtItemName != null) m_txtItemName.ClearText();
			if (m_uiCurrency != null) m_uiCurrency.SetAmount(argCurrencyAmount);
		}
		public void Initialize(EquipItemData argEquipItemData)
		{
			SetMode(false);

			// A null item still updates the icon and sets the name text to an empty string.
			string szItemName = string.Empty;

			if (argEquipItemData != null)
			{
				szItemName = argEquipItemData.itemName;
			}
			if (m_uiItemIcon != null)
			{
				m_uiItemIcon.SetEquipItem(argEquipItemData);
			}
			if (m_txtItemName != null)
			{
				m_txtItemName.SetLocalizedText(szItemName);
			}
		}
		/// <summary>
		/// Card mode uses the unit card's icon name as a sprite key in the passive-skill icon
		/// category. A null card loads with an empty key. The count goes to the same currency
		/// widget that the currency overload uses.
		/// </summary>
		public void Initialize(NArtifact argUnitCard, int argAmount)
		{
			SetMode(true);

			string szIcon = string.Empty;

			if (argUnitCard != null)
			{
				szIcon = argUnitCard.icon;
			}
			if (m_imgUnitCard != null)
			{
				m_imgUnitCard.sprite = NResourceManager.LoadSprite(ResourceCategoryType.IconPassiveSkill, szIcon);
			}
			if (m_uiCurrency != null)
			{
				m_uiCurrency.SetAmount(argAmount);
			}
		}

		/// <summary>
		/// The two layout objects are always set to opposite states, so normal mode hides the card
		/// layout and card mode hides the normal one.
		/// </summary>
		private void SetMode(bool argCardMode)
		{
			m_objNormalMode.SafeSetActive(!argCardMode);
			m_objCardMode.SafeSetActive(argCardMode);
		}
	}

	public class UIDialogRewardItemMaker : ChildMakerBehaviour<UIDialogRewardItem>
	{
	}
}
