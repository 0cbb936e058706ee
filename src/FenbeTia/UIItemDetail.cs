/*
 * Shows a popup for one owned equipment item, identified by its unique ID. Open calls Initialize
 * before the base popup opens, which fills the type sprite, icon, leveled name, description with
 * options, upgrade prices, success rate and equipped state. The buttons pass the stored ID to item
 * manager requests, or open the unit selector or the sell dialog. Results arrive through static
 * events subscribed in Start, and each handler ignores items other than m_szEquipUniqueID. A
 * successful upgrade refreshes the fields and runs a three-second effect tracked in m_coEffect, a
 * failure shows the failure objects, and equip changes and sales close the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;
using ObvaTro.ObservableType;

namespace FenbeTia
{
    public class UIItemDetail : UIPopupGlobal<UIItemDetail, string>
    {
        [SerializeField]
        private string m_szLevelFormat = string.Empty;
        [SerializeField]
        private UICurrencyAmount m_uiUpgradeStone = null;
        [SerializeField]
        private UICurrencyAmount[] m_uiUpgradePrices = null;
        [SerializeField]
        private Image m_imgEquipType = null;
        [SerializeField]
        private Text m_txtName = null;
        [SerializeField]
        private UIItemIcon m_uiItemIcon = null;
        [SerializeField]
        private Text m_txtDesc = null;
        [SerializeField]
        private Button m_btnUpgrade = null;
        [SerializeField]
        private GameObject m_objMaxUpgrade = null;
        [SerializeField]
        private GameObject m_objEquipped = null;
        [SerializeField]
        private GameObject m_objUnequiped = null;
        [SerializeField]
        private GameObject[] m_objUpgradeFx = null;
        [SerializeField]
        private GameObject[] m_objUpgradeFailed = null;
        [SerializeField]
        private Text m_txtSuccessRate = null;
        [SerializeField]
        private Text m_txtSuccessUpgrade = null;
        [SerializeField]
        private Text m_txtFailedUpgrade = null;

        [SerializeField]
        private UnitSelectData m_unitSelectData = new UnitSelectData();

        /// <summary>
        /// Prices of the next upgrade, set by SetUpgrade; null when the upgrade table has no row
        /// for the current level.
        /// </summary>
        private List<CurrencyAmount> m_lstUpgradePrices = null;
        /// <summary>
        /// Set only when Initialize finds the item, so a failed lookup keeps the previously shown
        /// ID.
        /// </summary>
        private string m_szEquipUniqueID = string.Empty;

        /// <summary>
        /// The running upgrade effect coroutine, or null; it is cleared by StopUpgradeEffect or
        /// when the coroutine finishes.
        /// </summary>
        private Coroutine m_coEffect = null;

        /// <summary>
        /// Returns before changing anything when the ID is not an owned item. The item counts as
        /// equipped when any unit holds it. It ends by stopping the upgrade effect and hiding the
        /// failure objects, so reopening does not show the previous item's effects.
        /// </summary>
        public void Initialize(string argEquipUniqueID)
        {
            var userEquipItem = NItemManager.GetUserEquipItem(argEquipUniqueID);
            if (userEquipItem == null)
            {
                return;
            }

            m_szEquipUniqueID = argEquipUniqueID;
            SetEquipped(NItemManager.GetEquipUnit(argEquipUniqueID) != null);
            
            var data = EquipItemData.GetTableData(userEquipItem.equipID);
            if (m_imgEquipType != null)
            {
                Sprite typeSprite = null;
                if (data != null)
                {
                    typeSprite = NSpriteSettings.GetEquipType(data.type);
                }

                if (typeSprite != null)
                {
                    m_imgEquipType.sprite = typeSprite;
                    m_imgEquipType.enabled = true;
                }
                else
                {
                    m_imgEquipType.enabled = false;
                }
            }

            if (m_uiItemIcon != null)
            {
                m_uiItemIcon.SetEquipItem(data);
            }

            this.SetUpgrade(data, userEquipItem.upgrade, userEquipItem.optionIDs);

            this.StopUpgradeEffect();
            m_objUpgradeFailed.SetActiveAll(false);
        }

        /// <summary>
        /// argUpgrade is the stored level, where 1 is the base item, and the shown level is
        /// argUpgrade - 1. For example, upgrade 3 with format "+{0}" appends "+2", while upgrade 1
        /// shows the plain name. The upgrade button is hidden once argUpgrade reaches the item's
        /// maxLevel.
        /// </summary>
        private void SetUpgrade(EquipItemData argEquipData, int argUpgrade, List<int> argOptions)
        {
            if (argEquipData == null)
            {
                return;
            }

            if (m_txtName != null)
            {
                int level = argUpgrade - 1;
                if (!string.IsNullOrEmpty(m_szLevelFormat) && level > 0)
                {
                    // The localized item name fills {0}, and the formatted level is appended after
                    // a space.
                    m_txtName.SetLocalizedTextFormat(argEquipData.itemName, "{0} " + string.Format(m_szLevelFormat, level));
                }
                else
                {
                    m_txtName.SetLocalizedText(argEquipData.itemName);
                }
            }

            if (m_txtDesc != null)
            {
                string desc = StringExtensions.Attach(argEquipData.itemDesc, argOptions.GetOptionDescription(argUpgrade), Environment.NewLine);
                m_txtDesc.SetLocalizedText(desc);
            }

            m_lstUpgradePrices = null;
            float successRate = 0.0f;
            EquipUpgradeData upgradeData = EquipUpgradeData.GetTableData(argUpgrade);
            if (upgradeData != null)
            {
                // Prices and the success rate come from the upgrade row for the current level,
                // picked by the item's grade.
                m_lstUpgradePrices = upgradeData.GetUpgradePrices(argEquipData.grade);
                successRate = upgradeData.GetSuccessRate(argEquipData.grade);
            }

            if (m_uiUpgradePrices != null)
            {
                for (int i = 0, iMax = m_uiUpgradePrices.Length; i < iMax; ++i)
                {
                    if (m_uiUpgradePrices[i] == null)
                    {
                        continue;
                    }

                    // Price widgets beyond the list's count are hidden, and so are all of them
                    // when there is no price list.
                    if (m_lstUpgradePrices != null && i < m_lstUpgradePrices.Count)
                    {
                        m_uiUpgradePrices[i].SetAmount(m_lstUpgradePrices[i]);
                        m_uiUpgradePrices[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        m_uiUpgradePrices[i].gameObject.SetActive(false);
                    }
                }
            }

            if (m_txtSuccessRate != null)
            {
                // The success rate is a fraction; 0.25 shows as "25%".
                m_txtSuccessRate.text = string.Format("{0:0.##}%", successRate * 100.0f);
            }
            
            bool isMax = argUpgrade >= argEquipData.maxLevel;

            m_objMaxUpgrade.SafeSetActive(isMax);
            m_btnUpgrade.SafeSetActive(!isMax);
        }

        private void SetEquipped(bool argIsEquipped)
        {
            m_objEquipped.SafeSetActive(argIsEquipped);
            m_objUnequiped.SafeSetActive(!argIsEquipped);
        }

        public override UIItemDetail Open(string argInfo, EventEx.On onClose = null)
        {
            // Initialize runs before the base Open so the fields are filled by the time the popup
            // shows.
            this.Initialize(argInfo);
            return base.Open(argInfo, onClose);
        }

        private void StopUpgradeEffect()
        {
            if (m_coEffect != null)
            {
                StopCoroutine(m_coEffect);
                m_coEffect = null;
            }

            if (m_objUpgradeFx != null)
            {
                m_objUpgradeFx.SetActiveAll(false);
            }
        }

        /// <summary>
        /// Restarts the effect objects by turning them off and on, then hides them after three
        /// seconds and clears m_coEffect.
        /// </summary>
        private IEnumerator CoShowUpgradeEffect()
        {
            if (m_objUpgradeFx != null)
            {
                m_objUpgradeFx.SetActiveAll(false);
                m_objUpgradeFx.SetActiveAll(true);
            }

            yield return new WaitForSeconds(3.0f);

            if (m_objUpgradeFx != null)
            {
                m_objUpgradeFx.SetActiveAll(false);
            }
            m_coEffect = null;
        }

        public void ReqEquipItem(int argUnitID)
        {
            // Requests that the shown item be equipped on the given unit.
            NItemManager.ReqEquipItem(m_szEquipUniqueID, argUnitID);
        }

        public void OnClickUpgrade()
        {
            NItemManager.ReqUpgradeEquipItem(m_szEquipUniqueID);
        }

        public void OnClickEquip()
        {
            var userEquip = NItemManager.GetUserEquipItem(m_szEquipUniqueID);
            if (userEquip == null)
            {
                return;
            }

            var equipData = EquipItemData.GetTableData(userEquip.equipID);
            if (equipData == null)
            {
                return;
            }
            // Limits the unit selector to this item's equip type.
            m_unitSelectData.SetEquipTypes(new EQUIP_TYPE[] { equipData.type });
            UIUnitSelect.RequestOpen(m_unitSelectData);
        }

        public void OnClickUnequip()
        {
            NItemManager.ReqUnequipItem(m_szEquipUniqueID);
        }

        public void OnClickSell()
        {
            UIDialogBuyConfirm.AskSellEquipItem(m_szEquipUniqueID);
        }

        /// <summary>
        /// Ignored while the popup is closed. The popup closes when the shown item was the one
        /// replaced in a slot, or when it was just placed into slot argIndex of argUnit. The
        /// equipped state is updated before closing.
        /// </summary>
        private void OnUnitEquipChanged(UserUnit argUnit, int argIndex, string argPrevUniqueID)
        {
            if (!this.isOpend)
            {
                return;
            }

            if (argPrevUniqueID == m_szEquipUniqueID)
            {
                this.SetEquipped(false);
                this.ReqClose();
            }
            else if (argUnit != null && argUnit.GetEquipItem(argIndex) == m_szEquipUniqueID)
            {
                this.SetEquipped(true);
                this.ReqClose();
            }
        }

        private void OnUserEquipItemUpgrade(UserEquipItem argEquipItem)
        {
            if (argEquipItem == null || argEquipItem.uniqueID != m_szEquipUniqueID)
            {
                return;
            }

            var equipData = EquipItemData.GetTableData(argEquipItem.equipID);
            this.SetUpgrade(equipData, argEquipItem.upgrade, argEquipItem.optionIDs);
            if (m_txtSuccessUpgrade != null)
            {
                // Shows the new level with the same minus-one offset that the name uses.
                m_txtSuccessUpgrade.text = "+" + (argEquipItem.upgrade - 1).ToString();
            }

            // The earlier coroutine is stopped first so it cannot hide the new effect partway
            // through.
            this.StopUpgradeEffect();
            m_coEffect = StartCoroutine(CoShowUpgradeEffect());
        }

        private void OnUserEquiptemSell(string argEquipUniqueID)
        {
            if (argEquipUniqueID != m_szEquipUniqueID)
            {
                return;
            }

            // Closes only when the sold item is the one shown.
            ReqClose();
        }

        private void OnItemUpgradeStone(ObEncInt argAmount)
        {
            int stoneAmount = (int)argAmount;
            if (m_uiUpgradeStone != null)
            {
                m_uiUpgradeStone.SetAmount(CURRENCY.ITEM_UPGRADE_STONE, stoneAmount);
            }
        }

        private void OnEquipItemUpgradeFailed(UserEquipItem argEquipItem)
        {
            if (argEquipItem == null || argEquipItem.uniqueID != m_szEquipUniqueID)
            {
                return;
            }

            if (m_txtFailedUpgrade != null)
            {
                // Uses upgrade without the minus one, which is one above the level shown in the
                // name.
                m_txtFailedUpgrade.text = "+" + argEquipItem.upgrade.ToString();
            }
            // Turning the objects off and then on restarts the failure display on repeated
            // failures.
            m_objUpgradeFailed.SetActiveAll(false);
            m_objUpgradeFailed.SetActiveAll(true);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            UserEquipItem.onUpgrade.Delete(OnUserEquipItemUpgrade);
            NItemManager.onEquipItemSell.Delete(OnUserEquiptemSell);
            NItemManager.onEquipItemUpgradeFailed.Delete(OnEquipItemUpgradeFailed);
            UserUnit.onEquipChange.Delete(OnUnitEquipChanged);

            NUserManager.userItemUpStone.DelObserver(OnItemUpgradeStone);
        }

        private void Start()
        {
            UserEquipItem.onUpgrade.Add(OnUserEquipItemUpgrade);
            NItemManager.onEquipItemSell.Add(OnUserEquiptemSell);
            NItemManager.onEquipItemUpgradeFailed.Add(OnEquipItemUpgradeFailed);
            UserUnit.onEquipChange.Add(OnUnitEquipChanged);

            // Keeps the upgrade stone count shown in the popup up to date.
            NUserManager.userItemUpStone.AddObserver(OnItemUpgradeStone, true);

            // The popup starts closed, and Open shows it for an item.
            this.CloseSilently();
        }
    }
}
