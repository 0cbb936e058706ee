/*
 * Manages the player's equipment inventory as a cloud-persisted dictionary of UserEquipItem keyed
 * by generated unique IDs. Equipped items stay in that dictionary and also count against units,
 * which is how storage space is derived. Equip and unequip go through NHeroManager, while upgrade,
 * sell and merge charge or pay currency through NUserManager. Static events report each outcome.
 * As a component, it subscribes in Start to unit equip, class and item upgrade events, and records
 * in s_dicApplyEquipItemOptions which upgrade level's option stats each item has added to its
 * unit, so later changes apply only the difference.
 */
using System.Collections.Generic;
using UnityEngine;
using static ObvaTro.EventEx;

namespace FenbeTia
{
    public class NItemManager : MonoBehaviour
    {
        /// <summary>
        /// Starting capacity for stored (unequipped) equipment.
        /// </summary>
        const int MAX_EQUIP_ITEM_COUNT = 100;


        // 장비 구입
        public static Type<UserEquipItem> onEquipItemBuy;

        // 장비 판매
        public static Type<string> onEquipItemSell;

        // 장비 슬롯 수가 모자를 때
        public static Type onNotEnoughEquipItemSpace;

        /// <summary>
        /// 장비 장착 실패했을 때
        /// </summary>
        public static Type<EquipItemData, Unit, EQUIP_ERROR> onFailedEquipItem;

        // 장비 강화 실패했을 때
        public static Type<UserEquipItem> onEquipItemUpgradeFailed;

        // 유닛에 장비가 새로 장착됐을 때
        public static Type<UserEquipItem> onEquipItemEquipped;

        // 유닛에 장비가 새로 탈착됐을 때
        public static Type<string> onEquipItemUnequipped;

        // 장비 합성 실패
        public static Type<ITEM_MERGE_ERROR> onItemMergeFailed;

        // 장비 합성 성공
        public static Type<UserEquipItem> onItemMergeSuccess;


        #region Configuration
        static ObvaTro.ObservableType.ObEncInt s_iMaxEquipItem = new ObvaTro.ObservableType.ObEncInt(MAX_EQUIP_ITEM_COUNT);
        #endregion


        #region Properties
        public static ObvaTro.ObservableType.ObEncInt maxEquipItemCount { get { return s_iMaxEquipItem; } }
        #endregion


        #region Data
        /// <summary>
        /// Saved under CLOUD_USER_EQUIPITEM with an empty dictionary as default. Each method here
        /// that changes the dictionary calls SaveLocal afterwards.
        /// </summary>
        static ObvaTro.CloudOnce.CloudData<Dictionary<string, UserEquipItem>> s_dicUserEquipItems = new ObvaTro.CloudOnce.CloudData<Dictionary<string, UserEquipItem>>("CLOUD_USER_EQUIPITEM", ObvaTro.CloudOnce.PersistenceType.Latest, null, new Dictionary<string, UserEquipItem>());

        public static Dictionary<string, UserEquipItem> userEquipItems { get { return s_dicUserEquipItems.value; } }

        /// <summary>
        /// Sums equippedItemCount over every non-null unit; null units are skipped.
        /// </summary>
        public static int curEquippedItemCount
        {
            get
            {
                var result = 0;
                var userUnits = NHeroManager.userUnits;

                var enumUserUnits = userUnits.Values.GetEnumerator();
                while(enumUserUnits.MoveNext())
                {
                    UserUnit userUnit = enumUserUnits.Current;
                    if (userUnit == null)
                        continue;

                    result += userUnit.equippedItemCount;
                }

                return result;
            }
        }

        /// <summary>
        /// Items not attached to any unit. For example, 12 entries with 3 equipped gives 9.
        /// </summary>
        public static int equipItemCountInStorage { get { return userEquipItems.Count - curEquippedItemCount; } }

        /// <summary>
        /// Can go negative when storage exceeds the cap. For example, cap 100 with 103 stored gives
        /// -3.
        /// </summary>
        public static int remainEquipItemSpace{ get { return (int)maxEquipItemCount - equipItemCountInStorage; } }

