/*
 * Tracks which artifacts the player owns and at what level, and keeps the global option stats in
 * step with the artifacts placed in the currently selected artifact deck. Owned artifacts live in
 * a cloud-saved dictionary keyed by artifact ID. A second, unsaved dictionary records the level
 * whose stats are currently added for each artifact, so stats can be raised by only the difference
 * or removed in full. Buy, level-up, equip and unequip requests check ownership or prices first,
 * then deduct currency, change the level, save locally and update the deck. When the selected deck
 * number changes, or the selected artifact deck itself changes, the handlers registered in Start
 * clear every applied artifact stat and re-apply only that deck's members.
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


    public partial class NSkillManager : MonoBehaviour
    {
        // 보물 장착 성공.
        public static readonly Type<UserArtifact> onArtifactEquipped = new Type<UserArtifact>();

        // 보물 해제 성공.
        public static readonly Type<UserArtifact> onArtifactUnequipped = new Type<UserArtifact>();

        /// <summary>
        /// Persisted under its own cloud key and starts as an empty dictionary; entries appear only
        /// when GetUserArtifact is called with argCreate set.
        /// </summary>
        private static CloudData<Dictionary<int, UserArtifact>> s_dicUserArtifacts = 
            new CloudData<Dictionary<int, UserArtifact>>("CLOUD_USER_ARTIFACTS", PersistenceType.Latest, null, new Dictionary<int, UserArtifact>());

        /// <summary>
        /// Maps artifact ID to the level whose stats are currently added through
        /// NOptionStat.AddOption. It is not part of the cloud data, so InitUserArtifacts rebuilds
        /// it from the deck.
        /// </summary>
        private static Dictionary<int, int> s_dicApplyArtifactLevels = new Dictionary<int, int>();

        public static Dictionary<int, UserArtifact> userArtifacts { get { return s_dicUserArtifacts.value; }}

        /// <summary>
        /// Returns null for an unknown ID unless argCreate is true. In that case a level-0 artifact
        /// is stored and returned, so callers passing true leave an unowned entry in the dictionary
        /// even when their request then fails.
        /// </summary>
        public static UserArtifact GetUserArtifact(int argArtifactID, bool argCreate = false)
        {
            UserArtifact result = null;
            userArtifacts.TryGetValue(argArtifactID, out result);
            if (result == null && argCreate)
            {
                result = new UserArtifact(argArtifactID);

                userArtifacts[argArtifactID] = result;
            }
            return result;
        }

        // 보물 현재 효과 전부 해제.
        private static void ClearArtifactOptions()
        {
            // For each tracked artifact, subtracts the full stat value at its applied level, then
            // empties the tracker so the next ApplyArtifactOption starts from level 0. Entries at
            // level 0, or with no table row, subtract nothing and are simply dropped.
            var enumerator = s_dicApplyArtifactLevels.GetEnumerator();
            while (enumerator.MoveNext())
            {
                int level = enumerator.Current.Value;
                if (level <= 0) continue;

                NArtifact tableData = NArtifact.GetTableData(enumerator.Current.Key);
                if (tableData == null) continue;

                foreach (NOptionStat option in tableData.optionList)
                {
                    float figure = option.GetStat(level);
                    NOptionStat.AddOption(option.option, -figure);
                }
            }
            s_dicApplyArtifactLevels.Clear();
        }

        // 보물 효과 즉시 적용.
        private static void ApplyArtifactOption(UserArtifact argUserArtifact)
        {
            // Unowned (level 0) artifacts contribute nothing, so they are skipped without touching
            // the tracker.
            if (argUserArtifact == null || argUserArtifact.level < 1) return;

            int artifactID = argUserArtifact.artifactID;

            NArtifact tableData = NArtifact.GetTableData(artifactID);
            if (tableData == null || tableData.optionList == null) return;

            int curLevel = 0;
            // An artifact not yet tracked reads as level 0, so its first application adds
            // GetStat(level) minus GetStat(0).
            s_dicApplyArtifactLevels.TryGetValue(artifactID, out curLevel);

            int nextLevel = argUserArtifact.level;
            if (curLevel == nextLevel) return;  // 변경사항 없음.

            // The level is recorded before the loop, so the tracker holds the level that
            // ClearArtifactOptions will later subtract.
            s_dicApplyArtifactLevels[artifactID] = nextLevel;

            foreach (NOptionStat option in tableData.optionList)
            {
                float curFigure = option.GetStat(curLevel);
                float nextFigure = option.GetStat(nextLevel);

                // Only the delta is added. Going from applied level 2 to 3, with GetStat(2)=5 and
                // GetStat(3)=8, adds 3 and leaves the total at GetStat(3).
                float sub = nextFigure - curFigure;  // 차이.

                // 옵션 증가.
                NOptionStat.AddOption(option.option, sub);
            }
        }

        // 보물 옵션 초기화.
        public static void InitUserArtifacts()
        {
            // 지금 장착 중인 보물 옵션 적용.
            InitUserArtifacts(NHeroManager.GetUserDeck(DECK_TYPE.ARTIFACT, true));
        }

        /// <summary>
        /// Full rebuild: every previously applied artifact stat is removed before the deck's
        /// members are applied, so artifacts that left the deck lose their stats. A null deck ends
        /// with no artifact stats applied.
        /// </summary>
        private static void InitUserArtifacts(UserDeck argDeck)
        {
            // 기존 보유 효과 클리어.
            ClearArtifactOptions();

            if (argDeck == null) return;

            // 현재 장착 중인 보물 옵션 적용.
            for (int i = 0, length = argDeck.members.Length; i < length; i++)
            {
                // Members are artifact IDs. IDs with no stored artifact return null here, and
                // ApplyArtifactOption ignores them.
                ApplyArtifactOption(GetUserArtifact(argDeck.members[i]));
            }
        }

        /// <summary>
        /// Equipping requires an owned artifact (level 1 or more) and a successful slot assignment
        /// in the artifact deck; only then is onArtifactEquipped raised.
        /// </summary>
        public static bool ReqEquipUserArtifact(int argArtifactID)
        {
            UserArtifact userData = GetUserArtifact(argArtifactID, true);
            if (userData == null || userData.level <= 0) return false;

            if (!NHeroManager.SetUserDeckMemberEmptyIndex(DECK_TYPE.ARTIFACT, argArtifactID, true)) return false;

            onArtifactEquipped.Call(userData);

            return true;
        }

        /// <summary>
        /// Works like the equip request: it fails for unowned artifacts or when the deck does not
        /// drop the member, and raises onArtifactUnequipped only on success.
        /// </summary>
        public static bool ReqUnequipUserArtifact(int argArtifactID)
        {
            UserArtifact userData = GetUserArtifact(argArtifactID, true);
            if (userData == null || userData.level <= 0) return false;

            if (!NHeroManager.UnsetUserDeckMember(DECK_TYPE.ARTIFACT, argArtifactID, true)) return false;

            onArtifactUnequipped.Call(userData);

            return true;
        }

        // 보물 구입 요청.
        public static UserArtifact ReqBuyUserArtifact(int argArtifactID)
        {
            NArtifact tableData = NArtifact.GetTableData(argArtifactID);
            if (tableData == null) return null;

            UserArtifact userData = GetUserArtifact(argArtifactID, true);
            // A level above 0 means the artifact is already bought, so each artifact can be bought
            // only once.
            if (userData == null || userData.level > 0) return null;    // 이미 구입한 보물.
            // The price is checked before it is applied, so a shortage returns null with no
            // currency spent.
            if (!NUserManager.HasEnoughMoney(tableData.buyPrice, true)) return null;

            NUserManager.ApplyPrice(tableData.buyPrice, "보물구매");

            // Raises the level from 0 to 1, which fires UserArtifact.onBuy rather than onLevelUp.
            userData.LevelUp();

            // 장착 가능 목록에 등록.
            s_dicUserArtifacts.SaveLocal();

            // 빈 자리에 장착.
            NHeroManager.SetUserDeckMemberEmptyIndex(DECK_TYPE.ARTIFACT, argArtifactID, true);

            // The result of placing it in an empty deck slot is not checked, so the bought
            // artifact is returned even when no slot is taken.
            return userData;
        }

        // 보물 레벨업 요청.
        public static UserArtifact ReqLevelUpUserArtifact(int argArtifactID)
        {
            NArtifact tableData = NArtifact.GetTableData(argArtifactID);
            if (tableData == null) return null;

            // No create flag here, so an artifact that was never stored cannot be levelled up.
            UserArtifact userData = GetUserArtifact(argArtifactID);
            if (userData == null) return null;

            int curLevel = userData.level;
            // Allowed only for owned artifacts below the table's maxLevel. The price list is
            // looked up with the current level.
            if (curLevel <= 0 || curLevel >= tableData.maxLevel) return null;

            // 필요한 재화(아이템) 모두 체크.
            List<CurrencyAmount> listNeeded = tableData.GetUpgradePrices(curLevel);
            // Two passes: every price is checked first, and only if all pass are they deducted, so
            // one missing currency leaves every balance unchanged.
            var enumerator = listNeeded.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (!NUserManager.HasEnoughMoney(enumerator.Current, true)) return null;    // 하나라도 부족하면 Fail.
            }

            // 전부 차감.
            enumerator = listNeeded.GetEnumerator();
            while (enumerator.MoveNext())
            {
                NUserManager.ApplyPrice(enumerator.Current, "보물레벨업");
            }

            userData.LevelUp();

            s_dicUserArtifacts.SaveLocal();

            // 캐릭터가 즉시 효과 적용.
            if (NHeroManager.IsUserDeckMember(argArtifactID))
            {
                // Only deck members have their stats updated here, by adding the delta from their
                // previously applied level.
                ApplyArtifactOption(userData);
            }

            return userData;
        }

        private void OnDeckChanged(UserDeck argDeck)
        {
            // Ignores non-artifact decks and artifact decks other than the selected one, because
            // only the selected artifact deck drives the applied stats.
            if (argDeck == null || argDeck.type != DECK_TYPE.ARTIFACT || argDeck.ID != NHeroManager.selectedDeckNo) return;

            InitUserArtifacts(argDeck);
        }

        private void OnSelectedDeckNo(int argDeckNo)
        {
            // Switching the selected deck rebuilds artifact stats from the newly selected artifact
            // deck, with the same arguments the public InitUserArtifacts uses.
            InitUserArtifacts(NHeroManager.GetUserDeck(DECK_TYPE.ARTIFACT, true));
        }
    }
}
