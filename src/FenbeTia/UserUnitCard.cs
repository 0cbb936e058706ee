/*
 * Extends the artifact record with a count of spare cards used as upgrade material. AddAmount
 * raises onChanged, and LevelUp spends cards and raises onCardLevelUp.
 */
namespace FenbeTia
{
    using UnityEngine;
    using ObvaTro;
    using static ObvaTro.EventEx;
    using ObvaTro.CloudOnce;

    // 유닛 카드.
    [System.Serializable]
    public class UserUnitCard : UserArtifact
    {
        public static readonly Type<UserUnitCard> onChanged = new Type<UserUnitCard>();

        public static readonly Type<UserUnitCard> onCardLevelUp = new Type<UserUnitCard>();

        private int m_iAmount;      // 보유하고 있는 강화 재료 장수

        // [시작]
        public UserUnitCard(int argArtifactID) : base(argArtifactID)
        {
        }

        public int amount { get { return m_iAmount; } }

        // 카드 추가.
        public void AddAmount(int argAddAmount)
        {
            m_iAmount += argAddAmount;

            onChanged.Call(this);
        }

        // 레벨업실시.
        public void LevelUp(int argUseAmount, On<UserUnitCard> argPostProcessor)
        {
            // Does not call the base LevelUp, so the artifact onBuy and onLevelUp events are not
            // raised. The post-processor runs after the level rises and before onCardLevelUp.
            m_iAmount -= argUseAmount;
            m_iLevel++;

            if (argPostProcessor != null)
            {
                argPostProcessor(this);
            }

            onCardLevelUp.Call(this);
        }
    }
}