        /// <summary>
        /// Clamps free space to at least 0, so argAmount 0 always passes. When space is short it
        /// returns false and raises onNotEnoughEquipItemSpace only if argNotice is set.
        /// </summary>
        public static bool CheckEquipItemSpace(int argAmount, bool argNotice = false)
        {
            int remainCount = Mathf.Max(remainEquipItemSpace, 0);
            if (remainCount < argAmount)
            {
                if (argNotice)
                    onNotEnoughEquipItemSpace.Call();

                return false;
            }
            return true;
        }

        /// <summary>
        /// Owning any equipment or a positive chest count is enough. Otherwise access depends on
        /// reaching the inventory open stage, and argNotice is passed on so that check can show its
        /// message.
        /// </summary>
        public static bool IsItemAvailable(bool argNotice = false)
        {
            if (s_dicUserEquipItems.value.Count > 0)
                return true;

            if (NUserManager.userItemChest.Value > 0)
                return true;

            // 유저 아직 인벤 개방 안됨
            if (!NUserManager.IsEnoughStageProgress(NCastleSettings.data.inventoryOpenStage, argNotice, "아이템 이용 불가"))
                return false;
            return true;
        }
        #endregion


        #region Function
        /// <summary>
        /// Null or empty IDs return null without a lookup; unknown IDs also return null.
        /// </summary>
        public static UserEquipItem GetUserEquipItem(string argUniqueID)
        {
            if (string.IsNullOrEmpty(argUniqueID))
                return null;

            UserEquipItem userEquip = null;
            userEquipItems.TryGetValue(argUniqueID, out userEquip);

            return userEquip;
        }

        /// <summary>
        /// Resolves the unique ID that the unit stores in slot argIndex.
        /// </summary>
        public static UserEquipItem GetUserEquipItem(UserUnit argUserUnit, int argIndex)
        {
            if (argUserUnit == null)
                return null;

            return GetUserEquipItem(argUserUnit.GetEquipItem(argIndex));
        }

        // 장비 장착 요청
        public static bool ReqEquipItem(string argUniqueID, int argUnitID)
        {
            UserEquipItem userEquip = GetUserEquipItem(argUniqueID);
            if (userEquip == null)
                return false;

            EquipItemData eqData = EquipItemData.GetTableData(userEquip.equipID);
            if (eqData == null)
                return false;

            Unit unit = Unit.GetTableData(argUnitID);
            if (unit == null)
                return false;

            // The unit's table data picks the slot from the item type. A negative index means this
            // unit cannot wear the type, which is reported as EQUIP_TYPE.
            int itemIndex = unit.GetEquipIndex(eqData.type);
            if (itemIndex < 0)
            {
                onFailedEquipItem.Call(eqData, unit, EQUIP_ERROR.EQUIP_TYPE);
                return false;
            }

            // onEquipItemEquipped fires only when NHeroManager accepts the request.
            if (NHeroManager.ReqEquipItem(argUniqueID, argUnitID, itemIndex))
            {
                onEquipItemEquipped.Call(userEquip);
                return true;
            }

            return false;
        }

        // 장비 탈착 요청
        public static bool ReqUnequipItem(string argUniqueID)
        {
            // One free storage slot is required because the unequipped item counts against the cap
            // again. The notice event fires when storage is full.
            if (!CheckEquipItemSpace(1, true))
                return false;

            if (NHeroManager.ReqUnequipItem(argUniqueID, GetEquipUnit(argUniqueID)))
            {
                onEquipItemUnequipped.Call(argUniqueID);
                return true;
            }

            return false;
        }

