/*
 * Handles dungeon entry, clearing and the unit deck saved for each dungeon group. An entry request
 * passes CheckEnterDungeon (open weekday, enough keys, previous stage cleared), asks for a map
 * change, and then starts the stage with the saved deck deployed. A clear goes through
 * RecordDungeon, which bumps the cloud-saved record, spends keys, applies rewards and raises
 * onDungeonRewarded. Observers added in Start and removed in OnDestroy recompute
 * isExistEnterableDungeon when keys, records, the day or stage progress change. Decks live in
 * prefs and are edited by ReqDeployUnit and ReqUndeployUnit.
 */
using System.Collections.Generic;
using UnityEngine;
using ObvaTro;
using static ObvaTro.EventEx;
using ObvaTro.CloudOnce;
using ObvaTro.ObservableType;

namespace FenbeTia
{
    public class NDungeonManager : MonoBehaviour
    {
        public const float MAP_CHAGING_DURATION = 1f;

        public static Type onNotOpenDay = new Type();
        public static Type onNotEnoughEntryCount = new Type();
        public static Type<int> onNotClearedPrevStage = new Type<int>();

        public static Type<NDungeonStageData, List<RewardData>, bool> onDungeonRewarded = new Type<NDungeonStageData, List<RewardData>, bool>();

        /// <summary>
        /// OnStageProgress latches this to true once the stage threshold is reached, and nothing in
        /// this class sets it back to false.
        /// </summary>
        static ObBool s_bDungeonOpen = new ObBool(false);
        public static ObBool isDungeonOpen { get { return s_bDungeonOpen; } }

        /// <summary>
        /// Keyed by dungeon stage Id. Having a record marks that stage as cleared at least once.
        /// </summary>
        static CloudData<Dictionary<int, DungeonRecord>> s_dicDungeonRecord = new CloudData<Dictionary<int, DungeonRecord>>(
            "CLOUD_DUNGEON_RECORD", PersistenceType.Latest, null, new Dictionary<int, DungeonRecord>());

        public static Dictionary<int, DungeonRecord> dungeonRecords { get { return s_dicDungeonRecord.value; } }

        public const int DUNGEON_KEY_MAX = 20;
        const float DUNGEON_KEY_COOLTIME = 1200f;
        /// <summary>
        /// Keys cap at DUNGEON_KEY_MAX and regenerate on a DUNGEON_KEY_COOLTIME cycle, whose
        /// remaining time is exposed through remainSeconds.
        /// </summary>
        static CloudGenPoint s_iDungeonKey = new CloudGenPoint("CLOUD_DUNGEON_KEY", DUNGEON_KEY_MAX, DUNGEON_KEY_COOLTIME, true);
        public static ObEncInt dungeonKey { get { return s_iDungeonKey.pointObserver; } }
        public static ObInt dungeonKeyCoolRemain { get { return s_iDungeonKey.remainSeconds; } }

        public static void UseDungeonKey(int argAmount)
        {
            // Amounts of zero or less are ignored here, while AddDungeonKey passes any amount on.
            if (argAmount < 1)
            {
                return;
            }

            s_iDungeonKey.UsePoint(argAmount);
        }

        public static void AddDungeonKey(int argAmount)
        {
            s_iDungeonKey.AddPoint(argAmount);
        }

        /// <summary>
        /// Null means the stage has never been cleared. CheckEnterDungeon and ReqCompleteNow use
        /// this as the cleared test.
        /// </summary>
        public static DungeonRecord GetDungeonRecord(int argDungeonID)
        {
            DungeonRecord rec = null;
            dungeonRecords.TryGetValue(argDungeonID, out rec);

            return rec;
        }

        /// <summary>
        /// Stops at the first failing check, so with argNoti at most one notification fires: closed
        /// weekday first, then too few keys, then an uncleared previous stage. A missing stage or
        /// list row fails silently. UpdateEnterableDungeon calls this without notifications.
        /// </summary>
        static bool CheckEnterDungeon(NDungeonStageData argDungeon, bool argNoti = false)
        {
            if (argDungeon == null)
            {
                return false;
            }

            NDungeonListData data = NDungeonListData.GetTableData(argDungeon.groupID);
            if (data == null)
            {
                return false;
            }

            if (!data.IsOpenDay(TimeManager.LocalNow.DayOfWeek))
            {
                if (argNoti)
                {
                    onNotOpenDay.Call();
                }

                return false;
            }

            // Only compares the cost with the keys held. Keys are spent later in RecordDungeon,
            // not on entry.
            if (data.entryKey > dungeonKey)
            {
                if (argNoti)
                {
                    NUserManager.onNotEnoughCurrency.Call(CURRENCY.DUNGEON_KEY, data.entryKey);
                }

                return false;
            }

            // A prevDungeonID of zero or less means the stage has no prerequisite.
            int prevDungeonID = argDungeon.prevDungeonID;
            if (prevDungeonID > 0 && GetDungeonRecord(prevDungeonID) == null)
            {
                if (argNoti)
                {
                    onNotClearedPrevStage.Call(prevDungeonID);
                }

                return false;
            }

            return true;
        }

