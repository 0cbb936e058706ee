/*
 * Keeps the player's owned units and deck layouts in cloud-backed dictionaries, and turns the
 * selected deck into spawned unit objects on the map. Static request methods check table data,
 * stage progress and money, charge through NUserManager, change the owned-unit or deck dictionary
 * and call SaveLocal on that store after the change. The singleton instance subscribes in Start to
 * user, deck, unit and scene events: deck edits redeploy units, spawn and level events add
 * passive-artifact stat bonuses, despawns remove them, and class changes rewrite deck entries.
 * Deployment reuses objects whose unit stays in the deck and despawns the rest. When the play
 * scene is ready, a pass merges owned units that share a group and refunds currency for the ones
 * removed.
 */
using System;
using System.Collections.Generic;
using ObvaTro;
using ObvaTro.CloudOnce;
using UnityEngine;
using DG.Tweening;

namespace FenbeTia
{
    /// <summary>
    /// Static members hold the persistent player data and the instance holds the spawned objects,
    /// so the static wrappers that need deployed objects (ReqDeployUnits, ReqClearUnits,
    /// GetUnitObject and the like) return null or do nothing while Instance is null.
    /// </summary>
    public class NHeroManager : MonoSingleton<NHeroManager>
    {
        public static EventEx.Type<int> onNotBuyUnit;
        /// <summary>
        /// Raised only after the price has been charged and AddUserUnit returned a new entry.
        /// </summary>
        public static EventEx.Type<UserUnit> onBuyUnit;
        /// <summary>
        /// Raised by ReqClassChangeUserUnit with the unit and the classLevel the target class
        /// requires, when the unit's level is below it.
        /// </summary>
        public static EventEx.Type<UserUnit, int> onNotEnoughUnitLevel;
        /// <summary>
        /// Raised at the end of every typed deploy pass, including clears, where the member array
        /// is null.
        /// </summary>
        public static EventEx.Type<DECK_TYPE, int[]> onDeckDeployed;
        /// <summary>
        /// Raised when a deploy pass spawned at least one new object; onUnequipedUnit is raised
        /// instead only when nothing was spawned but something was despawned.
        /// </summary>
        public static EventEx.Type onEquippedNewUnit;
        public static EventEx.Type onUnequipedUnit;

        /// <summary>
        /// Stays false until the first deploy pass; until then OnDeckChanged ignores deck edits, so
        /// they spawn nothing.
        /// </summary>
        private bool m_isInitialized;

        /// <summary>
        /// Each per-type map is keyed by slot index in the deck, so a slot holds at most one
        /// object.
        /// </summary>
        private Dictionary<int, NUnitHero> m_dicDeployedHeroes = new Dictionary<int, NUnitHero>();
        private Dictionary<int, NUnitTower> m_dicDeployedTowers = new Dictionary<int, NUnitTower>();
        private Dictionary<int, NUnitCaptain> m_dicDeployedCaptains = new Dictionary<int, NUnitCaptain>();
        /// <summary>
        /// Every object placed by a deploy pass, keyed by OriginalUnitId; GetUnitObject reads here
        /// and each despawn removes the entry.
        /// </summary>
        private Dictionary<int, NUnitObject> m_dicDeployedAllUnits = new Dictionary<int, NUnitObject>();
        /// <summary>
        /// Scratch copy shared by clear and deploy passes; each pass overwrites it, so these passes
        /// must not run inside one another.
        /// </summary>
        private Dictionary<int, NUnitObject> m_dicDeployedUnitsBackup = new Dictionary<int, NUnitObject>();

        /// <summary>
        /// Unit IDs granted on first initialization; the array position becomes the hero deck slot.
        /// </summary>
        [SerializeField] private int[] m_defaultHeroes = new int[0];

        #region CLOUD PROPERTIES

        /// <summary>
        /// Owned units keyed by their current unit ID; class change and class reset move the same
        /// UserUnit object to the new key instead of adding one.
        /// </summary>
        private static CloudData<Dictionary<int, UserUnit>> s_dicUserUnits = new CloudData<Dictionary<int, UserUnit>>("CLOUD_USER_HEROES", PersistenceType.Latest, null, new Dictionary<int, UserUnit>());
        /// <summary>
        /// Deck groups keyed by deck number, each holding one UserDeck per DECK_TYPE; entries are
        /// created on demand by GetUserDeckGroup.
        /// </summary>
        private static CloudData<Dictionary<int, UserDeckGroup>> s_dicUserDecks = new CloudData<Dictionary<int, UserDeckGroup>>("CLOUD_USER_DECKS", PersistenceType.Latest, null, new Dictionary<int, UserDeckGroup>());        
        /// <summary>
        /// Deck number used by every overload that takes none; defaults to 1.
        /// </summary>
        public static PrefsInt selectedDeckNo = new PrefsInt("PREFS_SELECTED_DECK", 1);

        #endregion

        public static Dictionary<int, UserUnit> userUnits
        {
            get { return s_dicUserUnits.value; }
        }

        public static Dictionary<int, UserDeckGroup> userDecks
        {
            get { return s_dicUserDecks.value; }
        }

        /// <summary>
        /// Null when the ID is not owned.
        /// </summary>
        public static UserUnit GetUserUnit(int argUnitID)
        {
            UserUnit user = null;
            userUnits.TryGetValue(argUnitID, out user);
            return user;
        }