        // 창고에 장비 추가
        public static UserEquipItem AddEquipItem(int argEquipID)
        {
            // A fresh GUID becomes the key. The containment check returns null rather than
            // overwriting an existing item.
            string uniqueID = System.Guid.NewGuid().ToString();
            if (userEquipItems.ContainsKey(uniqueID))
                return null;

            EquipItemData eqData = EquipItemData.GetTableData(argEquipID);
            if (eqData == null)
                return null;

            List<int> randOpt = null;
            // Random options are rolled once here and kept on the item for its lifetime.
            randOpt = eqData.GetRandomOptions();
            UserEquipItem userEquip = new UserEquipItem(uniqueID, argEquipID, randOpt);
            userEquipItems[uniqueID] = userEquip;
            s_dicUserEquipItems.SaveLocal();

            // Fires for every added item, including merge results.
            onEquipItemBuy.Call(userEquip);

            return userEquip;
        }

        // 창고에서 장비 제거
        public static void DelEquipItem(string argEquipUniqueID)
        {
            // Saving and the sell event happen only if the ID was present. Callers that may pass
            // an equipped item unequip it first, as ReqSellEquipItem does.
            if (userEquipItems.Remove(argEquipUniqueID))
            {
                s_dicUserEquipItems.SaveLocal();
                onEquipItemSell.Call(argEquipUniqueID);
            }
        }

        // 장착된 장비를 유닛 리스트에서 반환
        public static UserUnit GetEquipUnit(string argUniqueID)
        {
            // Returns the first unit whose equipItems contains the ID, or null when it sits in
            // storage.
            var userUnits = NHeroManager.userUnits;

            var enumUserUnits = userUnits.Values.GetEnumerator();
            while(enumUserUnits.MoveNext())
            {
                UserUnit userUnit = enumUserUnits.Current;
                if (userUnit == null || userUnit.equipItems == null)
                    continue;

                if (userUnit.equipItems.Contains(argUniqueID))
                    return userUnit;
            }

            return null;
        }
        #endregion


        #region Upgrade
        public static bool ReqUpgradeEquipItem(string argUniqueID)
        {
            UserEquipItem userEquip = GetUserEquipItem(argUniqueID);
            if (userEquip == null)
                return false;

            EquipItemData itemData = EquipItemData.GetTableData(userEquip.equipID);
            if (itemData == null)
                return false;

            // An item already at its table maxLevel cannot be upgraded further.
            if (userEquip.upgrade >= itemData.maxLevel)
                return false;

            // The upgrade row is looked up by the item's current upgrade level; prices and success
            // rate then depend on the item's grade.
            EquipUpgradeData upgradeData = EquipUpgradeData.GetTableData(userEquip.upgrade);
            if (upgradeData == null)
                return false;

            List<CurrencyAmount> priceList = upgradeData.GetUpgradePrices((EQUIP_GRADE)itemData.grade);
            var enumPrice = priceList.GetEnumerator();
            // Every price is checked, with notice, before any is charged, so a shortage in one
            // currency spends nothing.
            while(enumPrice.MoveNext())
            {
                if (!NUserManager.HasEnoughMoney(enumPrice.Current, true))
                    return false;
            }

            // 실패!
            if (Random.value > upgradeData.GetSuccessRate((EQUIP_GRADE)itemData.grade))
            {
                // Random.value lies in 0..1. With a rate of 0.7, any roll above 0.7 fails. A
                // failed attempt charges nothing and leaves the level unchanged.
                onEquipItemUpgradeFailed.Call(userEquip);
                return false;
            }

            // Prices are applied only after a successful roll, tagged with the upgrade reason
            // string.
            enumPrice = priceList.GetEnumerator();
            while(enumPrice.MoveNext())
            {
                NUserManager.ApplyPrice(enumPrice.Current, "장비강화");
            }

            userEquip.Upgrade();
            s_dicUserEquipItems.SaveLocal();
            return true;
        }
        #endregion