        public static bool ReqEnterDungeon(int argDungeonID)
        {
            NDungeonStageData dungeonStage = NDungeonStageData.GetTableData(argDungeonID);
            if (dungeonStage == null)
            {
                return false;
            }

            if (!CheckEnterDungeon(dungeonStage, true))
            {
                return false;
            }

            // Starting the stage is handed to ReqMapType as its callback, so StartDungeon does not
            // run inside this method.
            On onStartDungeon = delegate()
            {
                StartDungeon(dungeonStage);
            };

            // Conquest stages request the plunder map and every other type the normal map.
            // Returning true means only that the request was made.
            if (dungeonStage.type == STAGE_TYPE.CONQUEST)
            {
                NMapSettings.ReqMapType(MAP_TYPE.PLUNDER, MAP_CHAGING_DURATION, onStartDungeon);
            }
            else
            {
                NMapSettings.ReqMapType(MAP_TYPE.NORMAL, MAP_CHAGING_DURATION, onStartDungeon);
            }

            return true;
        }

        static void StartDungeon(NDungeonStageData argStageData)
        {
            if (argStageData == null)
            {
                return;
            }

            // GetDeployedUnits creates an empty deck if none was saved, so a first entry deploys
            // whatever that fresh deck yields.
            DungeonDeck deck = GetDeployedUnits(argStageData.groupID);
            if (deck != null)
            {
                NHeroManager.ReqDeployUnits(DECK_TYPE.HERO, deck.GetDeckUserUnits(DECK_TYPE.HERO));
                NHeroManager.ReqDeployUnits(DECK_TYPE.TOWER, deck.GetDeckUserUnits(DECK_TYPE.TOWER));
                NHeroManager.ReqDeployUnits(DECK_TYPE.CAPTAIN, deck.GetDeckUserUnits(DECK_TYPE.CAPTAIN));
            }

            NGameController.StartStage(argStageData, argStageData.battleLevel);
        }

        /// <summary>
        /// Records the clear, spends keys and grants rewards. The reward list is discarded here and
        /// reaches listeners through onDungeonRewarded.
        /// </summary>
        public static void ClearDungeon(NDungeonStageData argStageData)
        {
            RecordDungeon(argStageData);
        }

        /// <summary>
        /// Instant completion needs the normal entry checks to pass, a record for this stage with
        /// no entry yet today (entryCount resets daily), and a record for the next stage. Example:
        /// stage 3 and stage 4 were both cleared before and stage 3 has no entry today, so stage 3
        /// is recorded with argCompleteNow true. A stage whose nextDungeonID is 0 can never be
        /// completed this way.
        /// </summary>
        public static bool ReqCompleteNow(int argDungeonID)
        {
            NDungeonStageData dungeonStage = NDungeonStageData.GetTableData(argDungeonID);
            if (dungeonStage == null)
            {
                return false;
            }

            if (!CheckEnterDungeon(dungeonStage, true))
            {
                return false;
            }

            DungeonRecord dungeonRecord = GetDungeonRecord(argDungeonID);
            if (dungeonRecord == null || dungeonRecord.entryCount > 0)
            {
                return false;
            }

            int nextDungeonID = dungeonStage.nextDungeonID;
            if (nextDungeonID == 0 || GetDungeonRecord(nextDungeonID) == null)
            {
                return false;
            }

            RecordDungeon(dungeonStage, true);

            return true;
        }

