/*
 * Keeps each player's per-raid progress in one cloud-backed dictionary keyed by raid ID, saving it
 * locally after every change. ReqStartRaid runs a chain of checks and then hands the raid's table
 * data to NGameController. ClearRaid later records the entry, spends the raid key and grants
 * random treasure rewards. IsOpenRaid unlocks raids in ID order, and ReqResetDailyEntryCount sells
 * extra entries for gems. Failed checks are reported through the static events at the bottom of
 * the class.
 */
using System;
using System.Collections.Generic;
using ObvaTro;
using ObvaTro.CloudOnce;

namespace FenbeTia
{
    public class NRaidManager : UnityEngine.MonoBehaviour
    {
        public static Dictionary<int, UserRaidRecord> raidRecords { get { return s_dicDungeonRecord.value; } }
        /// <summary>
        /// Returns a record for any ID, whatever argCreate says. When none is stored, or the stored
        /// value is null, a new record is added and the dictionary is saved locally at once.
        /// </summary>
        public static UserRaidRecord GetRaidRecord(int argRaidID, bool argCreate = false)
        {
            UserRaidRecord tRecord = null;
            NRaidManager.raidRecords.TryGetValue(argRaidID, out tRecord);
            if (tRecord == null)
            {
                tRecord = new UserRaidRecord(argRaidID);
                raidRecords[argRaidID] = tRecord;
                s_dicDungeonRecord.SaveLocal();
            }
            return tRecord;
        }

        /// <summary>
        /// Cloud-synced store under the key "CLOUD_RAID_RECORD", with an empty dictionary as its
        /// starting value.
        /// </summary>
        private static CloudData<Dictionary<int, UserRaidRecord>> s_dicDungeonRecord = new CloudData<Dictionary<int, UserRaidRecord>>("CLOUD_RAID_RECORD", PersistenceType.Latest, null, new Dictionary<int, UserRaidRecord>());


        /// <summary>
        /// Checks run in this order: stage progress, raid unlocked, table data exists, entries
        /// left, one raid key held. Only then does the game controller start the raid. The key is
        /// only checked here; ClearRaid is what spends it.
        /// </summary>
        public static bool ReqStartRaid(int argRaidID)
        {
            if (!NUserManager.IsEnoughStageProgress(NCastleSettings.data.raidOpenStage, true, "보스전 이용 불가"))
                return false;
            if (!IsOpenRaid(argRaidID, true))
                return false;
            NRaidData tRaidData = NRaidData.GetTableData(argRaidID);
            if (tRaidData == null)
                return false;
            UserRaidRecord tRaidRecord = GetRaidRecord(argRaidID);

            // The entry limit is reached when entryCount equals maxEntryCount. For example, a
            // maxEntryCount of 3 blocks the fourth start once three entries are counted.
            if (tRaidRecord != null && tRaidRecord.entryCount >= tRaidData.maxEntryCount)
            {
                onNotEnoughEntryCount.Call(argRaidID);
                return false;
            }

            // 재화 확인
            if (!NUserManager.HasEnoughMoney(CURRENCY.RAID_KEY, 1, true))
                return false;

            NGameController.ReqStartRaid(tRaidData);

            return true;
        }

        /// <summary>
        /// Because it goes through GetRaidRecord, asking about raid 3 creates and saves a record
        /// for raid 2 if there is none.
        /// </summary>
        public static bool IsOpenRaid(int argRaidID, bool argNotice = false)
        {
            if (argRaidID == 1)
                return true;
            // 이전 던전을 클리어 했는지

            UserRaidRecord tRecord = GetRaidRecord(argRaidID - 1);
            // A raid opens once the previous ID's record has a lastEntryTime past
            // DateTime.MinValue. Raid 1 needs no predecessor.
            if (tRecord != null && tRecord.lastEntryTime > DateTime.MinValue)
            {
                return true;
            }
            if (argNotice)
                onNotOpenRaid.Call(argRaidID);
            return false;
        }

        public static void FailedRaid(int argRaidID)
        {
 
        }

        /// <summary>
        /// The entry is counted and saved before the key is charged and rewards are granted.
        /// </summary>
        public static void ClearRaid(int argRaidID)
        {
            UserRaidRecord tRecord = GetRaidRecord(argRaidID, true);
            if (tRecord != null)
            {
                tRecord.IncEntryCount(1);
                s_dicDungeonRecord.SaveLocal();
            }

            NUserManager.ApplyPrice(CURRENCY.RAID_KEY, 1, "보스전클리어");

            // 보상
            NRaidData tRaidData = NRaidData.GetTableData(argRaidID);
            // Rewards run only when the table row and both parallel arrays are present. Otherwise
            // onRaidRewarded is not raised.
            if(tRaidData != null && tRaidData.rewardTreasureGroupID != null && tRaidData.rewardCount != null)
            {
                List<TreasureData> tlist = new List<TreasureData>();
                for (int i = 0, count = tRaidData.rewardTreasureGroupID.Length; i < count; ++i)
                {
                    TreasureData.GroupData tGroup = TreasureData.GetGroupData(tRaidData.rewardTreasureGroupID[i]);
                    if (tGroup == null)
                        continue;
                    // The count at index i pairs with the group at index i, with 0 passed as
                    // SafeGetAt's default. For example, groups [10, 20] with counts [2, 1] draw
                    // twice from group 10 and once from group 20.
                    int tRewardCount = tRaidData.rewardCount.SafeGetAt(i, 0);
                    for (int j = 0; j < tRewardCount; ++j)
                    {
                        TreasureData tTreasure = tGroup.PickRandom();
                        // A null pick is skipped, so the list passed to the event can hold fewer
                        // items than the counts add up to.
                        if (tTreasure != null)
                        {
                            NUserManager.ApplyReward(tTreasure.rewardData, null, null, "보스전클리어");
                            tlist.Add(tTreasure);
                        }
                    }
                }
                onRaidRewarded.Call(tRaidData, tlist);
            }
        }

        /// <summary>
        /// A reset can only be bought once all entries are used. Its gem price comes from how many
        /// resets this record has already had.
        /// </summary>
        public static bool ReqResetDailyEntryCount(int argRaidID)
        {
            NRaidData tRaidData = NRaidData.GetTableData(argRaidID);
            if (tRaidData == null)
                return false;
            UserRaidRecord tRaidRecord = NRaidManager.GetRaidRecord(argRaidID);
            if( tRaidRecord == null || tRaidRecord.entryCount < tRaidData.maxEntryCount)
                return false;
            int tPrice = NRewardSettings.data.GetRaidEntryResetPrice(tRaidRecord.resetCount);
            if (!NUserManager.HasEnoughMoney(CURRENCY.GEM, tPrice, true))
                return false;

            NUserManager.ApplyPrice(CURRENCY.GEM, tPrice, "보스전입장횟수초기화");
            // The reset count goes up after payment, so the next reset is priced from the next
            // slot of the price table.
            tRaidRecord.IncResetCount();
            s_dicDungeonRecord.SaveLocal();

            return true;
        }

        /// <summary>
        /// Raised with the raid ID when IsOpenRaid is asked to give notice and the raid is locked.
        /// </summary>
        public static EventEx.Type<int> onNotOpenRaid;
        public static EventEx.Type<int> onNotEnoughEntryCount;
        /// <summary>
        /// Receives the raid's table row and the treasures actually granted.
        /// </summary>
        public static EventEx.Type<NRaidData, List<TreasureData>> onRaidRewarded;

    }
}
