/*
 * Drives a chest-crafting panel. On Start it looks up the rare and epic chest shop entries and
 * turns each entry's reward treasure group into per-grade equipment odds for its text rows. It
 * then binds the two shop item widgets and subscribes to user, item and shop events. Observer
 * callbacks keep the chest count, the purchasable indicators and the free-chest button current.
 * ApplyFreeChest combines m_iFreeChest with m_bRareChestAvailable, so both OnItemChest and
 * OnFreeItemChest end by calling it. An equipment buy replays the craft effect and sound, a buy of
 * either chest requests the inventory to close, and OnDestroy removes each subscription added in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ObvaTro;
using ObvaTro.ObservableType;

namespace FenbeTia
{
    public class UIItemCraft : MonoBehaviour
    {
        /// <summary>
        /// Shop table IDs of the two chests; the rare chest's ID is also the one used to claim the
        /// free chest.
        /// </summary>
        public const int SHOP_ID_ITEMCHEST_RARE = 99001001;
        public const int SHOP_ID_ITEMCHEST_EPIC = 99001002;

        [SerializeField]
        private Text m_txtItemChestAmount = null;
        [SerializeField]
        private UIShopItem m_shopItemRare = null;
        [SerializeField]
        private UIShopItem m_shopItemEpic = null;
        [SerializeField]
        private GameObject m_indicatorRare = null;
        [SerializeField]
        private GameObject m_indicatorEpic = null;

        [SerializeField]
        private GameObject m_objCraftEffect = null;

        [SerializeField]
        private Text[] m_txtRareRates = null;
        [SerializeField]
        private Text[] m_txtEpicRates = null;

        [SerializeField]
        private Button m_btnFreeChest = null;
        [SerializeField]
        private Text m_txtFreeChestRemainTime = null;
        [SerializeField]
        private GameObject m_indicatorFree = null;
        
        /// <summary>
        /// Set by OnItemChest from whether the rare chest can be bought now; ApplyFreeChest shows
        /// the free button when this is false.
        /// </summary>
        private bool m_bRareChestAvailable = false;
        /// <summary>
        /// Latest free chest count from the shop manager; a value above zero makes the free button
        /// clickable and lights its indicator.
        /// </summary>
        private int m_iFreeChest = 0;

        /// <summary>
        /// Returns null for null shop data. Returns an empty list when the treasure group is
        /// missing, has no list or has a total weight of zero or less. Otherwise returns six
        /// fractions indexed by grade value 0 to 5. Weights of equipment rewards are summed per
        /// grade of the item, and rewards whose item data is missing count under NONE. Each sum is
        /// divided by the group's total weight, which also covers non-equipment entries, so the
        /// fractions can add up to less than 1. Example: weights 30 and 10 on grade-2 items with
        /// total 100 give 0.4 at index 2.
        /// </summary>
        private List<float> GetEquipGradeRates(NShopData argShopData)
        {
            if (argShopData == null)
            {
                return null;
            }

            List<float> equipRates = new List<float>();

            TreasureData.GroupData group = TreasureData.GetGroupData(argShopData.rewardTreasureGroupID);
            if (group != null && group.treasureList != null && group.totalWeight > 0)
            {
                Dictionary<EQUIP_GRADE, float> rates = new Dictionary<EQUIP_GRADE, float>(EquipGradeComparer.Instance);

                foreach (TreasureData treasure in group.treasureList)
                {
                    if (treasure == null)
                    {
                        continue;
                    }
                    if (treasure.rewardType != REWARD_TYPE.EQUIP_ITEM)
                    {
                        continue;
                    }

                    EQUIP_GRADE grade = EQUIP_GRADE.NONE;
                    EquipItemData item = EquipItemData.GetTableData(treasure.rewardID);
                    if (item != null)
                    {
                        grade = item.grade;
                    }

                    float value = 0.0f;
                    // TryGetValue leaves value at 0 for a grade not seen yet, so the first weight
                    // of a grade starts its sum.
                    rates.TryGetValue(grade, out value);
                    rates[grade] = value + treasure.weight;
                }

                // Only grades cast from 0 to 5 are read out; sums kept under any other grade value
                // are dropped.
                for (int i = 0; i < 6; ++i)
                {
                    float rate = 0.0f;
                    rates.TryGetValue((EQUIP_GRADE)i, out rate);

                    equipRates.Add(rate / group.totalWeight);
                }
            }
            return equipRates;
        }

        /// <summary>
        /// Fills the text rows in order with only the grades whose rate is positive, so row k shows
        /// the k-th nonzero grade rather than grade k. The grade cursor carries over between rows.
        /// Example: rates [0, 0.7, 0, 0.3, 0, 0] put grade 1 in the first row and grade 3 in the
        /// second, and every later row is hidden.
        /// </summary>
        private void ListRates(Text[] argTexts, List<float> argRates)
        {
            if (argTexts == null)
            {
                return;
            }

            int grade = 0;
            for (int i = 0, iMax = argTexts.Length; i < iMax; ++i)
            {
                Text text = argTexts[i];
                if (text == null)
                {
                    continue;
                }

                EQUIP_GRADE equipGrade = EQUIP_GRADE.NONE;
                float rate = 0.0f;
                // The search resumes after the last grade shown. On a hit, grade is advanced by
                // hand before break, because break skips the loop's own ++grade and the same grade
                // would otherwise repeat.
                for (int iMax2 = argRates.Count; grade < iMax2; ++grade)
                {
                    equipGrade = (EQUIP_GRADE)grade;
                    rate = argRates[grade];
                    if (rate > 0.0f)
                    {
                        ++grade;
                        break;
                    }
                }

                // Once the grades are used up, rate is left at zero or below, so leftover rows are
                // hidden.
                if (rate > 0.0f)
                {
                    // The percentage is formatted first and built into the format string, leaving
                    // {0} for the localized grade name; for example, 0.25 shows as "25%".
                    string format = "{0} : " + string.Format("{0:0.##%}", rate);
                    text.SetLocalizedTextFormat(equipGrade.GetName(), format);
                    text.gameObject.SetActive(true);
                }
                else
                {
                    text.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Shows the button when a free chest is held or when the rare chest cannot be bought now,
        /// but makes it clickable only when one is held. For example, zero free chests and an
        /// unpurchasable rare chest show a disabled button. The indicator follows the held count
        /// alone.
        /// </summary>
        private void ApplyFreeChest()
        {
            bool isFreeChest = m_iFreeChest > 0;
            bool show = false;
            if (isFreeChest || !m_bRareChestAvailable)
            {
                show = true;
            }

            if (m_btnFreeChest != null)
            {
                m_btnFreeChest.interactable = isFreeChest;
                m_btnFreeChest.SafeSetActive(show);
            }

            m_indicatorFree.SafeSetActive(isFreeChest);
        }

        /// <summary>
        /// Updates the chest count text, then re-checks whether one of each chest can be bought
        /// now, and refreshes the free-chest button from the new rare result.
        /// </summary>
        private void OnItemChest(ObEncInt argAmount)
        {
            int amount = (int)argAmount;
            if (m_txtItemChestAmount != null)
            {
                m_txtItemChestAmount.text = "x" + amount.ToString();
            }

            m_bRareChestAvailable = NShopManager.IsPurchasableNow(NShopData.GetTableData(SHOP_ID_ITEMCHEST_RARE), 1);
            m_indicatorRare.SafeSetActive(m_bRareChestAvailable);
            m_indicatorEpic.SafeSetActive(NShopManager.IsPurchasableNow(NShopData.GetTableData(SHOP_ID_ITEMCHEST_EPIC), 1));

            ApplyFreeChest();
        }

        private void OnUserEquipItemBuy(UserEquipItem argUserEquip)
        {
            if (argUserEquip == null)
            {
                return;
            }

            if (m_objCraftEffect != null)
            {
                // Turning the effect off and then on restarts it even if it is still active from
                // an earlier buy.
                m_objCraftEffect.SetActive(false);
                m_objCraftEffect.SetActive(true);
            }

            NSoundManager.ReqPlayEffectSolo("SFX_CardCraft");
        }

        public void OnFreeChestRvComplete()
        {
            // Claims the free chest under the rare chest's shop ID.
            NShopManager.ReqRewardFreeChest(SHOP_ID_ITEMCHEST_RARE);
        }

        private void OnFreeItemChest(ObEncInt argFreeChest)
        {
            m_iFreeChest = (int)argFreeChest;
            ApplyFreeChest();
        }

        /// <summary>
        /// Shows the seconds left until the next free chest in parentheses, and clears and hides
        /// the text at zero or below.
        /// </summary>
        private void OnFreeItemChestGenRemainTime(ObInt argFreeChestGenRemain)
        {
            if (m_txtFreeChestRemainTime == null)
            {
                return;
            }

            int remainSeconds = (int)argFreeChestGenRemain;
            if (remainSeconds > 0)
            {
                m_txtFreeChestRemainTime.text = "(" + remainSeconds.FromSecondsToText() + ")";
                m_txtFreeChestRemainTime.gameObject.SetActive(true);
            }
            else
            {
                m_txtFreeChestRemainTime.text = string.Empty;
                m_txtFreeChestRemainTime.gameObject.SetActive(false);
            }
        }

        private void OnBuyProcess(NShopData argShopData)
        {
            if (argShopData == null)
            {
                return;
            }

            // Only purchases of the two chests close the inventory; other purchases are ignored
            // here.
            if (argShopData.Id == SHOP_ID_ITEMCHEST_RARE || argShopData.Id == SHOP_ID_ITEMCHEST_EPIC)
            {
                UIInventory.RequestClose();
            }
        }

        private void OnDestroy()
        {
            // Removes each of the five subscriptions that Start adds.
            NUserManager.userItemChest.DelObserver(OnItemChest);
            NItemManager.onEquipItemBuy.Delete(OnUserEquipItemBuy);
            NShopManager.onBuyProcess.Delete(OnBuyProcess);
            NShopManager.freeItemChest.DelObserver(OnFreeItemChest);
            NShopManager.freeItemChestGenRemainSeconds.DelObserver(OnFreeItemChestGenRemainTime);
        }

        private void Start()
        {
            // The craft effect stays hidden until the first equipment buy turns it on.
            m_objCraftEffect.SafeSetActive(false);

            NShopData rareShopData = NShopData.GetTableData(SHOP_ID_ITEMCHEST_RARE);
            NShopData epicShopData = NShopData.GetTableData(SHOP_ID_ITEMCHEST_EPIC);

            // The rate texts are computed once at start and are not refreshed afterwards.
            ListRates(m_txtRareRates, GetEquipGradeRates(rareShopData));
            ListRates(m_txtEpicRates, GetEquipGradeRates(epicShopData));

            NUserManager.userItemChest.AddObserver(OnItemChest, true);
            NItemManager.onEquipItemBuy.Add(OnUserEquipItemBuy);

            if (m_shopItemRare != null)
            {
                m_shopItemRare.SetProduct(rareShopData);
            }

            if (m_shopItemEpic != null)
            {
                m_shopItemEpic.SetProduct(epicShopData);
            }

            NShopManager.onBuyProcess.Add(OnBuyProcess);

            NShopManager.freeItemChest.AddObserver(OnFreeItemChest, true);
            NShopManager.freeItemChestGenRemainSeconds.AddObserver(OnFreeItemChestGenRemainTime, true);
        }
    }
}
