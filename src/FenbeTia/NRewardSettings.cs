/*
 * Holds reward and price tuning as a settings asset that the data property loads lazily. Enemy
 * gold and experience drops come from a per-stage base-plus-add formula. Shop and ad gold rewards
 * are priced by a level bracket that GetGoldRewardLevel derives. Raid entry reset and item merge
 * prices are looked up by index.
 */
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
    [CreateAssetMenu(fileName = "RewardSettings", menuName = "FenbeTia/RewardSettings")]
    public class NRewardSettings : ObvaTro.TemplateSettings<NRewardSettings>
    {
        public static NRewardSettings data
        {
            get
            {
                if (s_settings == null)
                    LoadSettings("RewardSettings");
                return s_settings;
            }
        }

        /// <summary>
        /// Gold is floored to a whole amount. Experience below is truncated by the cast to long.
        /// </summary>
        public double GetDropGold(int argStageNo, float argUnitMult)
        {
            return System.Math.Floor(DropAmount.GetAmount(argStageNo, argUnitMult, m_enemyGoldDrop.baseValue, m_enemyGoldDrop.addValue));
        }
        public long GetRewardExp(int argStageNo, float argUnitMult)
        {
            return (long)DropAmount.GetAmount(argStageNo, argUnitMult, m_enemyRewardExp.baseValue, m_enemyRewardExp.addValue);
        }

        /// <summary>
        /// Base and per-step values passed to DropAmount.GetAmount together with the stage number
        /// and the unit multiplier.
        /// </summary>
        [System.Serializable]
        public struct Drop
        {
            [SerializeField] private double m_dBase;
            [SerializeField] private double m_dAdd;
            public double baseValue { get { return m_dBase; } }
            public double addValue { get { return m_dAdd; } }
        }

        /// <summary>
        /// Fraction of the ad maximum that marks the low end of a high ad reward.
        /// </summary>
        [SerializeField] private float m_fGoldRewardHighProportion = 0.8f;
        [SerializeField] private Drop m_enemyGoldDrop;
        [SerializeField] private Drop m_enemyRewardExp;


        [Header("REWARDS")]
        [SerializeField] private UpgradePrice m_shopGoldReward;
        [SerializeField] private UpgradePrice m_adGoldRewardMin;
        [SerializeField] private UpgradePrice m_adGoldRewardMax;

        [Header("PRICES")]
        [SerializeField] private int[] m_priceRaidEntyReset;
        [SerializeField] private CurrencyAmount m_priceSkillReset;
        [SerializeField] private CurrencyAmount m_priceGuildCreate;
        [SerializeField] private ItemMergePriceData[] m_itemMergePrices;
        
        public CurrencyAmount priceSkillReset => m_priceSkillReset;
        public CurrencyAmount priceGuildCreate => m_priceGuildCreate;

        public double GetShopGoldMultiplier(int argLevel)
        {
            return m_shopGoldReward.GetPrice(GetGoldRewardLevel(argLevel));
        }

        /// <summary>
        /// Draws a random amount between 0.8 × max and max, then rounds up. For example, a max of
        /// 1000 gives 800 to 1000.
        /// </summary>
        public float GetAdGoldHighAmount(int argLevel)
        {
            int tLevel = GetGoldRewardLevel(argLevel);
            double tDoubleMax = m_adGoldRewardMax.GetPrice(tLevel);
            double dDoubleHighMin = tDoubleMax * m_fGoldRewardHighProportion;
            // 높은 금액 = 최고금액 * (0.8 ~ 1.0)
            return Mathf.Ceil(UnityEngine.Random.Range((float)dDoubleHighMin, (float)tDoubleMax));
        }


        /// <summary>
        /// The amount is rounded up, which is why IsVaildAdGoldAmount rounds both of its bounds up
        /// as well.
        /// </summary>
        public float GetAdGoldAmount(int argLevel)
        {
            int tLevel = GetGoldRewardLevel(argLevel);
            double tDoubleMin = m_adGoldRewardMin.GetPrice(tLevel);
            double tDoubleMax = m_adGoldRewardMax.GetPrice(tLevel);
            return Mathf.Ceil(UnityEngine.Random.Range((float)tDoubleMin, (float)tDoubleMax));
        }

        /// <summary>
        /// Both bounds are inclusive. For example, a min of 99.2 and a max of 200.5 accept amounts
        /// from 100 to 201.
        /// </summary>
        public bool IsVaildAdGoldAmount(double argAmount, int argLevel)
        {
            int tLevel = GetGoldRewardLevel(argLevel);
            double tDble_Min = System.Math.Ceiling(m_adGoldRewardMin.GetPrice(tLevel));
            double tDble_Max = System.Math.Ceiling(m_adGoldRewardMax.GetPrice(tLevel));

            if (argAmount < tDble_Min || argAmount > tDble_Max)
                return false;

            return true;
        }

        /// <summary>
        /// Levels up to 10 map to 1. Above that the result is 1 + (level − 6) / 5, truncated: 11 to
        /// 15 give 2, and 16 to 20 give 3.
        /// </summary>
        static int GetGoldRewardLevel(int argLevel)
        {
            return 1 + (argLevel > 10 ? (int)((argLevel - 6) / 5f) : 0);
        }



        /// <summary>
        /// A missing or empty table makes resets free. Counts are clamped to the table, so with
        /// [10, 20, 50] a count of −1 costs 10 and a count of 5 costs 50.
        /// </summary>
        public int GetRaidEntryResetPrice(int argCount)
        {
            if (m_priceRaidEntyReset == null)
                return 0;

            int tLen = m_priceRaidEntyReset.Length;
            if (tLen <= 0)
                return 0;
            if (argCount < 0)
                argCount = 0;
            else if (argCount >= tLen)
                argCount = tLen - 1;
            return m_priceRaidEntyReset[argCount];
        }

        /// <summary>
        /// The equipment grade is used as the index into the merge price array, with a default
        /// value passed to SafeGetAt.
        /// </summary>
        public ItemMergePriceData GetItemMergePrice(EQUIP_GRADE argGrade)
        {
            return m_itemMergePrices.SafeGetAt(argGrade, default(ItemMergePriceData));
        }


    }
}
