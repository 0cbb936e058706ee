/*
 * Tracks the monthly castle pass: which pass mission the player is on, its progress, and which
 * free and paid rewards were claimed, kept in a cloud save. The component subscribes in Start to
 * unit deaths, stage clears and user initialization. After a successful initialization, Update
 * checks the season end every frame; when it has passed, GetCastlePassToday keeps the saved data
 * if its mission belongs to the current month's season, or else starts a fresh save at mission 1
 * of that season's group. Game events advance only the current mission, and CastlePassSave moves
 * to the next mission when the goal is met.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using ObvaTro;
using ObvaTro.CloudOnce;
using ObvaTro.ObservableType;

using static FenbeTia.NFirebaseConfig;

namespace FenbeTia
{
    /// <summary>
    /// 캐슬패스 진행 상태/보상 관리
    ///
    /// * QUEST_TYPE에 체크 포인트를 넣어주면 보상을 받아갈 수 있게 글로벌 미션을 갱신해줌
    /// </summary>
    public class MissionManager : MonoBehaviour
    {
        /// <summary>
        /// 캐슬패스 상점 아이디
        /// </summary>
        public const int CASTLEPASS_SHOP_ID = 99001100;

        /// <summary>
        /// 캐슬패스 보상 획득 시 불려지는 이벤트
        /// </summary>
        public static ObvaTro.EventEx.Type<int, bool, List<RewardData>> onCastlePassRewarded = new ObvaTro.EventEx.Type<int, bool, List<RewardData>>();

        #region Interenal Members

        /// <summary>
        /// 유저 데이터 초기화 여부
        /// </summary>
        static bool s_bInitialized = false;

        /// <summary>
        ///  캐슬패스 클라우드 세이브
        /// </summary>
        static CloudData<CastlePassSave> s_castlePassSave = new CloudData<CastlePassSave>("CLOUD_CASTLE_PASS_SAVE");

        /// <summary>
        /// 현재 진행중인 시즌의 종료시각
        /// </summary>
        static DateTime s_datePassEnd = DateTime.MinValue;

        /// <summary>
        /// 캐슬패스 시즌 남은 시간
        /// </summary>
        static ObInt s_iPassSeasonRemainSec = new ObInt(0);
        #endregion Internal Members

        #region Public Property

        /// <summary>
        /// 캐슬패스 수령 데이터
        /// </summary>
        public static CastlePassSave castlePassSave => s_castlePassSave.value;

        /// <summary>
        /// 패스 시즌 종료까지 남은 시간(초).
        /// 1초 이하일 때 0, 1초 이상시 최소값 표시
        /// </summary>
        public static ObInt castlePassRemainSeconds => s_iPassSeasonRemainSec;
        #endregion //Public Property

        #region Unity Methods

        private void Start()
        {
            NUnitObject.onDead.Add(OnUnitObjectDead);
            NGameController.onStageCleared.Add(OnStageClear);
            NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
        }

        private void OnDestroy()
        {
            NUnitObject.onDead.Delete(OnUnitObjectDead);
            NGameController.onStageCleared.Delete(OnStageClear);
            NUserManager.isInitialized.DelObserver(OnUserInitialized);
        }

        private void Update()
        {
            // Season checks wait for a successful user initialization; the flag is static, so it
            // is shared by every instance of this component.
            if (s_bInitialized)
            {
                UpdatePassSeason(TimeManager.LocalNow);
            }
        }
        #endregion //Unity Methods

        #region Public Method

        /// <summary>
        /// 오늘 날짜에 진행중인 시즌의 캐슬 패스 데이터
        /// 캐슬 패스가 유효하지 않다면 null을 반환한다.
        /// </summary>
        public static CastlePassSave GetCastlePassToday()
        {
            // Before user initialization this returns null without touching the save or the season
            // end.
            if (s_bInitialized == false) return null;

            DateTime today = TimeManager.LocalNow;
            // Recomputed from the current local time on every call; UpdatePassSeason compares
            // against this value, so this call is what moves the deadline forward.
            s_datePassEnd = today.FirstDayOfNextMonth();

            int iSeasonID = GetSeasonID(today);
            // A save whose current mission row belongs to this season group is kept as is, and
            // ValidateSeason caches that row in CastlePassSave's static mission data.
            if (s_castlePassSave.value != null && s_castlePassSave.value.ValidateSeason(iSeasonID))
            {
                return s_castlePassSave.value;
            }

            CastlePassSave data = null;

            // Otherwise progress and claim records are replaced by a new save that starts at
            // mission 1 of the season group. If the season has no group, the stored value becomes
            // null and later requests return early.
            PassMissionData.Group passGroup = PassMissionData.GetGroup(iSeasonID);
            if (passGroup != null)
            {
                data = CastlePassSave.CreateCastlePassSave(passGroup.GetMission(1));
            }

            s_castlePassSave.value = data;
            s_castlePassSave.SaveLocal();

            // Listeners are notified even when data is null.
            MissionSave<CastlePassSave>.onChanged.Call(data);
            return data;
        }

        /// <summary>
        /// 주어진 날짜가 속한 시즌의 아이디를 반환한다.
        /// (ex) 2019년9월 시즌 = "201909"
        /// </summary>
        public static int GetSeasonID(DateTime argTime)
        {
            // Encodes year and month as one integer: 15 September 2019 gives 2019*100+9 = 201909.
            return argTime.Year * 100 + argTime.Month;
        }

        /// <summary>
        /// 주어진 시즌 아이디의 첫 날짜를 반환합니다.
        /// 201909 -> DateTime(2019,9,1)
        /// </summary>
        public static DateTime GetSeasonStartTime(int argSeasonID)
        {
            // Reverses GetSeasonID: 201909/100 = 2019 and 201909%100 = 9. A value whose last two
            // digits are not 1 to 12 makes the DateTime constructor throw
            // ArgumentOutOfRangeException.
            return new DateTime(argSeasonID / 100, argSeasonID % 100, 1);
        }

        /// <summary>
        /// 캐슬패스 보상 수령 요청
        /// </summary>
        /// <param name="argMissionID">패스 미션 아이디</param>
        /// <param name="argFree">false이면 프리미엄 보상</param>
        public static void RequestCastlePassReward(int argMissionID, bool argFree = true)
        {
            CastlePassSave save = castlePassSave;
            if (save == null || CastlePassSave.missionData == null)
            {
                return;
            }

            PassMissionData missionData = PassMissionData.GetTableData(argMissionID);
            if (missionData == null)
            {
                return;
            }

            // Only missions of the current season group can be claimed, so a mission ID from
            // another month is rejected.
            if (missionData.seasonGroup != CastlePassSave.missionData.seasonGroup)
            {
                return;
            }

            List<RewardData> rewards = new List<RewardData>();

            // The claim is recorded first and the reward is applied only if that succeeds. A
            // repeated or premature request therefore returns before anything is granted.
            if (argFree)
            {
                if (save.SetRewardedFree(argMissionID) == false)
                {
                    return;
                }

                NUserManager.ApplyReward(missionData.rewardFree, rewards, null, "캐슬패스보상(무료)");
            }
            else
            {
                if (save.SetRewardedPass(argMissionID) == false)
                {
                    return;
                }

                NUserManager.ApplyReward(missionData.rewardPass, rewards, null, "캐슬패스보상(유료)");
            }

            // Saved locally after the grant, then the filled rewards list is passed to
            // onCastlePassRewarded with the mission ID and free flag.
            s_castlePassSave.SaveLocal();
            onCastlePassRewarded.Call(argMissionID, argFree, rewards);
        }
        #endregion //Public Method

        #region Mission Update

        private bool IncMissionProgress<TData, TSave>(QUEST_TYPE argType, int argSubType, int argAmount, Func<QUEST_TYPE, IEnumerable<TData>> argGetMissonFunc, Func<TData, bool, TSave> argGetSaveFunc)
            where TData : MissionData<TData>
            where TSave : MissionSave<TSave>
        {
            return UpdateMission(argType, argSubType, argAmount, true, argGetMissonFunc, argGetSaveFunc);
        }

        private bool SetMissionProgress<TData, TSave>(QUEST_TYPE argType, int argSubType, int argAmount, Func<QUEST_TYPE, IEnumerable<TData>> argGetMissonFunc, Func<TData, bool, TSave> argGetSaveFunc)
            where TData : MissionData<TData>
            where TSave : MissionSave<TSave>
        {
            return UpdateMission(argType, argSubType, argAmount, false, argGetMissonFunc, argGetSaveFunc);
        }

        /// <summary>
        /// 조건에 맞는 미션들의 진행도를 증가 또는 설정한다.
        /// </summary>
        private bool UpdateMission<TData, TSave>(QUEST_TYPE argType, int argSubType, int argAmount, bool argIsIncrease, Func<QUEST_TYPE, IEnumerable<TData>> argGetMissonFunc, Func<TData, bool, TSave> argGetSaveFunc)
            where TData : MissionData<TData>
            where TSave : MissionSave<TSave>
        {
            // Loops over every mission the lookup returns for the quest type; a mission sub type
            // of 0 matches any requested sub type. The return value is the result for the last
            // mission whose save was updated, or false if none was.
            if (argGetMissonFunc == null || argGetSaveFunc == null) return false;

            IEnumerable<TData> missions = argGetMissonFunc(argType);
            if (missions == null) return false;

            bool bUpdated = false;
            foreach (TData mission in missions)
            {
                if (mission == null) continue;

                if (mission.questSubType != 0 && mission.questSubType != argSubType) continue;

                TSave save = argGetSaveFunc(mission, true);
                if (save == null) continue;

                if (argIsIncrease)
                {
                    bUpdated = save.IncProgress(argAmount);
                }
                else
                {
                    bUpdated = save.SetProgress(argAmount);
                }
            }

            return bUpdated;
        }

        /// <summary>
        /// 서브 타입이 없는 미션은 1씩 증가, 서브 타입이 일치하는 미션은 진행도를 설정한다.
        /// </summary>
        private bool UpdateMission<TData, TSave>(QUEST_TYPE argType, int argSubType, int argAmount, Func<QUEST_TYPE, List<TData>> argGetMissonFunc, Func<TData, bool, TSave> argGetSaveFunc)
            where TData : MissionData<TData>
            where TSave : MissionSave<TSave>
        {
            // This overload is chosen when the lookup delegate returns a List rather than an
            // IEnumerable. Missions with sub type 0 gain 1 whatever argAmount is, while missions
            // of the requested sub type have their progress set. With argAmount 50, a sub type 0
            // mission goes from 3 to 4 and a matching sub type mission becomes 50.
            if (argGetMissonFunc == null || argGetSaveFunc == null) return false;

            List<TData> missions = argGetMissonFunc(argType);
            if (missions == null) return false;

            bool bUpdated = false;
            foreach (TData mission in missions)
            {
                if (mission == null) continue;

                bool bIncrease = false;
                if (mission.questSubType == 0)
                {
                    bIncrease = true;
                }
                else if (mission.questSubType != argSubType)
                {
                    continue;
                }

                TSave save = argGetSaveFunc(mission, true);
                if (save == null) continue;

                if (bIncrease)
                {
                    bUpdated = save.IncProgress(1);
                }
                else
                {
                    bUpdated = save.SetProgress(argAmount);
                }
            }

            return bUpdated;
        }
        #endregion //Mission Update

        #region Event Handlers

        private void OnUnitObjectDead(NUnitObject argDead, NUnitObject argAttacker, int argSpellCardID, bool argDropExp)
        {
            if (argDead == null) return;

            // Only non-ally deaths count. A boss death tries both KILL_BOSS_MONSTER and
            // KILL_MONSTER, but IncCastlePassProgress acts only when the current mission's quest
            // type matches, so at most one of them moves progress.
            if (argDead.IsAlly) return;

            if (argDead is NUnitEnemyBoss)
            {
                IncCastlePassProgress(QUEST_TYPE.KILL_BOSS_MONSTER, 0, 1);
            }
            IncCastlePassProgress(QUEST_TYPE.KILL_MONSTER, 0, 1);
        }

        private void OnStageClear(IStageData argStageData, double argEarnGold)
        {
            // Only clearing a NORMAL stage counts as a cleared wave; the earned gold is not used.
            if (argStageData.type == STAGE_TYPE.NORMAL)
            {
                IncCastlePassProgress(QUEST_TYPE.CLEAR_WAVE, 0, 1);
            }
        }

        private void OnUserInitialized(bool argSuccess)
        {
            // A failed initialization leaves the flag unset, so Update and GetCastlePassToday stay
            // inactive.
            if (argSuccess == false) return;

            s_bInitialized = true;
        }
        #endregion //Event Handlers

        private void IncCastlePassProgress(QUEST_TYPE argType, int argSubType, int argAmount)
        {
            PassMissionData missionData = CastlePassSave.missionData;
            // Progress goes only to the one mission the save is currently on, taken from the
            // static cached row. With no cached row, nothing happens.
            if (missionData == null || missionData.questType != argType)
            {
                return;
            }
            if (argSubType > 0 && missionData.questSubType != argSubType) return;

            CastlePassSave save = castlePassSave;
            if (save == null) return;

            save.IncProgress(argAmount);
            // Every increment is written to the local save at once.
            s_castlePassSave.SaveLocal();
        }

        /// <summary>
        /// 캐슬패스 시즌 종료 시각을 갱신
        /// </summary>
        private static void UpdatePassSeason(DateTime argNow)
        {
            // Nothing updates while TimeManager reports expired server time, so the countdown
            // freezes and no season roll-over happens.
            if (TimeManager.isExpiredServerTime) return;

            // s_datePassEnd starts at DateTime.MinValue, so the first check after initialization
            // always takes this branch and loads the current season.
            if (s_datePassEnd < argNow)
            {
                s_iPassSeasonRemainSec.Value = 0;

                GetCastlePassToday();       // 시즌이 종료되었다면 다음 시즌을 다시 받아온다
            }
            else
            {
                // Remaining time is rounded up to whole seconds: 1.5 seconds left shows as 2, and
                // 0.2 seconds left as 1.
                s_iPassSeasonRemainSec.Value = Mathf.CeilToInt((float)s_datePassEnd.Subtract(argNow).TotalSeconds);
            }
        }
    }

    [Serializable]
    public class CastlePassSave : MissionSave<CastlePassSave>
    {
        /// <summary>
        /// Definition row of the current mission, shared by all instances. CreateCastlePassSave,
        /// ValidateSeason and ProcessNextStep set it, and MissionManager returns early from
        /// progress and claims while it is null.
        /// </summary>
        static PassMissionData   s_missionData = null;

        /// <summary>
        /// 캐슬패스 적용 여부
        /// </summary>
        bool            m_bPassEnabled;

        /// <summary>
        /// 캐슬패스 무료 보상 수령 기록
        /// </summary>
        List<int>       m_lstRewardedFree = new List<int>();

        /// <summary>
        /// 캐슬패스 유료 보상 수령 기록
        /// </summary>
        List<int>       m_lstRewardedPass = new List<int>();

        /// <summary>
        ///  캐슬패스 미션 진행 데이터
        /// </summary>
        public CastlePassSave(int newID, int newGoalCount)
            : base(newID, newGoalCount)
        {
        }

        #region Public Property

        /// <summary>
        ///  캐슬패스 데이터
        /// </summary>
        public static PassMissionData missionData => s_missionData;

        /// <summary>
        ///  패스 적용 여부
        /// </summary>
        public bool passEnabled => m_bPassEnabled;

        /// <summary>
        /// 소모된 무료 보상 횟수
        /// </summary>
        public int rewardedCountFree => m_lstRewardedFree.Count;

        /// <summary>
        /// 소모 보상 횟수
        /// </summary>
        public int rewardedCountPass => m_lstRewardedPass.Count;
        #endregion //public Property

        #region Public Method

        public void SetEnablePass()
        {
            m_bPassEnabled = true;

            // SetRewardedPass refuses every paid claim until this has been called.
            onChanged.Call(this);
        }

        /// <summary>
        /// 해당 무료 보상 수령 여부
        /// </summary>
        public bool IsRewardedFree(int argMissionID)
        {
            return m_lstRewardedFree.Contains(argMissionID);
        }

        /// <summary>
        /// 해당 보상 수령 여부
        /// </summary>
        public bool IsRewardedPass(int argMissionID)
        {
            return m_lstRewardedPass.Contains(argMissionID);
        }

        /// <summary>
        /// 수령 기록 삭제 (보상 재수령이 가능해짐)
        /// </summary>
        public void ClearRewardRecord()
        {
            // Clears both lists without raising onChanged; afterwards every earlier mission can be
            // claimed again through the setters.
            m_lstRewardedFree.Clear();
            m_lstRewardedPass.Clear();
        }
        #endregion //Public Method

        #region Internal Methods

        /// <summary>
        /// 무료보상 수령 표시
        /// </summary>
        /// <param name="argMissionID">패스 미션 아이디</param>
        /// <returns>UI 갱신 필요 여부</returns>
        public bool SetRewardedFree(int argMissionID)
        {
            // Missions past the current one cannot be claimed, and the current one only once its
            // state is COMPLETE. Earlier missions can be claimed if not yet recorded. Only a true
            // result raises onChanged.
            if (argMissionID > m_iMissionID) return false;

            if (argMissionID == missionID && state != STATE.COMPLETE) return false;

            if (m_lstRewardedFree.Contains(argMissionID)) return false;

            m_lstRewardedFree.Add(argMissionID);

            onChanged.Call(this);
            return true;
        }

        /// <summary>
        /// 유료보상 수령 표시
        /// </summary>
        /// <param name="argMissionID">패스 미션 아이디</param>
        /// <returns>UI 갱신 필요 여부</returns>
        public bool SetRewardedPass(int argMissionID)
        {
            // Same rules as SetRewardedFree, plus the pass must have been enabled.
            if (m_bPassEnabled == false) return false;

            if (argMissionID > m_iMissionID) return false;

            if (argMissionID == missionID && state != STATE.COMPLETE) return false;

            if (m_lstRewardedPass.Contains(argMissionID)) return false;

            m_lstRewardedPass.Add(argMissionID);

            onChanged.Call(this);
            return true;
        }
        #endregion //Internal Method

        public override bool SetProgress(int iProgress)
        {
            // Setting the same value returns false and raises no event; negative values are stored
            // as 0.
            if (iProgress == m_iGoalProgress)
                return false;

            m_dateLastProgress = TimeManager.LocalNow;
            m_iGoalProgress = Mathf.Max(iProgress, 0);

            // The goal check runs before onChanged, so when the goal was reached listeners already
            // see the next mission.
            ProcessNextStep();

            onChanged.Call(this);
            return true;
        }

        /// <summary>
        /// 다음 미션 갱신 과정
        /// </summary>
        void ProcessNextStep()
        {
            // Advances at most one mission per call. With goal 10, SetProgress(12) moves to the
            // next mission with progress 0, so the excess 2 is not carried over. If there is no
            // next mission, progress stays at or above the goal and the mission ID is unchanged.
            if (m_iGoalProgress < m_iGoalCount)
            {
                return;
            }

            PassMissionData newData = PassMissionData.GetNextMission(m_iMissionID);
            if (newData == null)
            {
                return;
            }

            m_iMissionID = newData.Id;
            m_iGoalProgress = 0;
            m_iGoalCount = newData.goalCount;
            m_dateLastProgress = TimeManager.LocalNow;
            m_bRewarded = false;

            // The static row is updated too, so MissionManager checks later events against the new
            // mission's quest type.
            s_missionData = newData;
        }

        /// <summary>
        /// 주어진 패스 데이터를 기반으로 SaveData를 생성한다.
        /// </summary>
        public static CastlePassSave CreateCastlePassSave(PassMissionData argMissionData)
        {

            // The static row is set before the save is created, so MissionManager can use it as
            // soon as this returns. Null input leaves it unchanged and returns null.
            if (argMissionData == null) return null;

            s_missionData = argMissionData;

            CastlePassSave data = new CastlePassSave(argMissionData.Id, argMissionData.goalCount);

            return data;
        }

        /// <summary>
        /// 시즌 아이디 검증
        /// </summary>
        public bool ValidateSeason(int argSeasonID)
        {
            // Matches the current mission's season group against a season ID such as 201909. A
            // missing row or a different group returns false and leaves the cached row as it was.
            PassMissionData missionData = PassMissionData.GetTableData(missionID);
            if (missionData != null && missionData.seasonGroup == argSeasonID)
            {
                s_missionData = missionData;
                return true;
            }

            return false;
        }
    }

}