        static List<RewardData> RecordDungeon(NDungeonStageData argDungeon, bool argCompleteNow = false)
        {
            if (argDungeon == null)
            {
                return null;
            }

            // Stays 0 when the list row is missing, and then the clear costs no keys.
            int dungeonKeyUse = 0;

            NDungeonListData data = NDungeonListData.GetTableData(argDungeon.groupID);
            if (data != null)
            {
                dungeonKeyUse = data.entryKey;
            }

            DungeonRecord dungeonRecord = null;
            dungeonRecords.TryGetValue(argDungeon.Id, out dungeonRecord);

            // The first clear creates and stores the record, which later satisfies the next
            // stage's prerequisite check.
            if (dungeonRecord == null)
            {
                dungeonRecord = new DungeonRecord(argDungeon.Id);
                dungeonRecords[argDungeon.Id] = dungeonRecord;
            }

            // IncEntryCount raises onDungeonRecord, so UpdateEnterableDungeon runs before the save
            // and key spend below.
            dungeonRecord.IncEntryCount(1);
            s_dicDungeonRecord.SaveLocal();

            s_iDungeonKey.UsePoint(dungeonKeyUse);

            List<RewardData> listReward = new List<RewardData>();
            // Reward slots 0 and 1 are both applied and gathered into listReward in that order.
            NUserManager.ApplyReward(argDungeon.GetRewardData(0), listReward);
            NUserManager.ApplyReward(argDungeon.GetRewardData(1), listReward);

            onDungeonRewarded.Call(argDungeon, listReward, argCompleteNow);
            
            return listReward;
        }

        void OnStageProgress(ObEncInt argCurrentStage)
        {
			// The threshold check runs only while dungeons are still closed. The enterable flag is
			// refreshed here only once they are open.
			if (!s_bDungeonOpen)
			{
				int stage = argCurrentStage;
				s_bDungeonOpen.Value = (stage >= NCastleSettings.data.dungeonOpenStage);
			}

            if (isDungeonOpen)
            {
                UpdateEnterableDungeon();
            }
        }

        void OnDungeonKey(ObEncInt argKey)
        {
            UpdateEnterableDungeon();
        }

        void OnDungeonRecord(DungeonRecord argRecord)
        {
            UpdateEnterableDungeon();
        }

        void OnLocalDayPassed()
        {
            UpdateEnterableDungeon();
        }

        /// <summary>
        /// An empty record dictionary is taken as a new player, and keys are topped up to
        /// DUNGEON_KEY_MAX; example: 5 held means 15 added. A player with any record gets no
        /// top-up.
        /// </summary>
        void OnUserInitialized(bool argSuccess)
        {
            if (dungeonRecords.Count <= 0)
            {
                int dungeonKeyAmount = DUNGEON_KEY_MAX - s_iDungeonKey.point;
                if (dungeonKeyAmount > 0)
                {
                    s_iDungeonKey.AddPoint(dungeonKeyAmount);
                }
            }
        }

        /// <summary>
        /// Removes exactly the observers added in Start, so the static events stop calling into a
        /// destroyed component.
        /// </summary>
        void OnDestroy()
        {
            dungeonKey.DelObserver(OnDungeonKey);
            DungeonRecord.onDungeonRecord.Delete(OnDungeonRecord);
            TimeManager.onLocalDayPassed.Delete(OnLocalDayPassed);

            NUserManager.currentStage.DelObserver(OnStageProgress);
            NUserManager.isInitialized.DelObserver(OnUserInitialized);
        }

        void Start()
        {
            dungeonKey.AddObserver(OnDungeonKey);
            DungeonRecord.onDungeonRecord.Add(OnDungeonRecord);
            TimeManager.onLocalDayPassed.Add(OnLocalDayPassed);

            NUserManager.currentStage.AddObserver(OnStageProgress, true);
            NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
        }

        void Update()
        {
            // CloudGenPoint is ticked here once per frame to advance key regeneration.
            s_iDungeonKey.Update();
        }

        static ObBool s_bExistEnterableDungeon = new ObBool(false);
        public static ObBool isExistEnterableDungeon { get { return s_bExistEnterableDungeon; } }

        /// <summary>
        /// Sets the flag to true as soon as any stage table entry passes CheckEnterDungeon without
        /// notifications. It stays false while dungeons are closed.
        /// </summary>
        static void UpdateEnterableDungeon()
        {
            bool isExist = false;

            if (isDungeonOpen)
            {
                foreach (var kvpDungeon in NDungeonStageData.Table)
                {
                    if (CheckEnterDungeon(kvpDungeon.Value))
                    {
                        isExist = true;
                        break;
                    }
                }
            }

            s_bExistEnterableDungeon.Value = isExist;
        }