        #region Sell
        public static bool ReqSellEquipItem(string argUniqueID)
        {
            UserEquipItem userEquip = GetUserEquipItem(argUniqueID);
            if (userEquip == null)
                return false;

            EquipItemData itemData = EquipItemData.GetTableData(userEquip.equipID);
            if (itemData == null)
                return false;

            // The sell price comes from the row of the item's current upgrade level, so upgraded
            // items can sell differently.
            EquipUpgradeData upgradeData = EquipUpgradeData.GetTableData(userEquip.upgrade);
            if (upgradeData == null)
                return false;

            // 착용 중인 장비는 먼저 해제
            NHeroManager.ReqUnequipItem(argUniqueID, GetEquipUnit(argUniqueID));

            // Unequipping during a sale skips the storage-space check that ReqUnequipItem makes.
            // Gold is paid and then DelEquipItem removes the item, saves and raises
            // onEquipItemSell.
            EquipUpgradeData.PriceData priceData = upgradeData.GetPriceData((EQUIP_GRADE)itemData.grade);
            NUserManager.AddMoney(CURRENCY.GOLD, priceData.sellGold, "장비판매");

            DelEquipItem(argUniqueID);

            return true;
        }
        #endregion


        #region Item Stat
        /// <summary>
        /// A value of 0 or a missing key means no option stats from that item are currently added
        /// to a unit.
        /// </summary>
        static Dictionary<string, int> s_dicApplyEquipItemOptions = new Dictionary<string, int>();    // 성능 상승이 적용된 장비 ID 와 레벨

        /// <summary>
        /// Removes the previous item's contribution before applying the new one in the same slot,
        /// so a swap does not leave both counted.
        /// </summary>
        void OnUnitEquipChanged(UserUnit argUserUnit, int argIndex, string argPrevUniqueID)
        {
            ApplyEquipItemOptions(argUserUnit, argIndex, argPrevUniqueID);
        }

        /// <summary>
        /// Slots 0 and 1 are re-evaluated. An item whose recorded level already equals its upgrade
        /// adds nothing here, because ApplyEquipItemOptions returns early on equal levels.
        /// </summary>
        void OnUnitClassChanged(UserUnit argUserUnit, int argPrevID)
        {
            // 무기 옵션을 계산하기 위해 새로운 직업에 무기 옵션 적용
            ApplyEquipItemOptions(argUserUnit, 0);

            // 방어구 옵션을 계산하기 위해 새로운 유닛 스탯 적용
            ApplyEquipItemOptions(argUserUnit, 1);
        }

        /// <summary>
        /// Only equipped items matter here; upgrading an item in storage changes no unit stats.
        /// </summary>
        void OnUpgradeEquipItem(UserEquipItem argUserEquip)
        {
            if (argUserEquip == null)
                return;

            UserUnit userUnit = GetEquipUnit(argUserEquip.uniqueID);
            if (userUnit == null)
                return;

            ApplyEquipItemOptions(userUnit.unitID, argUserEquip);
        }

        /// <summary>
        /// Removes exactly the handlers added in Start, so the static events stop calling into a
        /// destroyed component.
        /// </summary>
        void OnDestroy()
        {
            UserUnit.onEquipChange.Delete(OnUnitEquipChanged);
            UserUnit.onClassChange.Delete(OnUnitClassChanged);
            UserEquipItem.onUpgrade.Delete(OnUpgradeEquipItem);
        }

        void Start()
        {
            UserUnit.onEquipChange.Add(OnUnitEquipChanged);
            UserUnit.onClassChange.Add(OnUnitClassChanged);
            UserEquipItem.onUpgrade.Add(OnUpgradeEquipItem);
        }

        /// <summary>
        /// 장비 착용으로 오른 스탯을 초기화합니다.
        /// </summary>
        static void ClearEquipItemOptions()
        {
            // For each recorded item that still exists and is still equipped, subtracts the stat
            // of its recorded level from that unit. Records for removed or unequipped items are
            // dropped without subtraction, and then all records are cleared.
            var enumOption = s_dicApplyEquipItemOptions.GetEnumerator();
            while(enumOption.MoveNext())
            {
                UserEquipItem userEquip = GetUserEquipItem(enumOption.Current.Key);
                if (userEquip == null)
                    continue;

                UserUnit userUnit = GetEquipUnit(enumOption.Current.Key);
                if (userUnit == null)
                    continue;

                int applyUpgrade = enumOption.Current.Value;
                var enumOptionIDs = userEquip.optionIDs.GetEnumerator();
                while(enumOptionIDs.MoveNext())
                {
                    NOptionStat optData = NOptionStat.GetTableData(enumOptionIDs.Current);
                    if (optData == null)
                        continue;

                    float applyOption = optData.GetStat(applyUpgrade);

                    NOptionStat.AddOption(userUnit.unitID, optData.option, -applyOption);
                }
            }

            s_dicApplyEquipItemOptions.Clear();
        }

