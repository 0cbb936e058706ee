/*
 * Tracks unit cards, which are artifacts whose table row has the unit card tab number. Each card
 * keeps a cloud-saved level and a count of spare cards, and its option stats go to the unit group
 * named by its table row. Cards arrive through AddUserUnitCard and are upgraded through
 * ReqUpgradeUnitCard, which checks the card count and all other prices before deducting anything.
 * Unlike artifacts, no deck is involved: every stored card contributes its stats,
 * InitUserUnitCards clears and re-applies all of them, and upgrades apply their delta through a
 * callback passed to UserUnitCard.LevelUp. A separate tracker records the applied level per card,
 * so stats change by differences.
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
        // 유닛 카드 탭 번호.
        private const int UNIT_CARD_TAB_NO = 40000;

        private static On<UserUnitCard> s_unitCardCallback;


        /// <summary>
        /// Stored under its own cloud key and starts empty; AddUserUnitCard creates entries as
        /// cards arrive.
        /// </summary>
        private static CloudData<Dictionary<int, UserUnitCard>> s_dicUserUnitCards = 
            new CloudData<Dictionary<int, UserUnitCard>>("CLOUD_USER_UNIT_CARD", PersistenceType.Latest, null, new Dictionary<int, UserUnitCard>());

        /// <summary>
        /// Maps card ID to the level whose stats are currently added to its unit group. This lets
        /// ApplyUnitCardOption add only the change and lets ClearUnitCardOptions remove exactly
        /// what was added.
        /// </summary>
        private static Dictionary<int, int> s_dicApplyUnitCardLevels = new Dictionary<int, int>();


        public static Dictionary<int, UserUnitCard> userUnitCards { get { return s_dicUserUnitCards.value; }}

        /// <summary>
        /// Returns null for unknown IDs unless argCreate is true, in which case a level-0 card with
        /// no spare copies is stored.
        /// </summary>
        public static UserUnitCard GetUserUnitCards(int argUnitCardID, bool argCreate = false)
        {
            UserUnitCard result = null;
            userUnitCards.TryGetValue(argUnitCardID, out result);
            if (result == null && argCreate)
            {
                result = new UserUnitCard(argUnitCardID);

                userUnitCards[argUnitCardID] = result;
            }
            return result;
        }

        // 유닛 카드 현재 효과 전부 해제.
        private static void ClearUnitCardOptions()
        {
            // Stats are removed from the same unitGroupID they were added to, using the level
            // recorded when they were applied.
            Dictionary<int, int>.Enumerator enumerator = s_dicApplyUnitCardLevels.GetEnumerator();
            while (enumerator.MoveNext())
            {
                int level = enumerator.Current.Value;
                if (level <= 0) continue;

                NArtifact tableData = NArtifact.GetTableData(enumerator.Current.Key);
                if (tableData == null) continue;

                foreach (NOptionStat option in tableData.optionList)
                {
                    float figure = option.GetStat(level);
                    NOptionStat.AddOptionGroup(tableData.unitGroupID, option.option, -figure);
                }
            }
            s_dicApplyUnitCardLevels.Clear();
        }

        // 유닛 카드 효과 즉시 적용.
        private static void ApplyUnitCardOption(UserUnitCard argUserUnitCard)
        {
            // A card at level 0 has only spare copies and gives no stats.
            if (argUserUnitCard == null || argUserUnitCard.level < 1) return;

            int artifactID = argUserUnitCard.artifactID;

            NArtifact tableData = NArtifact.GetTableData(artifactID);
            if (tableData == null || tableData.optionList == null) return;

            int curLevel = 0;
            s_dicApplyUnitCardLevels.TryGetValue(artifactID, out curLevel);

            int nextLevel = argUserUnitCard.level;
            if (curLevel == nextLevel) return;  // 변경사항 없음.

            s_dicApplyUnitCardLevels[artifactID] = nextLevel;

            foreach (NOptionStat option in tableData.optionList)
            {
                float curFigure = option.GetStat(curLevel);
                float nextFigure = option.GetStat(nextLevel);

                // Example: applied level 1, card now at level 2, GetStat(1)=4 and GetStat(2)=7
                // adds 3 to the card's unit group.
                float sub = nextFigure - curFigure;  // 차이.

                // 옵션 증가.
                NOptionStat.AddOptionGroup(tableData.unitGroupID, option.option, sub);
            }
        }

        // 유닛 카드 옵션 초기화.
        public static void InitUserUnitCards()
        {
            // 기존 보유 효과 클리어.
            ClearUnitCardOptions();

            // Every stored card is applied, not only equipped ones. The tracker was just cleared,
            // so each card adds its full stats counted from level 0.
            Dictionary<int, UserUnitCard>.ValueCollection.Enumerator enumerator = userUnitCards.Values.GetEnumerator();
            while (enumerator.MoveNext())
            {
                ApplyUnitCardOption(enumerator.Current);
            }
        }

        // 유닛 카드 추가.
        public static void AddUserUnitCard(int argArtifactID, int argAmount)
        {
            NArtifact tableData = NArtifact.GetTableData(argArtifactID);
            // IDs whose table row is missing or belongs to another tab are ignored without any
            // notice.
            if (tableData == null || tableData.tabNo != UNIT_CARD_TAB_NO) return;

            // The card is created when it is first received, so copies can be collected while it
            // stays at level 0 until upgraded.
            UserUnitCard userData = GetUserUnitCards(argArtifactID, true);
            if (userData == null) return;

            userData.AddAmount(argAmount);

            s_dicUserUnitCards.SaveLocal();
        }

        // 유닛 카드 강화 요청.
        public static UserUnitCard ReqUpgradeUnitCard(int argArtifactID)
        {
            NArtifact tableData = NArtifact.GetTableData(argArtifactID);
            if (tableData == null || tableData.tabNo != UNIT_CARD_TAB_NO) return null;

            UserUnitCard userData = GetUserUnitCards(argArtifactID);
            if (userData == null)
            {
                // A card that was never received is reported as a card shortage with a required
                // amount of 0.
                NUserManager.onNotEnoughCurrency.Call(CURRENCY.UNIT_CARD, 0d);

                return null;
            }

            int curLevel = userData.level;
            // Unlike artifacts, level 0 may be upgraded here, so the first upgrade is what gives a
            // collected card its stats.
            if (curLevel >= tableData.maxLevel) return null;

            // CARD = 강화에 필요한 카드 수
            int cardNeeded = 0;

            // 필요한 재화(아이템) 모두 체크.
            List<CurrencyAmount> listNeeded = tableData.GetUpgradePrices(curLevel + 1);
            // Prices are looked up for the target level (current plus 1). The card cost is checked
            // against the card's own spare count rather than through HasEnoughMoney.
            List<CurrencyAmount>.Enumerator enumerator = listNeeded.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.type == CURRENCY.UNIT_CARD)
                {
                    // The amount is truncated to int and kept for LevelUp, which subtracts it from
                    // the spare count. If the list has no card entry, cardNeeded stays 0.
                    cardNeeded = (int)enumerator.Current.amount;
                    if (userData.amount < cardNeeded)
                    {
                        NUserManager.onNotEnoughCurrency.Call(CURRENCY.UNIT_CARD, cardNeeded);

                        return null;
                    }
                }
                else if (!NUserManager.HasEnoughMoney(enumerator.Current, true)) return null;    // 하나라도 부족하면 Fail.
            }

            // 전부 차감.
            enumerator = listNeeded.GetEnumerator();
            // Every listed price, the card entry included, is passed to ApplyPrice once all checks
            // have passed.
            while (enumerator.MoveNext())
            {
                NUserManager.ApplyPrice(enumerator.Current, "영웅카드레벨업");
            }

            // ApplyUnitCardOption runs inside LevelUp after the level rises, so the new stats are
            // in place before onCardLevelUp fires.
            userData.LevelUp(cardNeeded, ApplyUnitCardOption);

            s_dicUserUnitCards.SaveLocal();

            return userData;
        }
    }
}
