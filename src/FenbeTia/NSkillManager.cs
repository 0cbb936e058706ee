/*
 * Holds the persistent skill levels and keeps their option stats applied globally, alongside the
 * artifact and unit card parts of the same class. Each skill level costs one skill point, so the
 * sum of levels is both the number of points spent and the refund on reset. Level-up adds only the
 * stat difference between levels, reset subtracts each skill's full stats and refunds the points,
 * and InitUserSkills adds all skill stats at load. Start and OnDestroy register and remove the
 * deck handlers that drive artifact stats.
 */
namespace FenbeTia
{
    using System.Collections.Generic;
    using UnityEngine;
    using ObvaTro;
    using ObvaTro.EncryptType;
    using ObvaTro.ObservableType;
    using static ObvaTro.EventEx;
    using Newtonsoft.Json.Linq;
    using ObvaTro.CloudOnce;

    // 통합 강화 매니저.
    public partial class NSkillManager : MonoBehaviour
    {
        /// <summary>
        /// Raised when a reset is requested while no points are spent.
        /// </summary>
        public static readonly Type onNoSkillPointToReset = new Type();
        /// <summary>
        /// Raised after ResetUserSkills has removed the stats and refunded the points.
        /// </summary>
        public static readonly Type onUserSkillReset = new Type();

        private static CloudData<Dictionary<int, UserSkill>> s_dicUserSkills = 
            new CloudData<Dictionary<int, UserSkill>>("CLOUD_USER_SKILLS", PersistenceType.Latest, null, new Dictionary<int, UserSkill>());

        public static Dictionary<int, UserSkill> userSkills { get { return s_dicUserSkills.value; }}

        /// <summary>
        /// Sum of all skill levels, with null entries skipped. Example: skills at levels 2 and 3
        /// give 5.
        /// </summary>
        public static int totalUsedSP
        {
            get
            {
                int result = 0;
                var enumerator = userSkills.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    UserSkill item = enumerator.Current.Value;
                    if (item == null) continue;
                    result += item.level;
                }
                return result;
            }
        }

        /// <summary>
        /// Skills count as available if the player has unspent points or any learned skill. Only
        /// otherwise is the player level checked against skillOpenLevel, with argNotice passed on.
        /// </summary>
        public static bool IsSkillAvailable(bool argNotice = false)
        {
            if (NUserManager.userSP > 0) return true;

            var enumerator = userSkills.GetEnumerator();
            while (enumerator.MoveNext())
            {
                UserSkill item = enumerator.Current.Value;
                if (item == null) continue;
                if (item.level > 0) return true;   // 이미 배운 스킬이 있음.
            }

            return NUserManager.IsEnoughPlayerLevel(NCastleSettings.data.skillOpenLevel, argNotice);
        }

        /// <summary>
        /// Same lookup-or-create rule as the artifact and card getters: a missing ID gives null
        /// unless argCreate stores a new level-0 skill.
        /// </summary>
        public static UserSkill GetUserSkill(int argSkillID, bool argCreate = false)
        {
            UserSkill result = null;
            userSkills.TryGetValue(argSkillID, out result);
            if (result == null && argCreate)
            {
                result = new UserSkill(argSkillID);

                userSkills[argSkillID] = result;
            }
            return result;
        }

        /// <summary>
        /// Adds each skill's full stats at its stored level without subtracting anything first, so
        /// it expects the options to hold no skill stats yet.
        /// </summary>
        public static void InitUserSkills()
        {
            // 스킬 최초 로딩할 때(옵션 초기화 시점)
            var enumerator = userSkills.GetEnumerator();
            while (enumerator.MoveNext())
            {
                UserSkill item = enumerator.Current.Value;
                if (item == null) continue;

                NUserSkill tableData = NUserSkill.GetTableData(item.skillID);
                if (tableData == null) continue;

                foreach (NOptionStat option in tableData.optionList)
                {
                    float figure = option.GetStat(item.level);
                    NOptionStat.AddOption(option.option, figure);
                }
            }
        }

        // 스킬 리셋 요청.
        public static bool ReqResetUserSkill()
        {
            // 이미 스킬 포인트가 없는 경우.
            if (NSkillManager.totalUsedSP <= 0)
            {
                NSkillManager.onNoSkillPointToReset.Call();
                return false;
            }

            // 초기화에 드는 비용이 부족한 경우.
            if (!NUserManager.HasEnoughMoney(NRewardSettings.data.priceSkillReset, true)) return false;

            // The cost is deducted only after the check passes; ResetUserSkills then removes the
            // stats and refunds the points.
            NUserManager.ApplyPrice(NRewardSettings.data.priceSkillReset, "특성초기화");

            ResetUserSkills();

            return true;
        }

        /// <summary>
        /// Skills with no table row are skipped entirely: their stats are not removed, their level
        /// is not counted and Reset is not called on them.
        /// </summary>
        public static void ResetUserSkills()
        {
            int totalSkillPointInvested = 0;

            // 초기화.
            var enumerator = userSkills.GetEnumerator();
            while (enumerator.MoveNext())
            {
                UserSkill item = enumerator.Current.Value;
                if (item == null) continue;

                NUserSkill tableData = NUserSkill.GetTableData(item.skillID);
                if (tableData == null) continue;

                foreach (NOptionStat option in tableData.optionList)
                {
                    float figure = option.GetStat(item.level);
                    NOptionStat.AddOption(option.option, -figure);
                }

                // The level is summed before Reset so the refund matches the points spent; levels
                // 2 and 3 refund 5 points.
                totalSkillPointInvested += item.level;
                item.Reset();
            }

            // The refund is added in one step after all skills have been processed.
            NUserManager.AddMoney(CURRENCY.SKILL_POINT, totalSkillPointInvested);

            onUserSkillReset.Call();
        }

        // 스킬 레벨업 요청.
        public static UserSkill ReqLevelUpUserSkill(int argSkillID)
        {
            NUserSkill tableData = NUserSkill.GetTableData(argSkillID);
            if (tableData == null) return null;

            UserSkill userSkill = GetUserSkill(argSkillID, true);
            // Creates the skill entry on its first level-up, and fails once the skill is at
            // maxLevel.
            if (userSkill == null || userSkill.level >= tableData.maxLevel) return null;

            int curLevel = userSkill.level;

            // Each level costs exactly one skill point.
            if (!NUserManager.HasEnoughMoney(CURRENCY.SKILL_POINT, 1d, true)) return null;

            NUserManager.ApplyPrice(CURRENCY.SKILL_POINT, 1d, "특성레벨업");

            foreach (NOptionStat option in tableData.optionList)
            {
                // The delta from the current to the next level is added before LevelUp changes the
                // level. Going from level 0 to 1 with GetStat(0)=0 and GetStat(1)=2 adds 2.
                float sub = (option.GetStat(curLevel + 1) - option.GetStat(curLevel));
                NOptionStat.AddOption(option.option, sub);
            }

            userSkill.LevelUp();

            s_dicUserSkills.SaveLocal();

            return userSkill;
        }

        private void OnDestroy()
        {
            // Removes the same two handlers that Start registered.
            UserDeck.onChanged.Delete(OnDeckChanged);
            NHeroManager.selectedDeckNo.Unsubscribe(OnSelectedDeckNo);
        }

        private void Start()
        {
            // From here on, deck edits and deck selection changes rebuild the artifact stats.
            UserDeck.onChanged.Add(OnDeckChanged);
            NHeroManager.selectedDeckNo.Subscribe(OnSelectedDeckNo, false);
        }
    }
}