        /// <summary>
        /// 유닛에 장착된 장비 성능 상승치를 적용합니다.
        /// </summary>
        static void ApplyEquipItemOptions(UserUnit argUserUnit, int argIndex, string argPrevUniqueID)
        {
            // Removal runs first, using the previous unique ID, so a null or unknown previous ID
            // simply skips to applying the current item.
            if (argUserUnit == null)
                return;

            RemoveEquipItemOptions(argUserUnit.unitID, argPrevUniqueID);
            ApplyEquipItemOptions(argUserUnit, argIndex);
        }

        static void ApplyEquipItemOptions(UserUnit argUserUnit, int argIndex)
        {
            if (argUserUnit == null)
                return;

            // Resolves the item in the given slot; an empty slot yields null and applies nothing.
            ApplyEquipItemOptions(argUserUnit.unitID, GetUserEquipItem(argUserUnit.GetEquipItem(argIndex)));
        }

        static void ApplyEquipItemOptions(int argUnitID, UserEquipItem argEquipItem)
        {
            // Items at upgrade 0 or without option IDs contribute no stats.
            if (argEquipItem == null || argEquipItem.upgrade < 1)
                return;

            if ((argEquipItem.optionIDs == null) || argEquipItem.optionIDs.Count <= 0)
                return;

            int prevUpgrade = 0;
            s_dicApplyEquipItemOptions.TryGetValue(argEquipItem.uniqueID, out prevUpgrade);

            int applyUpgrade = argEquipItem.upgrade;
            // An equal recorded level means the stats are already applied, which makes repeat
            // calls harmless.
            if (prevUpgrade == applyUpgrade)
                return;

            // The level is recorded before the loop, so options with missing table rows are
            // skipped but still count as applied.
            s_dicApplyEquipItemOptions[argEquipItem.uniqueID] = applyUpgrade;

            var enumIDs = argEquipItem.optionIDs.GetEnumerator();
            while(enumIDs.MoveNext())
            {
                NOptionStat optData = NOptionStat.GetTableData(enumIDs.Current);
                if (optData == null)
                    continue;

                float prevOption = optData.GetStat(prevUpgrade);

                float applyOption = optData.GetStat(applyUpgrade);
                // Only the difference is added. For example, recorded level 2 and current level 3,
                // with GetStat 5 and 8, adds 3.
                float addOption = applyOption - prevOption;

                NOptionStat.AddOption(argUnitID, optData.option, addOption);
            }
        }

        static void RemoveEquipItemOptions(int argUnitID, string argEquipUniqueID)
        {
            UserEquipItem userEquip = GetUserEquipItem(argEquipUniqueID);
            if (userEquip == null)
                return;

            int prevUpgrade = 0;
            s_dicApplyEquipItemOptions.TryGetValue(argEquipUniqueID, out prevUpgrade);

            if (prevUpgrade <= 0)
                return;

            // The key is kept with 0, which ApplyEquipItemOptions treats like a missing entry and
            // so applies the full stat from level 0.
            s_dicApplyEquipItemOptions[argEquipUniqueID] = 0;

            var enumIDs = userEquip.optionIDs.GetEnumerator();
            while(enumIDs.MoveNext())
            {
                NOptionStat optData = NOptionStat.GetTableData(enumIDs.Current);
                if (optData == null)
                    continue;

                float prevOption = optData.GetStat(prevUpgrade);

                // Subtracts the whole stat of the recorded level from the given unit.
                NOptionStat.AddOption(argUnitID, optData.option, -prevOption);
            }
        }


