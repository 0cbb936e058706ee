/*
 * Value type describing one reward as a type, an ID and an amount. Helpers view it as a currency
 * amount or an equipment item and scale shop-gold rewards by level.
 */
using static FenbeTia.NFirebaseConfig;

namespace FenbeTia
{
    public struct RewardData
    {
        /// <summary>
        /// The empty reward has ID 0, which is all that isEmpty tests; the amount plays no part.
        /// </summary>
        public static readonly RewardData empty = new RewardData(REWARD_TYPE.CURRENCY, 0, 0);

        REWARD_TYPE     m_eType;
        int             m_iID;
        double          m_dCount;

        public RewardData(REWARD_TYPE argType, int argID, double argCount)
        {
            m_eType = argType;
            m_iID = argID;
            m_dCount = argCount;
        }

        /// <summary>
        /// 보상이 없는 상품인가?
        /// </summary>
        public bool isEmpty => m_iID == 0;

        public REWARD_TYPE type => m_eType;
        public int rewardID => m_iID;
        public double rewardAmount => m_dCount;

        public CurrencyAmount currencyReward => (type == REWARD_TYPE.CURRENCY) ? new CurrencyAmount((CURRENCY)rewardID, rewardAmount) : CurrencyAmount.empty;

        public EquipItemData equipItemReward
        {
            get
            {
                if (type == REWARD_TYPE.EQUIP_ITEM)
                    return EquipItemData.GetTableData(rewardID);

                return null;
            }
        }

        public RewardData GetLevelRewards(int argLevel)
        {
            // 상점 골드 보상
            if (type == REWARD_TYPE.SHOP_GOLD)
            {
                // Shop gold becomes a currency reward whose amount is multiplied by the level's
                // shop gold multiplier: 100 with a multiplier of 1.5 gives 150. Other types return
                // an unchanged copy.
                return new RewardData(REWARD_TYPE.CURRENCY, /* shop gold */ 1, rewardAmount * NRewardSettings.data.GetShopGoldMultiplier(argLevel));
            }
            return this;
        }
    }
}