        /// <summary>
        /// Decks are keyed by dungeon list group ID and kept in prefs rather than cloud data.
        /// </summary>
        static PrefsData<Dictionary<int, DungeonDeck>> s_dicDungeonDeck = new PrefsData<Dictionary<int, DungeonDeck>>("PREFS_DUNGEON_DECKS", null);

        /// <summary>
        /// Replaces a missing stored dictionary with an empty one, so callers never get null.
        /// </summary>
        static Dictionary<int, DungeonDeck> deployedGroupUnits
        {
            get
            {
                if (s_dicDungeonDeck.Value == null)
                {
                    s_dicDungeonDeck.Value = new Dictionary<int, DungeonDeck>();
                }

                return s_dicDungeonDeck.Value;
            }
        }

        /// <summary>
        /// A missing deck is created, stored and saved at once, so this never returns null.
        /// </summary>
        public static DungeonDeck GetDeployedUnits(int argGroupID)
        {
            DungeonDeck deck = null;
            deployedGroupUnits.TryGetValue(argGroupID, out deck);

            if (deck == null)
            {
                deck = new DungeonDeck();
                deployedGroupUnits[argGroupID] = deck;
                s_dicDungeonDeck.Save();
            }

            return deck;
        }

        public static bool IsDeployUnit(int argDungeonGroupID, int argUnitGroupID)
        {
            DungeonDeck deck = GetDeployedUnits(argDungeonGroupID);
            if (deck == null)
            {
                return false;
            }

            return deck.IsDeployed(argUnitGroupID);
        }

        /// <summary>
        /// Rejects, in this order: an unknown dungeon row, a unit group the player does not own,
        /// unknown unit data, a unit already in its deck, a full deck for that unit's type, or a
        /// group outside the allowed list. Example: EntryHeroCount 3 with three heroes already
        /// placed refuses a fourth. On success it saves the prefs and raises onDeckChanged.
        /// </summary>
        public static bool ReqDeployUnit(int argDungeonGroupID, int argUnitGroupID)
        {
            NDungeonListData dungeonData = NDungeonListData.GetTableData(argDungeonGroupID);
            if (dungeonData == null)
            {
                return false;
            }

            UserUnit userUnit = NHeroManager.GetUserUnitGroup(argUnitGroupID);
            if (userUnit == null)
            {
                return false;
            }

            Unit unitData = Unit.GetTableData(argUnitGroupID);
            if (unitData == null)
            {
                return false;
            }

            DECK_TYPE deckType = unitData.GetUnitDeckType();

            DungeonDeck deck = GetDeployedUnits(argDungeonGroupID);
            if (deck == null)
            {
                return false;
            }

            List<int> unitInDeck = deck.GetDeckUnits(deckType);
            if (unitInDeck == null || unitInDeck.SafeContains(argUnitGroupID))
            {
                return false;
            }

            int unitCount = dungeonData.GetUnitCount(deckType);
            if (unitInDeck.Count >= unitCount)
            {
                return false;
            }

            int[] availableUnits = dungeonData.GetAvailableUnits(deckType);
            if (availableUnits != null && !availableUnits.SafeContains(argUnitGroupID))
            {
                return false;
            }

            unitInDeck.Add(argUnitGroupID);
            s_dicDungeonDeck.Save();

            onDeckChanged.Call(deck);

            return true;
        }

        /// <summary>
        /// Gets the deck type from the unit data and removes the group if present, then saves and
        /// raises onDeckChanged. Removing a group that is not there returns false and saves
        /// nothing.
        /// </summary>
        public static bool ReqUndeployUnit(int argDungeonGroupID, int argUnitGroupID)
        {
            Unit unitData = Unit.GetTableData(argUnitGroupID);
            if (unitData == null)
            {
                return false;
            }

            DECK_TYPE deckType = unitData.GetUnitDeckType();

            DungeonDeck deck = GetDeployedUnits(argDungeonGroupID);
            if (deck == null)
            {
                return false;
            }

            List<int> unitInDeck = deck.GetDeckUnits(deckType);
            if (unitInDeck == null)
            {
                return false;
            }

            if (unitInDeck.Remove(argUnitGroupID))
            {
                s_dicDungeonDeck.Save();

                onDeckChanged.Call(deck);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Raised with the changed deck after every successful deploy or undeploy.
        /// </summary>
        public static Type<DungeonDeck> onDeckChanged = new Type<DungeonDeck>();
    }
}