        /// <summary>
        /// 저장된 유저 장비 정보들을 계산해, 장비로 오른 옵션을 유닛에 적용합니다.
        /// </summary>
        public static void InitUserEquipItems()
        {
            // Clearing first keeps stats from being applied twice when this is called again. Only
            // slots 0 and 1 of each unit are then applied.
            ClearEquipItemOptions();

            var userUnits = NHeroManager.userUnits;

            var enumUserUnits = userUnits.Values.GetEnumerator();
            while(enumUserUnits.MoveNext())
            {
                UserUnit userUnit = enumUserUnits.Current;
                if (userUnit == null)
                    continue;

                // 무기 옵션을 계산해 적용
                ApplyEquipItemOptions(userUnit, 0);

                // 방어구 옵션을 계산하기 위해 유닛에 장비 옵션 적용
                ApplyEquipItemOptions(userUnit, 1);
            }
        }
        #endregion


        #region Merge
        public static bool ReqItemMerge(EQUIP_GRADE argGrade, List<string> argMaterials)
        {
            ItemMergePriceData mergeData = NRewardSettings.data.GetItemMergePrice(argGrade);
           
            // 강화 재료가 필요한 경우
            if (mergeData.materialCount > 0)
            {
                // The material list must match materialCount exactly; both shorter and longer
                // lists fail.
                if (argMaterials == null || argMaterials.Count != mergeData.materialCount)
                {
                    onItemMergeFailed.Call(ITEM_MERGE_ERROR.NOT_ENOUGH_MATERIAL);
                    return false;
                }

                for (int i = 0, cnt = argMaterials.Count;i < cnt;i++)
                {
                    UserEquipItem userEquip = GetUserEquipItem(argMaterials[i]);
                    // IndexOf rejects repeated IDs. For ["a","b","a"] at i 2 it returns 0, so the
                    // duplicate counts as missing material.
                    if (userEquip == null || argMaterials.IndexOf(argMaterials[i]) != i)
                    {
                        onItemMergeFailed.Call(ITEM_MERGE_ERROR.NOT_ENOUGH_MATERIAL);
                        return false;
                    }

                    EquipItemData equipData = EquipItemData.GetTableData(userEquip.equipID);
                    // Every material must be the same grade as the merge.
                    if (equipData == null || (EQUIP_GRADE)equipData.grade != argGrade)
                    {
                        onItemMergeFailed.Call(ITEM_MERGE_ERROR.WRONG_MATERIAL);
                        return false;
                    }

                    // 장착 중인 아이템은 사용 불가
                    if (GetEquipUnit(argMaterials[i]) != null)
                    {
                        // An equipped material stops the merge before any cost is paid.
                        onItemMergeFailed.Call(ITEM_MERGE_ERROR.EQUIPPED_MATERIAL);
                        return false;
                    }
                }
            }

            // The price is checked only after all materials pass, with notice on failure.
            if (!NUserManager.HasEnoughMoney(mergeData.price, true))
                return false;


            // 강화재료 소모
            for (int i = 0, cnt = argMaterials != null ? argMaterials.Count : 0; i < cnt; i++)
                userEquipItems.Remove(argMaterials[i]);
            // Materials are removed directly rather than through DelEquipItem, so no
            // onEquipItemSell fires for them. One save covers all removals.
            s_dicUserEquipItems.SaveLocal();

            NUserManager.ApplyPrice(mergeData.price, null);

            // The result is a random item of the next grade. AddEquipItem stores and saves it and
            // raises onEquipItemBuy before onItemMergeSuccess.
            int pickedID = EquipItemData.PickRandomGradeItem(argGrade.GetNextGrade());
            UserEquipItem addEquip = AddEquipItem(pickedID);
            onItemMergeSuccess.Call(addEquip);

            return true;
        }
        #endregion
    }

    /// <summary>
    /// Serialized merge cost for one grade: how many materials are needed and the currency price.
    /// </summary>
    [System.Serializable]
    public struct ItemMergePriceData
    {
        [SerializeField]
        int m_iMaterialCount;
        [SerializeField]
        CurrencyAmount m_price;

        public int materialCount { get { return m_iMaterialCount; } }
        public CurrencyAmount price { get { return m_price; } }
    }
}
