/*
 * One inventory row: shows an equipment icon, an upgrade label and option text, and reports clicks
 * by unique ID to the callback given at Initialize. One overload binds a real item, and the other
 * shows an empty slot for an equip type with no ID. While alive it listens to equipment upgrade
 * events and refreshes only when the event's unique ID matches its own.
 */
using System.Collections.Generic;
using ObvaTro;

namespace FenbeTia
{
	public class UIInventoryItem : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		private UIItemIcon m_uiIcon = null;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_txtAmount = null;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_txtDesc = null;
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_objAddEffect;

		private string m_uniqueID = string.Empty;
		public string uniqueID { get { return m_uniqueID; } }

		private EventEx.On<string> m_onClickItem;

		public void Initialize(UserEquipItem argUserEquip, EventEx.On<string> argOnClick = null)
		{
			if (argUserEquip == null)
				return;

			m_uniqueID = argUserEquip.uniqueID;
			m_onClickItem = argOnClick;

			var equipData = EquipItemData.GetTableData(argUserEquip.equipID);

			if(m_uiIcon != null)
			{
				m_uiIcon.SetEquipItem(equipData, EQUIP_TYPE.NONE);
			}

			SetUpgrade(argUserEquip.upgrade, argUserEquip.optionIDs);
			m_objAddEffect.SafeSetActive(false);
		}

		public void Initialize(EQUIP_TYPE argEquipType)
		{
			m_uniqueID = string.Empty;

			if (m_uiIcon != null)
			{
				m_uiIcon.SetEquipItem(null, argEquipType);
			}

			SetUpgrade(0, null);
			m_objAddEffect.SafeSetActive(false);
		}

		private void SetUpgrade(int argUpgrade, List<int> argOptions)
		{
			if (m_txtAmount != null)
			{
				// The label shows upgrade minus one: upgrade 4 gives "+3", while 0 or 1 gives
				// empty text.
				int nUpgradeCount = argUpgrade - 1;
				if (0 < nUpgradeCount)
				{
					m_txtAmount.text = string.Format("+{0}", nUpgradeCount.ToString());
				}
				else
				{
					m_txtAmount.text = string.Empty;
				}
			}

			if (m_txtDesc != null)
			{
				var sOption = argOptions.GetOptionDescription(argUpgrade);
				m_txtDesc.SetLocalizedText(sOption);
			}
		}

		public void PlayAddEffect()
		{
			if(m_objAddEffect != null)
			{
				// Turning the object off first restarts the effect even when it is already active.
				m_objAddEffect.SetActive(false);
				m_objAddEffect.SetActive(true);
			}
		}

		public void OnClickItem()
		{
			m_onClickItem?.Invoke(this.uniqueID);
		}

#region EventFunction
		private void OnEquipUpgrade(UserEquipItem argUserEquip)
		{
			// Upgrade events are global, so each row ignores those for other items.
			if (argUserEquip == null || argUserEquip.uniqueID != m_uniqueID)
				return;

			SetUpgrade(argUserEquip.upgrade, argUserEquip.optionIDs);
		}

		private void OnDestroy()
		{
			UserEquipItem.onUpgrade.Delete(OnEquipUpgrade);
		}
#endregion
		private void Start()
		{
			UserEquipItem.onUpgrade.Add(OnEquipUpgrade);
		}
	}
}