        /// <summary>
        /// Counts owned units whose table entry has the given deck type; IDs missing from the unit
        /// table are not counted.
        /// </summary>
        public static int GetUserUnitCount(DECK_TYPE argType)
        {
            int count = 0;
            using (var it = userUnits.GetEnumerator())
            {
                while (it.MoveNext())
                {
                    Unit unitData = Unit.GetTableData(it.Current.Key);
                    if (unitData == null) continue;
                    if (unitData.GetUnitDeckType() == argType)
                    {
                        ++count;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Linear scan returning the first owned unit whose table entry has this group ID, in
        /// dictionary enumeration order; null if none matches.
        /// </summary>
        public static UserUnit GetUserUnitGroup(int argUnitGroupID)
        {
            using (var it = userUnits.Values.GetEnumerator())
            {
                while (it.MoveNext())
                {
                    if (it.Current == null) continue;
                    Unit unitData = Unit.GetTableData(it.Current.unitID);
                    if (unitData != null && unitData.groupID == argUnitGroupID)
                    {
                        return it.Current;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when this exact unit is owned. Otherwise it takes the owned unit of the same group
        /// and walks its preUnitID chain upward, returning true if any ancestor ID is itself a key
        /// in userUnits; the walk stops at a preUnitID of zero or less or at an ID missing from the
        /// table.
        /// </summary>
        public static bool IsActiveUnitClass(Unit argUnitData)
        {
            if (argUnitData == null) return false;
            UserUnit userUnit = GetUserUnit(argUnitData.Id);
            if (userUnit != null) return true;
            userUnit = GetUserUnitGroup(argUnitData.groupID);
            if (userUnit == null) return false;
            for (var unitData = Unit.GetTableData(userUnit.unitID); unitData != null && unitData.preUnitID > 0; unitData = Unit.GetTableData(unitData.preUnitID))
            {
                userUnit = GetUserUnit(unitData.preUnitID);
                if (userUnit != null) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null without saving when the ID is already owned, so callers treat null as
        /// nothing added.
        /// </summary>
        private static UserUnit AddUserUnit(int argUnitID)
        {
            var user = GetUserUnit(argUnitID);
            if (user != null)
            {
                DebugEmpty.LogWarningFormat("NHeroManager.AddHero({0}) already added hero!", argUnitID);
                return null;
            }
            user = new UserUnit(argUnitID);
            s_dicUserUnits.value[argUnitID] = user;
            s_dicUserUnits.SaveLocal();
            return user;
        }

        /// <summary>
        /// Only base classes (preUnitID zero or less) can be bought, and only when no unit of that
        /// group is owned, the openWave stage requirement is met and the buy price can be paid; any
        /// failed check returns null with nothing charged.
        /// </summary>
        public static UserUnit ReqBuyUserUnit(int argUnitID)
        {
            Unit unitData = Unit.GetTableData(argUnitID);
            if (unitData == null || unitData.preUnitID > 0) return null;
            if (GetUserUnitGroup(unitData.groupID) != null) return null;
            if (!NUserManager.IsEnoughStageProgress(unitData.openWave)) return null;

            CurrencyAmount price = unitData.buyPrice;
            if (!NUserManager.HasEnoughMoney(price)) return null;
            NUserManager.ApplyPrice(price, "유닛구매");
            var user = AddUserUnit(argUnitID);
            if (user != null)
            {
                onBuyUnit.Call(user);
            }
            return user;
        }

        /// <summary>
        /// Buys, then places the unit in the given slot of the selected deck; the summon effect
        /// plays only when the slot was set and a deployed object with that ID exists, and the
        /// bought unit is returned either way.
        /// </summary>
        public static UserUnit ReqBuyUserUnit(int argUnitID, DECK_TYPE argDeckType, int argSlot)
        {
            var user = ReqBuyUserUnit(argUnitID);
            if (user == null) return null;
            if (NHeroManager.SetUserDeckMember((int)selectedDeckNo, argDeckType, argSlot, argUnitID))
            {
                var unitObject = NHeroManager.GetUnitObject(argUnitID);
                if (unitObject != null)
                {                    
                    EffectManager.ShowEffect("area_summonreturn", unitObject.transform.position, 3f);                    
                }
            }
            return user;
        }

        public static UserUnit ReqBuyUserUnit(int argUnitID, SlotInfo argSlotInfo)
        {
            // Unpacks the slot info into deck type and slot index.
            return ReqBuyUserUnit(argUnitID, argSlotInfo.deckType, argSlotInfo.slotIndex);
        }

        /// <summary>
        /// With argCreate true a missing group is created and saved at once, so lookups that pass
        /// true also write to storage.
        /// </summary>
        public static UserDeckGroup GetUserDeckGroup(int argDeckNo, bool argCreate = true)
        {
            UserDeckGroup user = null;
            userDecks.TryGetValue(argDeckNo, out user);
            if (user == null && argCreate)
            {
                user = new UserDeckGroup(argDeckNo);
                s_dicUserDecks.value[argDeckNo] = user;
                s_dicUserDecks.SaveLocal();
            }
            return user;
        }

        /// <summary>
        /// Requires an owned unit present in the table, not at max level, the stage gate for its
        /// current level met and the level-up price paid; any failed check returns null with
        /// nothing charged.
        /// </summary>
        public static UserUnit ReqLevelUpUserUnit(int argUnitID)
        {
            var user = GetUserUnit(argUnitID);
            if (user == null) return null;
            var unitData = Unit.GetTableData(argUnitID);
            if (unitData == null) return null;
            if (unitData.IsMaxLevel(user.level)) return null;
            if (!NUserManager.IsEnoughUnitLevelUpStage(user.level)) return null;
            // The price uses the level before the increment, so going from level 3 to 4 costs
            // GetLevelUpPrice(3).
            CurrencyAmount price = unitData.GetLevelUpPrice(user.level);
            if (!NUserManager.HasEnoughMoney(price)) return null;
            NUserManager.ApplyPrice(price, "유닛레벨업");
            user.LevelUp();
            s_dicUserUnits.SaveLocal();

            // The effect shows only if the unit is currently deployed.
            var unitObject = NHeroManager.GetUnitObject(argUnitID);
            if (unitObject != null)
            {
                EffectManager.ShowEffect("buff_transcendence", unitObject.transform.position, 3f);
            }
            // Logged with the level after the increment.
            NLogManager.LogUnitLevelUp(unitData.Name, user.level);
            return user;
        }

        /// <summary>
        /// Allowed only when the target's preUnitID is exactly argUnitID, so classes advance one
        /// step at a time; the unit's level must reach the target's classLevel and its classPrice
        /// must be paid.
        /// </summary>
        public static UserUnit ReqClassChangeUserUnit(int argUnitID, int argNextID)
        {
            var user = GetUserUnit(argUnitID);
            if (user == null) return null;
            var unitData = Unit.GetTableData(argUnitID);
            if (unitData == null) return null;
            Unit nextUnit = Unit.GetTableData(argNextID);
            if (nextUnit == null) return null;
            if (nextUnit.preUnitID != argUnitID) return null;
            if (user.level < nextUnit.classLevel)
            {
                onNotEnoughUnitLevel.Call(user, nextUnit.classLevel);
                return null;
            }
            CurrencyAmount price = nextUnit.classPrice;
            if (!NUserManager.HasEnoughMoney(price)) return null;
            NUserManager.ApplyPrice(price, "유닛전직");
            // The same UserUnit is rekeyed before ClassChange; OnUnitClassChanged, subscribed to
            // UserUnit.onClassChange, takes the previous ID and replaces it in every deck.
            s_dicUserUnits.value.Remove(argUnitID);
            s_dicUserUnits.value[argNextID] = user;
            user.ClassChange(argNextID);
            s_dicUserUnits.SaveLocal();
            return user;
        }

        /// <summary>
        /// Moves the group's owned unit back to its base class with no price or refund; returns
        /// null when nothing is owned, there is no base class, or the unit already is the base.
        /// </summary>
        public static UserUnit ReqClassInitUserUnit(int argGroupID)
        {
            var user = GetUserUnitGroup(argGroupID);
            if (user == null) return null;
            var unitData = Unit.GetTableData(user.unitID);
            if (unitData == null) return null;
            var baseUnit = unitData.baseClass;
            if (baseUnit == null || unitData.Id == baseUnit.Id) return null;
            // Same rekeying order as a class change, so deck entries are rewritten by the same
            // handler.
            s_dicUserUnits.value.Remove(user.unitID);
            s_dicUserUnits.value[baseUnit.Id] = user;
            user.ClassChange(baseUnit.Id);
            s_dicUserUnits.SaveLocal();
            return user;
        }

        /// <summary>
        /// With argCreate false a missing group gives null; the deck itself comes from the group's
        /// GetDeck with the same flag.
        /// </summary>
        public static UserDeck GetUserDeck(int argDeckNo, DECK_TYPE argDeckType, bool argCreate = true)
        {
            var group = GetUserDeckGroup(argDeckNo, argCreate);
            if (group == null) return null;
            return group.GetDeck(argDeckType, argCreate);
        }

        public static UserDeck GetUserDeck(DECK_TYPE argDeckType, bool argCreate = true)
        {
            return GetUserDeck((int)selectedDeckNo, argDeckType, argCreate);
        }

        /// <summary>
        /// Always creates the group and deck if missing, but saves only when SetMember reports a
        /// change.
        /// </summary>
        public static bool SetUserDeckMember(int argDeckNo, DECK_TYPE argDeckType, int argIndex, int argUnitID)
        {
            var user = GetUserDeck(argDeckNo, argDeckType, true);
            if (user == null) return false;
            if (user.SetMember(argIndex, argUnitID))
            {
                s_dicUserDecks.SaveLocal();
                return true;
            }
            return false;
        }

        public static bool SetUserDeckMember(int argDeckNo, SlotInfo argSlotInfo, int argUnitID)
        {
            return SetUserDeckMember(argDeckNo, argSlotInfo.deckType, argSlotInfo.slotIndex, argUnitID);
        }

        public static bool SetUserDeckMember(SlotInfo argSlotInfo, int argUnitID)
        {
            return SetUserDeckMember((int)selectedDeckNo, argSlotInfo, argUnitID);
        }

        /// <summary>
        /// Uses the first slot the deck reports as empty; with the default argCreate of false, a
        /// deck never created gives false.
        /// </summary>
        public static bool SetUserDeckMemberEmptyIndex(DECK_TYPE argDeckType, int argUnitID, bool argCreate = false)
        {
            var user = GetUserDeck(argDeckType, argCreate);
            if (user == null) return false;
            int freeIndex = user.GetEmptyIndex();
            if (freeIndex < 0) return false;
            if (!user.SetMember(freeIndex, argUnitID)) return false;
            s_dicUserDecks.SaveLocal();
            return true;
        }

        /// <summary>
        /// This read creates the deck if missing; 0 means no deck.
        /// </summary>
        public static int GetUserDeckMemberID(int argDeckNo, DECK_TYPE argDeckType, int argIndex)
        {
            var user = GetUserDeck(argDeckNo, argDeckType, true);
            if (user == null) return 0;
            return user.GetMember(argIndex);
        }

        public static int GetUserDeckMemberID(SlotInfo argSlotInfo)
        {
            return GetUserDeckMemberID((int)selectedDeckNo, argSlotInfo.deckType, argSlotInfo.slotIndex);
        }

        /// <summary>
        /// Resolves the slot's unit ID to the owned entry; an ID that is not a key in userUnits
        /// gives null.
        /// </summary>
        public static UserUnit GetUserDeckMember(int argDeckNo, DECK_TYPE argDeckType, int argIndex)
        {
            return GetUserUnit(GetUserDeckMemberID(argDeckNo, argDeckType, argIndex));
        }

        public static UserUnit GetUserDeckMember(int argDeckNo, SlotInfo argSlotInfo)
        {
            return GetUserDeckMember(argDeckNo, argSlotInfo.deckType, argSlotInfo.slotIndex);
        }

        public static UserUnit GetUserDeckMember(SlotInfo argSlotInfo)
        {
            return GetUserDeckMember((int)selectedDeckNo, argSlotInfo.deckType, argSlotInfo.slotIndex);
        }

        /// <summary>
        /// Looks across all deck types of the group without creating it; a missing group gives
        /// false.
        /// </summary>
        public static bool IsUserDeckMember(int argDeckNo, int argUnitID)
        {
            var user = GetUserDeckGroup(argDeckNo, false);
            if (user == null) return false;
            return user.IsMember(argUnitID);
        }

        public static bool IsUserDeckMember(int argUnitID)
        {
            return IsUserDeckMember((int)selectedDeckNo, argUnitID);
        }

        /// <summary>
        /// -1 when the deck does not exist or the unit is not in it.
        /// </summary>
        public static int GetUserDeckMemberIndex(int argDeckNo, DECK_TYPE argDeckType, int argUnitID)
        {
            var user = GetUserDeck(argDeckNo, argDeckType, false);
            if (user == null) return -1;
            return user.GetMemberIndex(argUnitID);
        }

        public static int GetUserDeckMemberIndex(DECK_TYPE argDeckType, int argUnitID)
        {
            return GetUserDeckMemberIndex((int)selectedDeckNo, argDeckType, argUnitID);
        }

        /// <summary>
        /// Clears the unit's slot by writing 0, the value IsEmptySlot treats as empty; false if the
        /// deck is missing, the unit is absent or SetMember reports no change.
        /// </summary>
        public static bool UnsetUserDeckMember(DECK_TYPE argDeckType, int argUnitID, bool argCreate = false)
        {
            var user = GetUserDeck(argDeckType, argCreate);
            if (user == null) return false;
            int memberIndex = user.GetMemberIndex(argUnitID);
            if (memberIndex < 0) return false;

            if (user.SetMember(memberIndex, 0))
            {
                s_dicUserDecks.SaveLocal();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The deck type comes from the unit table, so only the deck matching the unit's own type
        /// in that deck group is touched.
        /// </summary>
        public static void UnsetUserDeckMember(int argDeckNo, int argUnitID)
        {
            var unitData = Unit.GetTableData(argUnitID);
            if (unitData == null) return;
            var user = GetUserDeck(argDeckNo, unitData.GetUnitDeckType(), false);
            if (user == null) return;
            int memberIndex = user.GetMemberIndex(argUnitID);
            if (memberIndex < 0) return;

            if (user.SetMember(memberIndex, 0))
            {
                s_dicUserDecks.SaveLocal();
            }
        }

        public static void UnsetUserDeckMember(int argUnitID)
        {
            UnsetUserDeckMember((int)selectedDeckNo, argUnitID);
        }

        /// <summary>
        /// -1 when the deck has not been created yet.
        /// </summary>
        public static int GetUserDeckEmptyIndex(DECK_TYPE argDeckType)
        {
            var user = GetUserDeck(argDeckType, false);
            if (user == null) return -1;
            return user.GetEmptyIndex();
        }

        public static bool IsEquipAvailable(DECK_TYPE argDeckType)
        {
            return GetUserDeckEmptyIndex(argDeckType) >= 0;
        }

        /// <summary>
        /// A slot counts as empty only when its deck exists and the member ID is zero or less; a
        /// missing deck reports not empty.
        /// </summary>
        public static bool IsEmptySlot(SlotInfo argSlotInfo)
        {
            var deck = GetUserDeck(argSlotInfo.deckType, false);
            if (deck == null || deck.GetMember(argSlotInfo.slotIndex) > 0) return false;
            return true;
        }

        /// <summary>
        /// Replaces argUnitID with argNewID in every deck of every deck group and saves once if any
        /// SetMember call reported a change.
        /// </summary>
        private static void SwitchDeckMember(int argUnitID, int argNewID)
        {
            var changed = false;
            using (var itDeck = s_dicUserDecks.value.Values.GetEnumerator())
            {
                while (itDeck.MoveNext())
                {
                    if (itDeck.Current == null || itDeck.Current.deckTypes == null) continue;
                    using (var itUser = itDeck.Current.deckTypes.Values.GetEnumerator())
                    {
                        while (itUser.MoveNext())
                        {
                            if (itUser.Current == null) continue;
                            int memberIndex = itUser.Current.GetMemberIndex(argUnitID);
                            if (itUser.Current.SetMember(memberIndex, argNewID))
                            {
                                changed = true;
                            }
                        }
                    }                    
                }
            }
            if (changed)
            {
                s_dicUserDecks.SaveLocal();
            }
        }

        #region UNITY FUNCTION

        /// <summary>
        /// Ignored on failure. Defaults are granted only when no units are owned, each placed into
        /// deck 1's hero deck at its array index whatever selectedDeckNo is; a repeated ID is
        /// granted once and its later slot stays unset.
        /// </summary>
        private void OnUserInitialized(bool argSuccess)
        {
            if (!argSuccess) return;

            // 기본 유닛 지급
            if (userUnits.Count == 0)
            {
                for (int ii = 0, max = m_defaultHeroes.Length; ii < max; ++ii)
                {
                    var user = AddUserUnit(m_defaultHeroes[ii]);
                    if (user == null) continue;
                    SetUserDeckMember(1, DECK_TYPE.HERO, ii, m_defaultHeroes[ii]);
                }
            }
        }

        private void OnUnitClassChanged(UserUnit argUserUnit, int argPrevID)
        {
            if (argUserUnit == null) return;
            SwitchDeckMember(argPrevID, argUserUnit.unitID);
        }

        /// <summary>
        /// Redeploys only edits to the selected deck, and only after the first deploy pass has set
        /// m_isInitialized.
        /// </summary>
        private void OnDeckChanged(UserDeck argDeck)
        {
            DebugEmpty.LogFormat("NHeroManager.OnDeckChanged({0}) - m_isInitialized = {1}", (argDeck != null ? argDeck.ToString() : "null"), m_isInitialized);
            if (!m_isInitialized) return;
            if (argDeck == null || argDeck.ID != (int)selectedDeckNo) return;
            DeployUnits(argDeck);
        }

        /// <summary>
        /// Spawn and level change both go through ApplyPassive, which adds only the difference from
        /// the last applied level, so a repeat at the same level changes nothing.
        /// </summary>
        private void OnUnitSpawned(NUnitObject argUnitObject)
        {
            ApplyPassive(argUnitObject);
        }

        private void OnUnitDespawned(NUnitObject argUnitObject, bool argBySkill)
        {
            DelPassive(argUnitObject);
        }

        private void OnUnitLevelChanged(NUnitObject argUnitObject)
        {
            ApplyPassive(argUnitObject);
        }

        /// <summary>
        /// Runs the group merge pass each time the play scene reports ready.
        /// </summary>
        private void OnSceneReady()
        {
            UnitClassBugCorrectProcess();
        }

        /// <summary>
        /// Removes the same seven handlers Start adds, so a destroyed instance stops receiving the
        /// static events.
        /// </summary>
        private void OnDestroy()
        {
            UserUnit.onClassChange.Delete(OnUnitClassChanged);
            UserDeck.onChanged.Delete(OnDeckChanged);
            NUnitObject.onSpawned.Delete(OnUnitSpawned);
            NUnitObject.onDespawned.Delete(OnUnitDespawned);
            NUnitObject.onLevelChanged.Delete(OnUnitLevelChanged);
            NUserManager.isInitialized.DelObserver(OnUserInitialized);
            PlayScene.onSceneReady.Delete(OnSceneReady);
        }

        private void Start()
        {
            UserUnit.onClassChange.Add(OnUnitClassChanged);
            UserDeck.onChanged.Add(OnDeckChanged);
            NUnitObject.onSpawned.Add(OnUnitSpawned);
            NUnitObject.onDespawned.Add(OnUnitDespawned);
            NUnitObject.onLevelChanged.Add(OnUnitLevelChanged);
            NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
            PlayScene.onSceneReady.Add(OnSceneReady);
        }

        public static AsyncGroupHandle ReqPreloadUnits()
        {
            // Null when no manager instance exists.
            if (Instance == null) return null;
            return Instance.PreloadUnits();
        }

        #endregion

        /// <summary>
        /// Starts one asynchronous pool preload per owned unit, using the table's resourceID, or
        /// the unit ID when the table has no entry; preloads that return no handle are left out, so
        /// the group may be empty.
        /// </summary>
        private AsyncGroupHandle PreloadUnits()
        {
            AsyncGroupHandle loadGroup = new AsyncGroupHandle();
            using (var it = userUnits.Values.GetEnumerator())
            {
                while (it.MoveNext())
                {
                    if (it.Current == null) continue;
                    Unit unitData = Unit.GetTableData(it.Current.unitID);
                    int resourceID = unitData != null ? unitData.resourceID : it.Current.unitID;
                    AsyncHandle loadHandle = NPoolManager.PreloadPoolAsync(ResourceCategoryType.Character, resourceID.ToString(), 1);
                    if (loadHandle == null) continue;
                    loadGroup.Add(loadHandle);
                }
            }
            return loadGroup;
        }

        /// <summary>
        /// Linear search over deployed heroes by OriginalUnitId, not by slot.
        /// </summary>
        private NUnitHero GetDeployedHero(int argUnitID)
        {
            using (var it = m_dicDeployedHeroes.Values.GetEnumerator())
            {
                while (it.MoveNext())
                {
                    if (it.Current == null) continue;
                    if (it.Current.OriginalUnitId == argUnitID) return it.Current;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds only objects placed by a deploy pass.
        /// </summary>
        private NUnitObject GetDeployedUnit(int argUnitID)
        {
            NUnitObject unit = null;
            m_dicDeployedAllUnits.TryGetValue(argUnitID, out unit);
            return unit;
        }

        /// <summary>
        /// Despawns captains only, leaving heroes and towers in place, and raises none of the
        /// deploy events.
        /// </summary>
        public static void ClearCaptains()
        {
            if (Instance == null) return;
            Instance.ClearDeployedUnits(Instance.m_dicDeployedCaptains);
        }

        private void ClearDeployedUnits()
        {
            ClearDeployedUnits(m_dicDeployedHeroes);
            ClearDeployedUnits(m_dicDeployedTowers);
            ClearDeployedUnits(m_dicDeployedCaptains);
        }

        /// <summary>
        /// Despawns every object of the map through the scratch backup, removes each from the
        /// all-units map by OriginalUnitId, then empties the map; no deploy events are raised.
        /// </summary>
        private void ClearDeployedUnits<T>(Dictionary<int, T> argSource) where T : NUnitObject
        {
            if (argSource == null) return;
            BackupDeployedUnits(m_dicDeployedUnitsBackup, argSource);
            using (var it = m_dicDeployedUnitsBackup.Values.GetEnumerator())
            {
                while (it.MoveNext())
                {
                    if (it.Current == null) continue;
                    it.Current.OnDespawn();
                    m_dicDeployedAllUnits.Remove(it.Current.OriginalUnitId);
                }
            }
            argSource.Clear();
        }

        /// <summary>
        /// Replaces the backup's contents with the source's entries under the same keys.
        /// </summary>
        private void BackupDeployedUnits<T>(Dictionary<int, NUnitObject> argBackup, Dictionary<int, T> argSource) where T : NUnitObject
        {
            argBackup.Clear();
            using (var it = argSource.GetEnumerator())
            {
                while (it.MoveNext())
                {
                    argBackup.Add(it.Current.Key, it.Current.Value);
                }
            }
        }

        /// <summary>
        /// Removes and returns the first entry of type T with this OriginalUnitId; the removal is
        /// followed at once by a return, so the enumerator is not advanced after the change.
        /// </summary>
        private T PopUnit<T>(Dictionary<int, NUnitObject> argHeroes, int argUnitID) where T : NUnitObject
        {
            using (var it = argHeroes.GetEnumerator())
            {
                while (it.MoveNext())
                {
                    var u = it.Current.Value as T;
                    if (u != null && u.OriginalUnitId == argUnitID)
                    {
                        argHeroes.Remove(it.Current.Key);
                        return u;
                    }
                }
            }
            return null;
        }

        public static void ReqDeployUnits()
        {
            if (Instance == null) return;
            Instance.DeployUnits();
        }

        /// <summary>
        /// Redeploys all three deck types of the selected deck, creating any missing deck first.
        /// </summary>
        private void DeployUnits()
        {
            DebugEmpty.Log("NHeroManager.DeployUnits");
            DeployUnits(GetUserDeck(DECK_TYPE.HERO, true));
            DeployUnits(GetUserDeck(DECK_TYPE.TOWER, true));
            DeployUnits(GetUserDeck(DECK_TYPE.CAPTAIN, true));
        }

        public static void ReqDeployUnits(UserDeck argDeck)
        {
            if (Instance == null) return;
            Instance.DeployUnits(argDeck);
        }

        public static void ReqDeployUnits(DECK_TYPE argDeckType, int[] argMembers)
        {
            if (Instance == null) return;
            Instance.DeployUnits(argDeckType, argMembers);            
        }

        private void DeployUnits(UserDeck argDeck)
        {
            if (argDeck == null) return;
            DeployUnits(argDeck.type, argDeck.members);            
        }

        /// <summary>
        /// Deck types other than HERO, TOWER and CAPTAIN match no case and nothing happens.
        /// </summary>
        private void DeployUnits(DECK_TYPE argDeckType, int[] argMembers)
        {
            switch (argDeckType)
            {
                case DECK_TYPE.HERO: DeployUnits<NUnitHero>(argDeckType, argMembers, m_dicDeployedHeroes); break;
                case DECK_TYPE.TOWER: DeployUnits<NUnitTower>(argDeckType, argMembers, m_dicDeployedTowers); break;
                case DECK_TYPE.CAPTAIN: DeployUnits<NUnitCaptain>(argDeckType, argMembers, m_dicDeployedCaptains); break;
            }
        }

        public static void ReqClearUnits(DECK_TYPE argDeckType)
        {
            if (Instance == null) return;
            Instance.ClearUnits(argDeckType);
        }

        /// <summary>
        /// Clearing is a deploy pass with no members, so every object of that type is despawned and
        /// the deploy events still fire.
        /// </summary>
        private void ClearUnits(DECK_TYPE argDeckType)
        {
            switch (argDeckType)
            {
                case DECK_TYPE.HERO: DeployUnits<NUnitHero>(argDeckType, null, m_dicDeployedHeroes); break;
                case DECK_TYPE.TOWER: DeployUnits<NUnitTower>(argDeckType, null, m_dicDeployedTowers); break;
                case DECK_TYPE.CAPTAIN: DeployUnits<NUnitCaptain>(argDeckType, null, m_dicDeployedCaptains); break;
            }
        }

        //--------------------------------------------------------------
        //
        // 덱의 종류에 맞게 유닛을 배치합니다.
        //
        //--------------------------------------------------------------
        private void DeployUnits<T>(DECK_TYPE argDeckType, int[] argMembers, Dictionary<int, T> argContainer) where T : NUnitObject
        {
            // Old objects are moved to the backup and the container emptied; each slot index ii
            // then either reuses a backed-up object with the same unit ID, placed again at that
            // slot's transform, or spawns a new one. Whatever is left in the backup was dropped
            // from the deck and is despawned. Example: deck [5, 7] becoming [7, 9] reuses 7 at
            // slot 0, spawns 9 at slot 1, despawns 5 and raises onEquippedNewUnit.
            bool spawned = false;
            bool despawned = false;
            DebugEmpty.LogFormat("NHeroManager.DeployUnits<{0}>({1})", typeof(T).ToString(), argDeckType);
            if (!m_isInitialized)
            {                
                // The first pass of any deck type marks the manager initialized, which enables
                // OnDeckChanged.
                m_isInitialized = true;
            }
            // Deck에서 사용하지 않을 경우 소환된 유닛에서 제거 필요함
            BackupDeployedUnits(m_dicDeployedUnitsBackup, argContainer);
            argContainer.Clear();
            if (argMembers != null)
            {
                for (int ii = 0, max = argMembers.Length; ii < max; ++ii)
                {
                    var user = GetUserUnit(argMembers[ii]);
                    // IDs not in userUnits and slots without a map transform are skipped, leaving
                    // no container entry for that index.
                    if (user == null) continue;
                    var tfPos = NMapSettings.ReqGetUnitTransform(argDeckType, ii);
                    if (tfPos == null) continue;
                    var unit = PopUnit<T>(m_dicDeployedUnitsBackup, user.unitID);
                    if (unit != null)
                    {
                        // Reused objects count as neither spawned nor despawned and keep their
                        // all-units entry.
                        SpawnUnit(unit, tfPos);
                    }
                    else
                    {
                        unit = SpawnUnit<T>(user, tfPos);
                        if (unit == null) continue;
                        // New objects are registered by OriginalUnitId; a spawn that returns null
                        // is skipped.
                        m_dicDeployedAllUnits[unit.OriginalUnitId] = unit;
                        spawned = true;
                    }
                    if (unit != null)
                    {
                        argContainer[ii] = unit;
                    }
                }
            }
            //Despawn 처리
            using (var itu = m_dicDeployedUnitsBackup.Values.GetEnumerator())
            {
                while (itu.MoveNext())
                {
                    if (itu.Current == null) continue;
                    itu.Current.OnDespawn();
                    m_dicDeployedAllUnits.Remove(itu.Current.OriginalUnitId);
                    despawned = true;
                }
            }

            // onEquippedNewUnit takes priority when a pass both spawns and despawns.
            if (spawned)
            {
                onEquippedNewUnit.Call();
            }
            else if (despawned)
            {
                onUnequipedUnit.Call();
            }
            onDeckDeployed.Call(argDeckType, argMembers);
        }

        // 유닛 소환하며 생성강
        private T SpawnUnit<T>(UserUnit argUnit, Transform argTfPos) where T : NUnitObject
        {
            // Spawns at the owned unit's level on the left player layer and team, passing this
            // manager's transform; the cast gives null when the object is not a T, and SpawnUnit
            // ignores that null.
            if (argUnit == null) return null;
            DebugEmpty.LogFormat("NHeroManager.SpawnUnit<{0}>({1})", typeof(T).ToString(), argUnit.unitID);
            //원본 유닛 ID를 사용하도록 수정
            T unitObject = UnitObjectManager.SpawnUnit(argUnit.unitID, NConstant.Layer.PlayerLeft, TeamSide.PlayerLeft, argUnit.level, transform, 0f) as T;
            SpawnUnit(unitObject, argTfPos);            
            return unitObject;
        }

        //소환된 유닛 컨트롤 할 수 있도록 정보 설정
        private void SpawnUnit(NUnitObject argUnit, Transform argTfPos)
        {
            // Also used to place reused objects again; with no transform the unit goes to the
            // origin with a zero forward vector.
            if (argUnit == null) return;
            Vector3 posSpawn = Vector3.zero;
            Vector3 forward = Vector3.zero;
            if (argTfPos != null)
            {
                posSpawn = argTfPos.position;
                forward = argTfPos.forward;
            }
            argUnit.OnSpawn(posSpawn, forward, null, 0);
        }

        //소환된 영웅 확인
        public static NUnitHero GetHeroObject(int argUnitID)
        {
            if (Instance == null) return null;
            return Instance.GetDeployedHero(argUnitID);
        }

        //소환된 유닛 확인
        public static NUnitObject GetUnitObject(SlotInfo argSlotInfo)
        {
            // Resolves the slot of the selected deck to the owned unit, then to its deployed
            // object.
            var user = GetUserDeckMember(argSlotInfo);
            if (user == null) return null;
            return GetUnitObject(user.unitID);
        }

        public static NUnitObject GetUnitObject(int argUnitID)
        {
            if (Instance == null) return null;
            return Instance.GetDeployedUnit(argUnitID);
        }

        /// <summary>
        /// Last passive level applied per artifact ID, shared by all units, so two allied units
        /// with the same artifact use one entry.
        /// </summary>
        private static Dictionary<int, int> s_dicApplyPassiveLevels = new Dictionary<int, int>();
        private static void ApplyPassive(NUnitObject argUnitObject)
        {
            // Only allied units with a passive artifact count. The level is capped at maxLevel
            // when that is positive: previous 2, unit level 5, maxLevel 3 gives next level 3, and
            // each option adds GetStat(3) minus GetStat(2).
            if (argUnitObject == null || !argUnitObject.IsAlly) return;
            Unit unit = Unit.GetTableData(argUnitObject.OriginalUnitId);
            if (unit == null) return;
            NArtifact passiveArti = unit.passiveArtifact;
            if (passiveArti == null) return;

            int prevLevel = 0;
            s_dicApplyPassiveLevels.TryGetValue(passiveArti.Id, out prevLevel);
            int nextLevel = passiveArti.maxLevel > 0 ? Mathf.Min(passiveArti.maxLevel, argUnitObject.UnitLevel) : argUnitObject.UnitLevel;
            if (prevLevel == nextLevel) return;

            s_dicApplyPassiveLevels[passiveArti.Id] = nextLevel;

            using (var it = passiveArti.optionList.GetEnumerator())
            {
                while (it.MoveNext())
                {
                    float prevStat = it.Current.GetStat(prevLevel);
                    float nextStat = it.Current.GetStat(nextLevel);
                    float delta = nextStat - prevStat;
                    NOptionStat.AddOption(it.Current.option, delta);
                }
            }
        }

        /// <summary>
        /// Subtracts each option's full stat at the last applied level and resets the entry to 0;
        /// nothing happens when no level above zero was recorded.
        /// </summary>
        private static void DelPassive(NUnitObject argUnitObject)
        {
            if (argUnitObject == null || !argUnitObject.IsAlly) return;
            Unit unit = Unit.GetTableData(argUnitObject.OriginalUnitId);
            if (unit == null) return;
            NArtifact passiveArti = unit.passiveArtifact;
            if (passiveArti == null) return;

            int prevLevel = 0;
            s_dicApplyPassiveLevels.TryGetValue(passiveArti.Id, out prevLevel);
            if (prevLevel <= 0) return;

            s_dicApplyPassiveLevels[passiveArti.Id] = 0;

            using (var it = passiveArti.optionList.GetEnumerator())
            {
                while (it.MoveNext())
                {
                    float prevStat = it.Current.GetStat(prevLevel);
                    NOptionStat.AddOption(it.Current.option, -prevStat);
                }
            }
        }

        /// <summary>
        /// Saves units only when EquipChange reports success.
        /// </summary>
        public static bool ReqEquipItem(string argUniqueID, int argUnitID, int argIndex)
        {
            var user = GetUserUnit(argUnitID);
            if (user == null) return false;

            if (!user.EquipChange(argUniqueID, argIndex)) return false;

            s_dicUserUnits.SaveLocal();
            return true;
        }

        /// <summary>
        /// Saves units only when UnequipItem reports success.
        /// </summary>
        public static bool ReqUnequipItem(string argUniqueID, UserUnit argUserUnit)
        {
            if (argUserUnit == null) return false;

            if (!argUserUnit.UnequipItem(argUniqueID)) return false;   
            
            s_dicUserUnits.SaveLocal();
            return true;
        }

        // 영웅의 전직구조 변경으로 인한 i. 영웅 중복 ii. 영웅 재화 사용 수량 재조정
        private void UnitClassBugCorrectProcess()
        {
            // In this first pass deleteIDs holds groups seen once; a group met again is added to
            // bugGroupIDs a single time.
            var deleteIDs = new List<int>();
            var bugGroupIDs = new List<int>();
            using (var it = userUnits.Values.GetEnumerator())
            {
                while (it.MoveNext())
                {
                    if (it.Current == null) continue;
                    var unitData = Unit.GetTableData(it.Current.unitID);
                    if (unitData == null) continue;
                    if (deleteIDs.Contains(unitData.groupID))
                    {
                        if (!bugGroupIDs.Contains(unitData.groupID))
                        {
                            bugGroupIDs.Add(unitData.groupID);
                        }
                    }
                    else
                    {
                        deleteIDs.Add(unitData.groupID);
                    }
                }
            }

            // Emptied so the list can now collect unit IDs to remove.
            deleteIDs.Clear();

            var dicCurrency = new Dictionary<CURRENCY, double>(CurrencyComparer.Instance);

            using (var itGroupID = bugGroupIDs.GetEnumerator())
            {
                while (itGroupID.MoveNext())
                {
                    // Within each group the entry with the highest unit ID is kept with its level,
                    // and every other entry becomes removeUnit with its own level. Example: units
                    // 101 at level 3 then 102 at level 5 keep 102 and remove 101.
                    int groupID = itGroupID.Current;
                    int userLevel = 0;
                    Unit unitData = null;
                    // Reset per group, so each group captures its own base price.
                    CurrencyAmount currBuyBase = CurrencyAmount.empty;
                    using (var it = userUnits.Values.GetEnumerator())
                    {
                        while (it.MoveNext())
                        {
                            if (it.Current == null) continue;
                            var tempData = Unit.GetTableData(it.Current.unitID);
                            if (tempData == null || tempData.groupID != groupID) continue;
                            Unit removeUnit = null;
                            int removeLevel = 0;
                            if (unitData == null || unitData.Id < it.Current.unitID)
                            {
                                removeUnit = unitData;
                                removeLevel = userLevel;
                                unitData = tempData;
                                userLevel = it.Current.level;
                            }
                            else
                            {
                                removeUnit = tempData;
                                removeLevel = it.Current.level;
                            }

                            if (removeUnit != null)
                            {
                                // Refunds the level-up prices for levels 1 to one below the
                                // removed level, the steps ReqLevelUpUserUnit charges; level 3
                                // refunds GetLevelUpPrice(1) and GetLevelUpPrice(2).
                                for (int ii = 1; ii < removeLevel; ++ii)
                                {
                                    CurrencyAmount currAmount = removeUnit.GetLevelUpPrice(ii);
                                    dicCurrency[currAmount.type] = dicCurrency.SafeGetAt(currAmount.type) + currAmount.amount;
                                }

                                // Gem bonus by the removed unit's class tree depth: 150 above 1,
                                // 50 at 1, none at 0 or below.
                                int addGem = 0;
                                int depth = removeUnit.GetClassTreeDepth();
                                if (depth > 1) addGem = 150;
                                else if (depth > 0) addGem = 50;

                                // The buy price of the first removed unit's base class is captured
                                // once per group and then added for every removed unit of that
                                // group.
                                if (currBuyBase.isEmpty)
                                {
                                    Unit baseClassUnit = removeUnit.baseClass;
                                    if (baseClassUnit != null)
                                    {
                                        currBuyBase = baseClassUnit.buyPrice;
                                    }
                                }

                                if (!currBuyBase.isEmpty)
                                {
                                    dicCurrency[currBuyBase.type] = dicCurrency.SafeGetAt(currBuyBase.type) + currBuyBase.amount;
                                }
                                dicCurrency[CURRENCY.GEM] = dicCurrency.SafeGetAt(CURRENCY.GEM) + addGem;
                                deleteIDs.Add(removeUnit.Id);
                            }
                        }
                    }
                }
            }

            // Removal runs after all scanning, so userUnits is not changed while enumerated; each
            // removed ID is also cleared from the selected deck.
            bool removed = false;
            using (var it = deleteIDs.GetEnumerator())
            {
                while (it.MoveNext())
                {
                    if (s_dicUserUnits.value.Remove(it.Current))
                    {
                        NHeroManager.UnsetUserDeckMember(it.Current);
                        removed = true;
                    }
                }
            }

            // The dialog and payout happen only when some unit was removed; amounts were summed
            // per currency type, so each type is paid once.
            if (removed)
            {
                var rw = UIPopupGlobal<UIDialogRewards>.GetPopup();
                if (rw != null)
                {
                    rw.ClearRewards();
                    rw.SetTitle("영웅 전직 버그 보상 및 복구");
                    rw.SetMessage("TXT_HERO_CLASS_BUG_FIXED");
                    rw.Open();
                }

                using (var it = dicCurrency.GetEnumerator())
                {
                    while (it.MoveNext())
                    {
                        CurrencyAmount currAmount = new CurrencyAmount(it.Current.Key, it.Current.Value);
                        NUserManager.AddMoney(currAmount, "영웅전직버그복구");
                        if (rw != null)
                        {
                            rw.AddRewardCurrency(currAmount);
                        }
                    }
                }
                // Deck changes were saved by UnsetUserDeckMember; this saves the removed units.
                s_dicUserUnits.SaveLocal();
            }
        }
    }
}
