/*
 * Keeps the player's saved progress and currencies as cloud-stored encrypted observable values,
 * and adds runtime state for mana, auto play, battle speed, the screen saver, deck slot counts and
 * an ad gold bonus, all exposed through static members. Start subscribes the instance handlers and
 * runs OnLoadComplete once SDK data is loaded, at once if it already is. That seeds a new account,
 * rebuilds the player level from stored experience, applies the castle level to slot counts and
 * mana, re-initialises passives and only then sets isInitialized. Update ticks raid keys,
 * auto-play time, the speed ticket and idle detection every frame. Currency changes pass through
 * AddMoney, which ApplyPrice and ApplyReward build on; OnQuit removes the handlers that Start and
 * OnGameState add.
 */
using ObvaTro;
using ObvaTro.CloudOnce;
using ObvaTro.EncryptType;
using static ObvaTro.EventEx;
using ObvaTro.ObservableType;
using Syleto.Obnenor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// Nearly all state is static, so the instance is needed mainly for Unity callbacks, the mana
    /// coroutine and the two serialized settings (start gold and screen-saver delay).
    /// </summary>
    public class NUserManager : MonoSingleton<NUserManager>
    {
        //============================================
        // 값 관련
        //============================================

        //---------------------------
        // 클라우드 데이터

        // 현재 플레이 정보
        private static readonly CloudObEncLong s_iPlayerExp = new CloudObEncLong("CLOUD_PLAYER_EXP", PersistenceType.Highest, 0L);
        /// <summary>
        /// Stage starts at 0 in storage and is set to 1 by OnLoadComplete for a new account;
        /// ClearStage is the only place here that advances it.
        /// </summary>
        private static readonly CloudObEncInt s_iCurrentStage = new CloudObEncInt("CLOUD_CURRENT_STAGE", PersistenceType.Highest, 0);

        // 재화
        private static readonly CloudObEncInt s_iUserMedal = new CloudObEncInt("CLOUD_USER_GEM", PersistenceType.Latest, 0);
        /// <summary>
        /// Gold is the only currency held as a double; the other currencies are ints, and AddMoney
        /// casts amounts to int for them, dropping any fraction.
        /// </summary>
        private static readonly CloudObEncDouble s_dUserGold = new CloudObEncDouble("CLOUD_USER_GOLD", PersistenceType.Latest, 0L);
        private static readonly CloudObEncInt s_iUserSkillPoint = new CloudObEncInt("CLOUD_USER_SKILL_POINT", PersistenceType.Latest, 0);
        private static readonly CloudObEncInt s_iUserItemChest = new CloudObEncInt("CLOUD_USER_ITEM_CHEST", PersistenceType.Latest, 0);
        private static readonly CloudObEncInt s_iUserItemUpStone = new CloudObEncInt("CLOUD_USER_ITEM_UPGRADE_STONE", PersistenceType.Latest, 0);
        private static readonly CloudObEncInt s_iUserGem = new CloudObEncInt("CLOUD_USER_GEM_CASH", PersistenceType.Latest, 0);

        // 성
        private static readonly CloudObEncInt s_iCastleLevel = new CloudObEncInt("CLOUD_CASTLE_LEVEL", PersistenceType.Highest, 0);

        // 궁수
        private static readonly CloudObEncInt s_iArcherLevel = new CloudObEncInt("CLOUD_ARCHER_LEVEL", PersistenceType.Highest, 0);

        //---------------------------
        // 공유데이터
        public static EventEx.Value<bool> isInitialized = new EventEx.Value<bool>(false);
        private const int RAID_KEY_MAX_COUNT = 3;
        private const float RAID_KEY_REGEN_TIME = 10800f;
        /// <summary>
        /// Raid keys are capped at RAID_KEY_MAX_COUNT and regenerate over RAID_KEY_REGEN_TIME; the
        /// counter only advances because Update calls s_iRaidKey.Update every frame.
        /// </summary>
        private static readonly CloudGenPoint s_iRaidKey = new CloudGenPoint("CLOUD_USER_RAID_KEY", RAID_KEY_MAX_COUNT, RAID_KEY_REGEN_TIME, true);

        //---------------------------
        public static EventEx.Type onFirstPlay;

        //---------------------------
        // 현재 플레이 정보
        // SET
        // CLEAR
        // FAILED
        private static NUserLevel s_userLevelData = null;
        /// <summary>
        /// Not cloud-saved: it is re-derived from the stored experience on every load by
        /// ApplyPlayerExp.
        /// </summary>
        private static readonly ObEncInt s_iPlayerLevel = new ObEncInt(); // 플레이어 레벨, UI용
        public static EventEx.Type<int> onNotEnoughPlayerLevel;
        public static EventEx.Type<int, bool, string> onNotEnoughStageProgress;
        public static EventEx.Type<int> onNotEnoughStageClear;
        public static EventEx.Type<int, int, int> onPlayerLevelUpRewarded;

        //---------------------------
        // 재화
        // MONEY_CHANGED
        // PRICE_APPLIED
        public static EventEx.Type<CURRENCY, double, string> onMoneyChanged;
        public static EventEx.Type<CURRENCY, double> onNotEnoughCurrency;
        /// <summary>
        /// Only applied when OnLoadComplete detects a new account (castle level below 1).
        /// </summary>
        [SerializeField] private int m_iStartGold = 1000;

        //---------------------------
        // 성
        private const int CASTLE_UNIT_ID = 100000;
        public static EventEx.Type<DECK_TYPE, int> onSlotCount;

        //---------------------------
        // MP
        public static EventEx.Type<float> onUseMana;
        public static EventEx.Type<float> onNotEnoughMana;
        /// <summary>
        /// Set by OnStatOption; CoRegenMana reads it once when it starts, so a change takes effect
        /// on the next regeneration run.
        /// </summary>
        private float m_fManaRegenPerSec; // 초당 mp 회복량
        private Coroutine m_coRegenMana;

        //---------------------------
        // 카메라
        private const string DEFAULT_LOBBY_CAMERA = "QUARTER";
        private const string DEFAULT_PLAY_CAMERA = "TOP";
        private const float DEFAULT_CAMERA_MOVE_DURATION = 1f;

        //---------------------------
        // 자동백
        // ADD_AUTO_PLAY_REMAIN_TIME
        public static EventEx.Type<float> onAddAutoPlayTime;

        //---------------------------
        // 화면보호기
        private const int FRAME_RATE_SCREEN_SAVE = 10;
        /// <summary>
        /// Seconds without a touch, while auto play is on, before UpdateDetectInput enables the
        /// screen saver.
        /// </summary>
        [SerializeField] private float m_fEnterScreenSave = 30f;
        private float m_fLastInput;

        //---------------------------
        // 전투 속도
        // SPEED_SEASON_ADDED
        public static EventEx.Type<DateTime> onSpeedSeasonTicketEnd;

        //---------------------------
        // 광고 보너스
        public static EventEx.Type<double> onGoldAdBonus;
        public static EventEx.Type<double> onGoldAdBonusRewarded;
        /// <summary>
        /// Exit-count thresholds for ProcessGoldAdBonus: the bonus is offered from the 5th
        /// ExitBattle on, switches to the high amount from the 10th, and only ReqRewardWatchAdGold
        /// resets the count.
        /// </summary>
        private const int GOLD_AD_BONUS_INTERVAL = 5;
        private const int GOLD_AD_BONUS_START_STAGE = 3;
        private const int GOLD_AD_BONUS_HIGH_COUNT = 10;

        //---------------------------
        // 프레임 최적화
        private const int OPTIMIZE_FRAME_RATE = 30;
        public static EventEx.Type onAutoFxOffOnLowFrame;

        //============================================
        // 속성
        //============================================

        //----------------
        // 현재 플레이 정보
        // GET/SET :: currentStage
        // GET :: playerLevel
        // GET :: playerExp 
        public static ObEncLong playerExp { get { return s_iPlayerExp.observer; } }
        public static ObEncInt currentStage { get { return s_iCurrentStage.observer; } }
        public static NUserLevel playerLevelData { get { return s_userLevelData; } }
        public static ObEncInt playerLevel { get { return s_iPlayerLevel; } }

        //----------------
        // 재화
        // GET/SET :: 재화속성들 
        public static ObEncInt userMedal { get { return s_iUserMedal.observer; } }
        public static ObEncDouble userGold { get { return s_dUserGold.observer; } }
        public static ObEncInt userSP { get { return s_iUserSkillPoint.observer; } }
        public static ObEncInt userItemChest { get { return s_iUserItemChest.observer; } }
        public static ObEncInt userItemUpStone { get { return s_iUserItemUpStone.observer; } }
        public static ObEncInt userRaidKey { get { return s_iRaidKey.pointObserver; } }
        public static ObInt userRaidKeyGenRemainSeconds { get { return s_iRaidKey.remainSeconds; } }
        public static ObEncInt userGem { get { return s_iUserGem.observer; } }

        //----------------
        // 궁수
        private static Unit s_archerData = null;
        private static int s_iArcherDataLevel = 0;
        /// <summary>
        /// Cached unit data for the archer, reloaded from the table only when the archer level
        /// rises above the cached level; the cache starts at level 0, so the first read always
        /// loads.
        /// </summary>
        public static Unit archerData
        {
            get
            {
                int iLv = archerLevel;
                if (iLv > s_iArcherDataLevel)
                {
                    // Example: cache at level 6 and archer now level 7, so the unit for level 7 is
                    // fetched and the cache level becomes 7; later reads at level 7 reuse it.
                    s_archerData = Unit.GetTableData(Archer.GetArcherUnitID(iLv));
                    s_iArcherDataLevel = iLv;
                }
                return s_archerData;
            }
        }
        public static ObEncInt archerLevel { get { return s_iArcherLevel.observer; } }

        //----------------
        // 성
        private static Unit s_castleData = null;
        /// <summary>
        /// Castle unit data is fetched from the table once on first read and kept for the rest of
        /// the session.
        /// </summary>
        public static Unit castleData
        {
            get
            {
                if (s_castleData == null)
                    s_castleData = Unit.GetTableData(CASTLE_UNIT_ID);
                return s_castleData;
            }
        }
        public static ObEncInt castleLevel { get { return s_iCastleLevel.observer; } }
        // SLOT_COUNT_CHANGED : DECK_TYPE.HERO
        public static ObEncInt unitSlotCount { get { return GetSlotCount(DECK_TYPE.HERO); } }
        // SLOT_COUNT_CHANGED : DECK_TYPE.TOWER
        public static ObEncInt towerSlotCount { get { return GetSlotCount(DECK_TYPE.TOWER); } }
        // SLOT_COUNT_CHANGED : DECK_TYPE.CAPTAIN
        public static ObEncInt captainSlotCount { get { return GetSlotCount(DECK_TYPE.CAPTAIN); } }

        //----------------
        // MP
        public static ObEncFloat manaMax { get { return s_fMaxMana; } }
        public static ObEncFloat manaCurrent { get { return s_fCurMana; } }

        //----------------
        // 카메라
        public static PrefsString selectedLobbyCamera = new PrefsString("PREFS_LOBBY_CAMERA", DEFAULT_LOBBY_CAMERA);
        public static PrefsString selectedPlayCamera = new PrefsString("PREFS_PLAY_CAMERA", DEFAULT_PLAY_CAMERA);

        //----------------
        // 자동백
        private static readonly CloudObEncFloat s_fAutoPlayRemainTime = new CloudObEncFloat("CLOUD_AUTO_PLAY_REMAIN_TIME", PersistenceType.Latest, 0f);
        /// <summary>
        /// True while any stored auto-play time is left, even if auto play is not currently
        /// running.
        /// </summary>
        public static bool isRemainAutoPlay { get { return s_fAutoPlayRemainTime.value > 0f; } }
        // GET/SET
        private static readonly ObEncBool s_bIsAutoPlay = new ObEncBool();
        public static ObEncBool isAutoPlay { get { return s_bIsAutoPlay; } }
        private static readonly ObInt s_iAutoPlayRemainSec = new ObInt(0);
        public static ObInt autoPlayRemainTime { get { return s_iAutoPlayRemainSec; } }

        //----------------
        // 화면보호기
        private static readonly ObEncBool s_bScreenSave = new ObEncBool();
        public static ObEncBool isScreenSave { get { return s_bScreenSave; } }

        //----------------
        // 전투 속도
        public static PrefsInt battleSpeed = new PrefsInt("PREFS_BATTLE_PLAY_SPEED");
        /// <summary>
        /// The default DateTime.MinValue is earlier than any real time, so an account that never
        /// bought a ticket is treated as expired.
        /// </summary>
        private static readonly CloudValueDateTime s_dateSpeedSeasonTicketEnd = new CloudValueDateTime("CLOUD_SPEED_SEASON_TICKET_END", PersistenceType.Highest, DateTime.MinValue);
        public static DateTime speedSeasonTicketEndTime { get { return s_dateSpeedSeasonTicketEnd.value; } }
        private static readonly ObBool s_bIsInSpeedSeasonTicket = new ObBool(false);
        public static ObBool isInSpeedSeasonTicket { get { return s_bIsInSpeedSeasonTicket; } }
        private static readonly ObInt s_iSpeedSeasonTicketRemainSec = new ObInt(0);
        public static ObInt speedSeasonTicketRemainTime { get { return s_iSpeedSeasonTicketRemainSec; } }

        //----------------
        // 광고 보너스
        private static int s_iExitCount = 0;
        /// <summary>
        /// Last bonus amount offered by ProcessGoldAdBonus; ReqRewardWatchAdGold pays exactly this
        /// value.
        /// </summary>
        private static EncDouble s_goldAdBounsAmount = 0;

        //----------------
        // 옵션
        public static PrefsBool optUseEffects = new PrefsBool("PREFS_OPTION_USE_EFFECTS", true);

        //============================================
        // 메소드 - UNITY
        //============================================
        protected override void OnQuit()
        {
            // The removals below match the subscriptions made in Start, plus the low-frame handler
            // that OnGameState may have added during a battle.
            base.OnQuit();

            // OFF
            onUseMana.Delete(OnUseMana);
            CameraInGame.onActiveCamera.Delete(OnActiveCamera);
            CameraInGame.onStartCameraMove.Delete(OnStartMoveCamera);
            NOptionStat.onOption.Delete(OnStatOption);
            ObnenorSDKManager.onLoadComplete.Delete(OnLoadComplete);
            NGameController.onGameState.Delete(OnGameState);
            FrameRateManager.onLowFrameDetected.Delete(OnLowFrameDetected);
        }

        private void Start()
        {
            // ON : 이미 활성화된 오브젝트일 경우, LinkObject에 대응하지 않음
            // Awake에서 ON은 1000% 오류남

            // MP
            onUseMana.Add(OnUseMana);

            // 카메라
            CameraInGame.onActiveCamera.Add(OnActiveCamera);
            CameraInGame.onStartCameraMove.Add(OnStartMoveCamera);

            // 스탯
            NOptionStat.onOption.Add(OnStatOption);

            // 초기화
            ObnenorSDKManager.onLoadComplete.Add(OnLoadComplete);
            // Covers the case where the SDK finished loading before this subscription, so
            // initialisation still runs.
            if (ObnenorSDKManager.isDataLoaded)
                OnLoadComplete();

            // 속도최적화
            NGameController.onGameState.Add(OnGameState);
        }

        private void Update()
        {
            // 레이드키
            s_iRaidKey.Update();

            // 자동전투
            UpdateAutoPlay();

            // 주간이용권
            UpdateSpeedSeasonTicket();

            // 화면보호기
            UpdateDetectInput();
        }

        //============================================
        // 메소드 - 현재 플레이 정보
        //============================================
        // SET
        public static void StartStage()
        {
            // Logs the stage being played; the stage only advances in ClearStage.
            NLogManager.LogStageStart(currentStage);
        }

        // CLEAR
        public static void FailedStage()
        {
            NLogManager.LogStageFailed();
        }

        public static void ClearStage()
        {
            // Example: clearing stage 4 stores 5, sends 5 to the server and logs 4 as the cleared
            // stage.
            int iPrev = s_iCurrentStage.value;
            int iNext = iPrev + 1;
            s_iCurrentStage.SetValue(iNext);
            NetworkManager.SendUserWave(iNext);
            NLogManager.LogStageClear(iPrev);
        }

        public static void EnterBattle()
        {
            ApplyBattleSpeed();
            LoadPlayCamera();
        }

        public static void ExitBattle()
        {
            // Mana is refilled to the maximum after every battle, so each battle starts full.
            s_fCurMana.Value = s_fMaxMana.Value;
            RestorePlaySpeed();
            LoadLobbyCamera();
            // Counts this exit toward the ad gold bonus; this must come after RestorePlaySpeed and
            // camera changes only by ordering, it reads isAutoPlay and currentStage.
            ProcessGoldAdBonus();
        }

        /// <summary>
        /// currentStage is the stage being played, so a stage counts as reached when argStage is at
        /// or below it; with argNotice the event gets false as its second argument.
        /// </summary>
        public static bool IsEnoughStageProgress(int argStage, bool argNotice = false, string argMessage = "")
        {
            if (currentStage < argStage)
            {
                if (argNotice)
                {
                    onNotEnoughStageProgress.Call(argStage, false, argMessage);
                }
                return false;
            }
            return true;
        }

        public static bool IsEnoughUnitLevelUpStage(int argLevel, bool argNotice = false, string argMessage = "")
        {
            // Example: currentStage 10 gives iStage 9, so levels up to 8 are allowed; level 9
            // fails and the notice reports stage 10 with true as its second argument.
            int iStage = currentStage - 1;
            if (argLevel < iStage)
                return true;
            else
            {
                if (argNotice)
                    onNotEnoughStageProgress.Call(argLevel + 1, true, argMessage);
                return false;
            }
        }

        public static void AddPlayerExp(long argAdd)
        {
            // Zero and negative experience are ignored, so experience can never go down through
            // this path (AddMoney with PLAYER_EXP also ends here).
            if (argAdd <= 0) return;

            long lPrevExp = s_iPlayerExp.value;
            long lCurExp = lPrevExp.SafeAdd(argAdd);
            // The stored value is whatever ApplyPlayerExp returns, which may be clamped below the
            // summed experience.
            s_iPlayerExp.SetValue(ApplyPlayerExp(lCurExp, true));
        }

        /// <summary>
        /// Returns the experience value to store and updates the cached level. It returns the input
        /// untouched while it is below the current level's totalExp; otherwise it looks up the
        /// level for that experience and clamps to that level's totalExp when the level is not
        /// above the current one.
        /// </summary>
        private static long ApplyPlayerExp(long argExp, bool argReward = false)
        {
            if (s_userLevelData != null && s_userLevelData.totalExp > argExp)
                return argExp;

            // The lookup is by total experience; a null result means no table row matched, and the
            // current level's totalExp is kept.
            NUserLevel cur = NUserLevel.GetLevel(argExp);
            if (cur == null)
            {
                DebugEmpty.LogError("NUserManager.ApplyPlayerExp() is failed.");
                return s_userLevelData.totalExp;
            }
            if (cur.level <= playerLevel)
            {
                // Example: if the looked-up level equals the current level, experience is capped
                // at min(cur.totalExp, argExp) and no rewards or level change follow.
                return Math.Min(cur.totalExp, argExp);
            }

            // Rewards only when called from AddPlayerExp; on load argReward is false, so restoring
            // a saved level grants nothing.
            if (argReward)
            {
                int iTotalUsedSP = userSP + NSkillManager.totalUsedSP;
                int iTotalGetSP = NUserLevel.GetTotalRewardSp(cur.level);
                // Skill points are topped up to the level's cumulative total rather than added per
                // level: total for the level 12, held 3, already spent 7 gives a reward of 2; a
                // zero or negative gap grants nothing.
                int iRewardSP = iTotalGetSP - iTotalUsedSP;
                if (iRewardSP > 0)
                {
                    AddMoney(CURRENCY.SKILL_POINT, iRewardSP, "레벨업");
                }
                else
                {
                    iRewardSP = 0;
                }

                // Only the reached level's rewardGem is granted, even if one gain crosses several
                // levels.
                AddMoney(CURRENCY.GEM, cur.rewardGem, "레벨업");

                onPlayerLevelUpRewarded.Call(cur.level, iRewardSP, cur.rewardGem);
            }

            // The level is cached and published only after rewards, so onPlayerLevelUpRewarded
            // handlers still see the old playerLevel.
            s_userLevelData = cur;
            s_iPlayerLevel.Value = s_userLevelData.level;
            return argExp;
        }

        public static bool IsEnoughPlayerLevel(int argLevel, bool argNotice = false)
        {
            if (playerLevel < argLevel)
            {
                if (argNotice)
                {
                    onNotEnoughPlayerLevel.Call(argLevel);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Refunds skills whose level exceeds the table's maxLevel: the whole level is returned as
        /// points and the skill is reset, e.g. level 7 with max 5 refunds 7; missing skills or
        /// table rows are skipped.
        /// </summary>
        public static void CheckPlayerSkillPoint()
        { // 스킬포인트 체크
            int iRefundSP = 0;
            var skillData = NSkillManager.userSkills.GetEnumerator();
            while (skillData.MoveNext())
            {
                UserSkill skill = skillData.Current.Value;
                if (skill == null)
                    continue;
                NUserSkill desc = NUserSkill.GetTableData(skill.skillID);
                if (desc == null)
                    continue;
                if (skill.level > desc.maxLevel)
                {
                    iRefundSP += skill.level;
                    skill.Reset();
                }
            }
            // Written directly to the stored value, so no onMoneyChanged event or log is raised
            // for the refund.
            s_iUserSkillPoint.SetValue(s_iUserSkillPoint.value + iRefundSP);
        }

        /// <summary>
        /// Runs on SDK load; a castle level below 1 marks a new account, which gets start gold,
        /// castle 1, archer level 6 and stage 1 before onFirstPlay is raised.
        /// </summary>
        private void OnLoadComplete()
        {
            // 신규계정 생성
            if (castleLevel < 1)
            {
                // 재화
                s_dUserGold.SetValue(m_iStartGold);
                // 성
                s_iCastleLevel.SetValue(1);
                // 궁수
                s_iArcherLevel.SetValue(6);
                // 현재 플레이
                s_iCurrentStage.SetValue(1);
                onFirstPlay.Call();
            }

            // 스킬포인트 clear
            CheckPlayerSkillPoint();

            // Player
            ApplyPlayerExp(s_iPlayerExp.value);

            // Castle
            ApplyCastleLevel(s_iCastleLevel.value);

            // 자동전투
            UpdateAutoPlayRemainSec();

            // 주간이용권
            UpdateSpeedSeasonTicket(TimeManager.LocalNow);

            // 스탯옵션
            OnStatOption(STAT_OPTION.MP_REGEN_AMOUNT, 0f);
            // Options are cleared before the skill, artifact, card and item initialisers run, so
            // they rebuild from an empty set.
            NOptionStat.ClearOptions();
            NOptionStat.ClearUnitOptions();

            // 패시브스
            NSkillManager.InitUserSkills();
            NSkillManager.InitUserArtifacts();
            NSkillManager.InitUserUnitCards();
            NItemManager.InitUserEquipItems();
            NConquestManager.InitializeIncomes();

            // Flags
            isInitialized.value = true;
        }

        //============================================
        // 메소드 - 재화
        //============================================
        public static double GetUserMoney(CURRENCY argType)
        {
            switch (argType)
            {
                case CURRENCY.MEDAL:
                    return s_iUserMedal.value;
                case CURRENCY.GOLD:
                    return s_dUserGold.value;
                case CURRENCY.SKILL_POINT:
                    return s_iUserSkillPoint.value;
                case CURRENCY.ITEM_CHEST:
                    return s_iUserItemChest.value;
                case CURRENCY.ITEM_UPGRADE_STONE:
                    return s_iUserItemUpStone.value;
                case CURRENCY.RAID_KEY:
                    return s_iRaidKey.point;
                case CURRENCY.DUNGEON_KEY:
                    return NDungeonManager.dungeonKey;
                case CURRENCY.GEM:
                    return s_iUserGem.value;
            }
            return 0;
        }

        /// <summary>
        /// CASH and WATCH_AD always pass and UNIT_CARD always fails (raising the notice if asked);
        /// other types compare against GetUserMoney.
        /// </summary>
        public static bool HasEnoughMoney(CURRENCY argType, double argRequired, bool argNoticeEvent = false)
        {
            if (argType == CURRENCY.CASH || argType == CURRENCY.WATCH_AD)
                return true;

            if (argType == CURRENCY.UNIT_CARD)
            { // 유니트 카드타입의 경우 플레이어에 적용되는 것이 아님
                if (argNoticeEvent)
                {
                    onNotEnoughCurrency.Call(argType, argRequired);
                }
                return false;
            }

            double amount = GetUserMoney(argType);
            if (argRequired > amount)
            {
                if (argNoticeEvent)
                {
                    onNotEnoughCurrency.Call(argType, argRequired);
                }
                return false;
            }
            return true;
        }

        public static bool HasEnoughMoney(CurrencyAmount argAmount, bool argNoticeEvent = false)
        {
            return HasEnoughMoney(argAmount.type, argAmount.amount, argNoticeEvent);
        }

        /// <summary>
        /// Adds gold without raising onMoneyChanged or logging, unlike AddMoney; callers that need
        /// the event raise it themselves, as ReqRewardWatchAdGold does.
        /// </summary>
        public static void AddGold(double argAmount)
        {
            if (argAmount == 0)
                return;

            double prev = s_dUserGold.value;
            double next = prev.SafeMoneyAdd(argAmount);
            s_dUserGold.SetValue(next);
        }

        /// <summary>
        /// Applies a signed change: negative amounts spend, positive ones grant. Zero returns
        /// before any event; otherwise the matching store is updated, then onMoneyChanged is raised
        /// and, with a non-empty log label, the change is logged.
        /// </summary>
        public static void AddMoney(CURRENCY argType, double argAmount, string argLog = null)
        {
            if (argAmount == 0)
                return;

            switch (argType)
            {
                case CURRENCY.GOLD:
                    double dPrev = s_dUserGold.value;
                    double dNext = dPrev.SafeMoneyAdd(argAmount);
                    s_dUserGold.SetValue(dNext);
                    break;
                case CURRENCY.PLAYER_EXP:
                    AddPlayerExp((long)argAmount);
                    break;
                case CURRENCY.MEDAL:
                    int iMpPrev = s_iUserMedal.value;
                    int iMpNext = iMpPrev.SafeMoneyAdd((int)argAmount);
                    s_iUserMedal.SetValue(iMpNext);
                    break;
                case CURRENCY.SKILL_POINT:
                    int iSpPrev = s_iUserSkillPoint.value;
                    int iSpNext = iSpPrev.SafeMoneyAdd((int)argAmount);
                    s_iUserSkillPoint.SetValue(iSpNext);
                    break;
                case CURRENCY.WATCH_AD:
                    break;
                case CURRENCY.ITEM_CHEST:
                    int iUicPrev = s_iUserItemChest.value;
                    int iUicNext = iUicPrev.SafeMoneyAdd((int)argAmount);
                    s_iUserItemChest.SetValue(iUicNext);
                    break;
                case CURRENCY.AUTO_PLAY:
                    // The amount is in minutes; AddAutoPlayTime converts it to seconds.
                    AddAutoPlayTime((float)argAmount);
                    break;
                case CURRENCY.SPEED_UP:
                    // The amount is in minutes added to the ticket end time; negative or zero
                    // values are ignored there but still raise onMoneyChanged below.
                    AddSpeedSeasonTicketEnd((float)argAmount);
                    break;
                case CURRENCY.ITEM_UPGRADE_STONE:
                    int iUusPrev = s_iUserItemUpStone.value;
                    int iUusNext = iUusPrev.SafeMoneyAdd((int)argAmount);
                    s_iUserItemUpStone.SetValue(iUusNext);
                    break;
                case CURRENCY.RAID_KEY:
                    // The cast truncates, so 0.5 becomes 0 and returns without an event; negative
                    // counts are spent and positive ones added.
                    int iRk = (int)argAmount;
                    if (iRk < 0)
                    {
                        s_iRaidKey.UsePoint(-iRk);
                    }
                    else if (iRk > 0)
                    {
                        s_iRaidKey.AddPoint(iRk);
                    }
                    else return;
                    break;
                case CURRENCY.DUNGEON_KEY:
                    int iDk = (int)argAmount;
                    if (iDk < 0)
                    {
                        NDungeonManager.UseDungeonKey(-iDk);
                    }
                    else if (iDk > 0)
                    {
                        NDungeonManager.AddDungeonKey(iDk);
                    }
                    else return;
                    break;
                // Unit cards belong to units, not the player, so this returns with no event;
                // ApplyReward sends them to NSkillManager instead.
                case CURRENCY.UNIT_CARD:
                    // 유니트 카드타입의 경우 플레이어에 적용되는 것이 아님
                    return;
                case CURRENCY.GEM:
                    int iCashPrev = s_iUserGem.value;
                    int iCashNext = iCashPrev.SafeMoneyAdd((int)argAmount);
                    s_iUserGem.SetValue(iCashNext);
                    break;
            }

            // The event carries the signed amount, so spending reports a negative value; WATCH_AD
            // and unlisted types still reach this line.
            onMoneyChanged.Call(argType, argAmount, argLog);
            if (!string.IsNullOrEmpty(argLog))
            {
                NLogManager.LogMoneyChanged(argType, argAmount, argLog);
            }
        }

        public static void AddMoney(CurrencyAmount argAmount, string argLog = null)
        {
            AddMoney(argAmount.type, argAmount.amount, argLog);
        }

        public static void ApplyPrice(CURRENCY argType, double argAmount, string argLog = null)
        {
            // A price is a negated AddMoney, so it raises onMoneyChanged with a negative amount
            // and does not check the balance; call HasEnoughMoney first.
            AddMoney(argType, -argAmount, argLog);
        }

        public static void ApplyPrice(CurrencyAmount argAmount, string argLog = null)
        {
            AddMoney(argAmount.type, -argAmount.amount, argLog);
        }

        /// <summary>
        /// Applies one reward and records it in the optional output lists. Treasure and shop-gold
        /// rewards resolve to other rewards and recurse, so nested treasures expand fully; reward
        /// types not listed are ignored.
        /// </summary>
        public static void ApplyReward(RewardData argRewardData, List<RewardData> argAppliedRewards, List<UserEquipItem> argAppliedItems = null, string argLog = null)
        {
            if (argRewardData.type == REWARD_TYPE.CURRENCY)
            {
                AddMoney((CURRENCY)argRewardData.rewardID, argRewardData.rewardAmount, argLog);
                if (argAppliedRewards != null)
                {
                    argAppliedRewards.Add(argRewardData);
                }
            }
            else if (argRewardData.type == REWARD_TYPE.EQUIP_ITEM)
            {
                // One equip item is created per unit of rewardAmount, and the same reward entry is
                // appended once per item.
                for (int i = 0; i < argRewardData.rewardAmount; ++i)
                {
                    UserEquipItem item = NItemManager.AddEquipItem(argRewardData.rewardID);
                    if (argAppliedRewards != null)
                    {
                        argAppliedRewards.Add(argRewardData);
                    }
                    if (argAppliedItems != null)
                    {
                        argAppliedItems.Add(item);
                    }
                }
            }
            else if (argRewardData.type == REWARD_TYPE.TREASURE)
            {
                TreasureData.GroupData rTreasure = TreasureData.GetGroupData(argRewardData.rewardID);
                if (rTreasure != null)
                {
                    int iCount = (int)argRewardData.rewardAmount;
                    for (int i = 0; i < iCount; ++i)
                    {
                        // Each roll picks independently, so a count of 3 can yield the same entry
                        // more than once; a null pick is skipped.
                        var pickData = rTreasure.PickRandom();
                        if (pickData != null)
                        {
                            ApplyReward(pickData.rewardData, argAppliedRewards, argAppliedItems, argLog);
                        }
                    }
                }
            }
            else if (argRewardData.type == REWARD_TYPE.SHOP_GOLD)
            {
                // Shop gold resolves to the reward for the current stage before being applied.
                ApplyReward(argRewardData.GetLevelRewards(currentStage), argAppliedRewards, argAppliedItems, argLog);
            }
            else if (argRewardData.type == REWARD_TYPE.UNIT_CARD)
            {
                NSkillManager.AddUserUnitCard(argRewardData.rewardID, (int)argRewardData.rewardAmount);
                if (argAppliedRewards != null)
                {
                    argAppliedRewards.Add(argRewardData);
                }
            }
        }

        //============================================
        // 메소드 - 궁수
        //============================================
        // check data
        // check money
        public static bool ReqLevelUpArcher()
        {
            // The price is read for the current level, checked with a notice, then paid with a log
            // label before the level is raised; archerData refreshes on its next read because the
            // level went up.
            Unit data = archerData;
            if (data == null)
                return false;
            int lv = s_iArcherLevel.value;
            CurrencyAmount cLvUp = data.GetLevelUpPrice(lv);
            if (!HasEnoughMoney(cLvUp, true))
                return false;
            ApplyPrice(cLvUp, "궁수업그레이드");
            int next = lv + 1;
            s_iArcherLevel.SetValue(next);
            NLogManager.LogArcherLevelUp(next);
            return true;
        }

        //============================================
        // 메소드 - 성
        //============================================
        public static bool ReqLevelUpCastle()
        {
            if (castleData == null)
                return false;
            // Same pattern as the archer, plus ApplyCastleLevel so slots and mana follow the new
            // level immediately.
            int lv = s_iCastleLevel.value;
            CurrencyAmount cLvUp = castleData.GetLevelUpPrice(lv);
            if (!HasEnoughMoney(cLvUp, true))
                return false;
            ApplyPrice(cLvUp, "성업그레이드");
            int next = lv + 1;
            s_iCastleLevel.SetValue(next);
            ApplyCastleLevel(next);
            NLogManager.LogCastleLevelUp(next);
            return true;
        }

        private static void ApplyCastleLevel(int argNewLevel)
        {
            // Sets all four deck slot counts, including ARTIFACT, which has no shortcut property;
            // unchanged counts raise no event.
            SetSlotCount(DECK_TYPE.HERO, NCastleSettings.data.GetHeroSlotCount(argNewLevel));
            SetSlotCount(DECK_TYPE.TOWER, NCastleSettings.data.GetTowerSlotCount(argNewLevel));
            SetSlotCount(DECK_TYPE.CAPTAIN, NCastleSettings.data.GetCaptainSlotCount(argNewLevel));
            SetSlotCount(DECK_TYPE.ARTIFACT, NCastleSettings.data.GetArtifactSlotCount(argNewLevel));
            // Recomputing max mana also resets current mana, so a castle upgrade refills it.
            ApplyMaxMana(argNewLevel);
        }

        //============================================
        // 메소드 - MP
        //============================================
        private static readonly ObEncFloat s_fMaxMana = new ObEncFloat();
        private static readonly ObEncFloat s_fCurMana = new ObEncFloat();

        /// <summary>
        /// Each positive spend restarts the regeneration coroutine.
        /// </summary>
        private void OnUseMana(float argUseAmount)
        {
            if (argUseAmount > 0)
            {
                StartRegenMana();
            }
        }

        private void OnStatOption(STAT_OPTION argOption, float argValue)
        {
            if (argOption == STAT_OPTION.MP_REGEN_AMOUNT)
            {
                // Example: base regen 2 per second and an option value of 0.5 give 3 per second.
                m_fManaRegenPerSec = NCastleSettings.data.manaRegenPerSec * (1f + argValue);
            }
            else if (argOption == STAT_OPTION.CASTLE_MAX_MP || argOption == STAT_OPTION.CASTLE_MAX_MP_ADD)
            {
                ApplyMaxMana(castleLevel);
            }
        }

        private static void ApplyMaxMana(int argNewLevel)
        {
            // Base mana is the castle stat for the level plus the additive option; the maximum
            // then applies the multiply option, while current mana is set to the base before that
            // multiplier.
            float fBaseMana = NCastleSettings.data.statMana.GetStat(argNewLevel) + NOptionStat.GetOption(STAT_OPTION.CASTLE_MAX_MP_ADD);
            manaMax.Value = NOptionStat.ApplyMultiplyOption(fBaseMana, STAT_OPTION.CASTLE_MAX_MP);
            manaCurrent.Value = fBaseMana;
        }

        public static bool HasEnoughMana(float argAmount, bool argNoticeEvent = false)
        {
            // Zero or negative costs always pass without touching mana.
            if (argAmount <= 0)
                return true;

            if (argAmount > (float)manaCurrent)
            {
                if (argNoticeEvent)
                {
                    onNotEnoughMana.Call(argAmount);
                }
                return false;
            }
            return true;
        }

        public static void UseMana(float argAmount)
        {
            if (argAmount == 0)
                return;
            float prev = manaCurrent.Value;
            // No clamping here; a negative amount adds mana, and onUseMana starts regeneration
            // only for positive amounts.
            manaCurrent.Value = prev - argAmount;
            onUseMana.Call(argAmount);
        }

        private void StartRegenMana()
        {
            // Stopping first keeps at most one regeneration coroutine running.
            StopRegenMana();
            m_coRegenMana = StartCoroutine(CoRegenMana());
        }

        private void StopRegenMana()
        {
            if (m_coRegenMana == null)
                return;

            StopCoroutine(m_coRegenMana);
            m_coRegenMana = null;
        }

        /// <summary>
        /// Regenerates by game-control ticks rather than frame time: it waits frames until the tick
        /// advances, converts the tick difference to time and adds regen for that time, clamped to
        /// [0, max]. The maximum is re-read each step; it ends once current mana reaches it, and
        /// exits at once if already full.
        /// </summary>
        IEnumerator CoRegenMana()
        {
            int iPrevTick = NGameController.GameControlTick;
            int iCurTick = iPrevTick;

            float fRegenPerSec = m_fManaRegenPerSec;
            float fMaxMana = manaMax;
            float fCurMana = manaCurrent;

            while (fCurMana < fMaxMana)
            {
                while (iCurTick <= iPrevTick)
                {
                    yield return null;
                    iCurTick = NGameController.GameControlTick;
                }

                float fPastTime = NGameController.GetTimeFromTick(iCurTick - iPrevTick);
                fMaxMana = manaMax;
                fCurMana = Mathf.Clamp((float)manaCurrent + fRegenPerSec * fPastTime, 0, fMaxMana);
                manaCurrent.Value = fCurMana;
                iPrevTick = iCurTick;
            }

            m_coRegenMana = null;
        }

        //============================================
        // 메소드 - 슬롯
        //============================================
        private static Dictionary<DECK_TYPE, ObEncInt> s_dicSlotCounts = new Dictionary<DECK_TYPE, ObEncInt>(DeckTypeComparer.Instance);
        /// <summary>
        /// Returns null for a deck type with no entry unless argCreate is set, so the slot-count
        /// properties can return null before ApplyCastleLevel has run.
        /// </summary>
        public static ObEncInt GetSlotCount(DECK_TYPE argType, bool argCreate = false)
        {
            ObEncInt junSlot = null;
            s_dicSlotCounts.TryGetValue(argType, out junSlot);
            if (argCreate && junSlot == null)
            {
                junSlot = new ObEncInt();
                s_dicSlotCounts[argType] = junSlot;
            }
            return junSlot;
        }

        private static void SetSlotCount(DECK_TYPE argType, int argCount)
        {
            ObEncInt junSlot = GetSlotCount(argType, true);
            if (junSlot == null)
                return;
            int count = junSlot;
            // Skips equal values so onSlotCount fires only on real changes.
            if (count == argCount)
                return;
            junSlot.Value = argCount;
            onSlotCount.Call(argType, argCount);
        }

        //============================================
        // 메소드 - 카메라
        //============================================
        public static void LoadLobbyCamera()
        {
            CameraInGame.MoveCamera(selectedLobbyCamera.Value, DEFAULT_CAMERA_MOVE_DURATION);
        }

        public static void LoadPlayCamera()
        {
            CameraInGame.MoveCamera(selectedPlayCamera.Value, DEFAULT_CAMERA_MOVE_DURATION);
        }

        private void SaveCamera(CameraInGame argGameCamera)
        {
            if (argGameCamera == null)
                return;

            // The chosen camera is saved as the default for both lobby and play, so a change in
            // either place applies to both.
            selectedPlayCamera.Value = argGameCamera.uiName;
            selectedLobbyCamera.Value = argGameCamera.uiName;
        }

        private void OnActiveCamera(CameraInGame argGameCamera)
        {
            SaveCamera(argGameCamera);
        }


        private void OnStartMoveCamera(CameraInGame argMoveCamera, CameraInGame argTargetCamera)
        {
            SaveCamera(argTargetCamera);
        }

        //============================================
        // 메소드 - 자동전투
        //============================================
        //---------------------------
        // 계산
        public static void AddAutoPlayTime(float argDuration)
        {
            // Example: argDuration 30 (minutes) adds 1800 seconds to the stored time.
            float fTime = s_fAutoPlayRemainTime.value + (argDuration * 60f);
            s_fAutoPlayRemainTime.SetValue(fTime);
            UpdateAutoPlayRemainSec();
            onAddAutoPlayTime.Call(argDuration);
        }

        public static void StartAutoPlay()
        {
            if (!isRemainAutoPlay)
                return;

            isAutoPlay.Value = true;
        }

        public static void StopAutoPlay()
        {
            isAutoPlay.Value = false;
        }

        /// <summary>
        /// Runs each frame while auto play is on; time is taken from unscaled delta, so battle
        /// speed does not change how fast it drains. The frame that reaches zero still counts as
        /// remaining, and auto play is switched off on the next frame.
        /// </summary>
        private void UpdateAutoPlay()
        {
            bool active = isAutoPlay;
            if (!active)
                return;

            bool remain = false;
            float fTime = s_fAutoPlayRemainTime.value;
            if (fTime > 0)
            {
                remain = true;
                fTime = Mathf.Max(fTime - Time.unscaledDeltaTime, 0f);
                s_fAutoPlayRemainTime.SetValue(fTime);
            }

            UpdateAutoPlayRemainSec();

            if (remain) // 남아 있는 경우
            {
                if (!active)
                    s_bIsAutoPlay.Value = true;
            }
            else // 남지 않은 경우
            {
                if (active)
                    s_bIsAutoPlay.Value = false;
            }
        }

        private static void UpdateAutoPlayRemainSec()
        {
            // Rounded up for display: 0.2 seconds left shows as 1.
            s_iAutoPlayRemainSec.Value = Mathf.CeilToInt(s_fAutoPlayRemainTime.value);
        }

        //============================================
        // 메소드 - 화면보호기
        //============================================
        public static void SetScreenSave(bool argOn)
        {
            s_bScreenSave.Value = argOn;
            if (argOn)
            {
                // Drops the frame rate to FRAME_RATE_SCREEN_SAVE while the screen saver is on;
                // turning it off restores the frame-rate manager's previous rate.
                FrameRateManager.SetManualFrameRate(FRAME_RATE_SCREEN_SAVE);
            }
            else
            {
                FrameRateManager.RestoreFrameRate();
            }
        }

        public static bool isInputAny
        {
            get
            {
                // Only touches count as input here, so mouse or keyboard activity does not reset
                // the idle timer.
                return Input.touchCount > 0;
            }
        }

        private void UpdateDetectInput()
        {
            // LateUpdate, OnGUI등에서 Touch가 없어질때까지 리턴 false 입력 정지되니 Update에서 처리하자.
            if (isScreenSave || isInputAny)
            {
                // While the screen saver is on the timer keeps refreshing, so it is not re-entered
                // until input has stopped again after it closes.
                m_fLastInput = Time.time;
                return;
            }

            // The screen saver is only entered during auto play.
            if (!isAutoPlay)
                return;

            float fCheckTime = Time.time - m_fLastInput;
            if (fCheckTime > m_fEnterScreenSave)
            {
                SetScreenSave(true);
            }
        }

        //============================================
        // 메소드 - 전투속도
        //============================================
        public static void SetBattleSpeed(int argSpeedIndex)
        {
            if (battleSpeed.Value == argSpeedIndex)
                return;
            // The stored index is the one actually applied, which may have been lowered to 0.
            battleSpeed.Value = ApplyBattleSpeed(argSpeedIndex);
        }

        public static void ApplyBattleSpeed()
        {
            battleSpeed.Value = ApplyBattleSpeed(battleSpeed);
        }

        private static int ApplyBattleSpeed(int argSpeedIndex)
        {
            BattleSpeed speedData = NUserSettings.data.GetBattleSpeed(argSpeedIndex);
            // Speeds marked season-only fall back to index 0 when no speed ticket is active, and
            // that fallback index is returned for storing.
            if (speedData.isSpeedSeasonOnly)
            {
                if (!isInSpeedSeasonTicket)
                {
                    argSpeedIndex = 0;
                    speedData = NUserSettings.data.GetBattleSpeed(0);
                }
            }
            TimeManager.SetTimeBaseScale(speedData.speed);
            return argSpeedIndex;
        }

        public static void RestorePlaySpeed()
        {
            // Resets time scale to 1 without changing the saved battleSpeed index, so EnterBattle
            // can reapply it.
            TimeManager.SetTimeBaseScale(1f);
        }

        private static void AddSpeedSeasonTicketEnd(float argDuration)
        {
            if (argDuration <= 0)
                return;

            DateTime now = TimeManager.LocalNow;
            DateTime end = s_dateSpeedSeasonTicketEnd.value;
            // An expired ticket restarts from now, an active one is extended: end in 10 minutes
            // plus 60 gives 70 minutes from now.
            if (end < now)
            {
                end = now.AddMinutes(argDuration);
            }
            else
            {
                end = end.AddMinutes(argDuration);
            }
            s_dateSpeedSeasonTicketEnd.SetValue(end);
            UpdateSpeedSeasonTicket(now);
            onSpeedSeasonTicketEnd.Call(end);

            // During a battle the speed is raised to the season-only index if the current one is
            // lower.
            if (NGameController.IsBattleStarted)
            {
                int index = NUserSettings.data.GetSpeedSeasonOnlyIndex();
                if (index > battleSpeed)
                    SetBattleSpeed(index);
            }
        }

        /// <summary>
        /// Per-frame refresh that only runs while the ticket is flagged active or its end has not
        /// passed; once it has expired and the flag is cleared, later frames skip the work.
        /// </summary>
        private static void UpdateSpeedSeasonTicket()
        {
            DateTime now = TimeManager.LocalNow;
            bool active = isInSpeedSeasonTicket;
            if (!active)
            {
                DateTime end = s_dateSpeedSeasonTicketEnd.value;
                if (end >= now)
                    active = true;
            }
            if (active)
                UpdateSpeedSeasonTicket(now);
        }

        private static void UpdateSpeedSeasonTicket(DateTime argNow)
        {
            DateTime end = s_dateSpeedSeasonTicketEnd.value;
            // While server time is flagged expired the ticket reads as inactive, and the remaining
            // seconds are left as they were.
            if (TimeManager.isExpiredServerTime)
            {
                s_bIsInSpeedSeasonTicket.Value = false;
            }
            else if (end < argNow)
            {
                s_bIsInSpeedSeasonTicket.Value = false;
                s_iSpeedSeasonTicketRemainSec.Value = 0;
            }
            else
            {
                s_bIsInSpeedSeasonTicket.Value = true;
                // Remaining seconds are rounded up, so 0.3 seconds left shows as 1.
                s_iSpeedSeasonTicketRemainSec.Value = Mathf.CeilToInt((float)end.Subtract(argNow).TotalSeconds);
            }
        }

        //============================================
        // 메소드 - 광고 보너스
        //============================================
        private static void ProcessGoldAdBonus()
        {
            // The count rises on every exit, even when a later check skips the offer: exits 1 to 4
            // offer nothing, 5 to 9 the normal amount, and 10 or more the high amount until the
            // reward resets it.
            if (++s_iExitCount < GOLD_AD_BONUS_INTERVAL)
                return;

            int iCurStage = currentStage;
            if (iCurStage < GOLD_AD_BONUS_START_STAGE)
                return;
            if (isAutoPlay)
                return;

            if (s_iExitCount >= GOLD_AD_BONUS_HIGH_COUNT)
            {
                s_goldAdBounsAmount = NRewardSettings.data.GetAdGoldHighAmount(iCurStage);
            }
            else
            {
                s_goldAdBounsAmount = NRewardSettings.data.GetAdGoldAmount(iCurStage);
            }

            onGoldAdBonus.Call(s_goldAdBounsAmount);
        }

        public static void ReqRewardWatchAdGold()
        {
            // Resets the exit count and pays the last offered amount; AddGold raises no event, so
            // onMoneyChanged is called here.
            s_iExitCount = 0;
            AddGold(s_goldAdBounsAmount);
            onMoneyChanged.Call(CURRENCY.GOLD, s_goldAdBounsAmount, "골드보너스광고");
            onGoldAdBonusRewarded.Call(s_goldAdBounsAmount);
        }

        //============================================
        // 메소드 - 프레임 최적화
        //============================================

        private void OnGameState(GameState argState)
        {
            // Low-frame handling is subscribed only in the BattleStarted state, with detection
            // reset first; any other state unsubscribes it.
            if (argState == GameState.BattleStarted)
            {
                FrameRateManager.ResetLowFrameDetection();
                FrameRateManager.onLowFrameDetected.Add(OnLowFrameDetected);
            }
            else
                FrameRateManager.onLowFrameDetected.Delete(OnLowFrameDetected);
        }

        private void OnLowFrameDetected()
        {
            // Turns effects off and caps the frame rate at OPTIMIZE_FRAME_RATE; the notice event
            // fires only if at least one of these actually changed.
            bool bApplied = false;

            if (optUseEffects.Value)
            {
                optUseEffects.Value = false;
                bApplied = true;
            }

            if (FrameRateManager.currentFrameRate > OPTIMIZE_FRAME_RATE)
            {
                FrameRateManager.currentFrameRate.Value = OPTIMIZE_FRAME_RATE;
                bApplied = true;
            }

            if (bApplied)
            {
                onAutoFxOffOnLowFrame.Call();
            }
        }
    }
}
