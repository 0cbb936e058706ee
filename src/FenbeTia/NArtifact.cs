/*
 * Describes artifact definitions, loaded into the shared table when the type is first used. Each
 * definition gives display data, a maximum level, up to three stat options, a purchase price and
 * three level-up cost slots. Option stats are resolved lazily through the NOptionStat table.
 * Upgrade costs per level come from LevelStat.GetLevelStat applied to each slot's base and add
 * values.
 */
using System.Collections.Generic;

namespace FenbeTia
{
    public class NArtifact : TableBaseId<int, NArtifact>
    {
        static NArtifact()
        {
            LoadTable("tables/ArtifactTable.json");
        }

        /// <summary>
        /// 기본 옵션이 3개인것.. 고정
        /// </summary>
        public const int MAX_OPTION_COUNT = 3;

        /// <summary>
        /// 기본 유물 Table
        /// </summary>
        new public static IDictionary<int, NArtifact> Table => s_table;

        /// <summary>
        /// Table 에서 key로 직접 가져옴
        /// </summary>
        new public static NArtifact GetTableData(int argId)
        {
            // Lookup goes through the base class helper; the new modifier hides the inherited
            // static member for calls made through NArtifact.
            return GetTableDataInternal(argId);
        }

        #region Table value
        int     Key;
        int     Tab;
        string  Name = string.Empty;
        string  Desc = string.Empty;
        int     UnidGroupID;
        string  SkillIcon = string.Empty;

        int     MaxLv;

        int     StatOptionID_1 = 0;         //  옵션     
        int     StatOptionID_2 = 0;         //  옵션
        int     StatOptionID_3 = 0;         //  옵션

        int     BuyPriceType;
        int     BuyPrice;

        int     LvupPrice1_Type;
        int     LvupPrice1_base;
        int     LvupPrice1_add;

        int     LvupPrice2_Type;
        int     LvupPrice2_base;
        int     LvupPrice2_add;

        int     LvupPrice3_Type;
        int     LvupPrice3_base;
        int     LvupPrice3_add;

        #endregion //Table value

        #region Property

        public int                      tabNo => Tab;
        public string                   name => Name;
        public string                   desc => Desc;
        public int                      unitGroupID => UnidGroupID;
        public string                   icon => SkillIcon;

        public int                      maxLevel => MaxLv;

        // 옵션 스탯
        List<NOptionStat>               m_lstOptions;
        public List<NOptionStat>        optionList
        {
            get
            {
                // Built on first access and then cached per artifact. An option ID is included
                // only if NOptionStat has a row for it, keeping slot order 1, 2, 3, so the list
                // holds 0 to MAX_OPTION_COUNT entries.
                if (m_lstOptions == null)
                {
                    m_lstOptions = new List<NOptionStat>();

                    NOptionStat stat = NOptionStat.GetTableData(StatOptionID_1);
                    if (stat != null)
                    {
                        m_lstOptions.Add(stat);
                    }

                    stat = NOptionStat.GetTableData(StatOptionID_2);
                    if (stat != null)
                    {
                        m_lstOptions.Add(stat);
                    }

                    stat = NOptionStat.GetTableData(StatOptionID_3);
                    if (stat != null)
                    {
                        m_lstOptions.Add(stat);
                    }
                }
                return m_lstOptions;
            }
        }

        /// <summary>
        /// A new CurrencyAmount is built on each read, casting the stored type number to CURRENCY.
        /// </summary>
        public CurrencyAmount            buyPrice                   => new CurrencyAmount((CURRENCY)BuyPriceType, BuyPrice);

        #endregion //Property

        public List<CurrencyAmount> GetUpgradePrices(int argLevel)
        {
            List<CurrencyAmount> lstUpgradePrice = new List<CurrencyAmount>();

            // All three costs are computed for the given level, then any that report isEmpty are
            // dropped. An artifact with one cost type gets a one-element list, and a new list is
            // returned on every call.
            CurrencyAmount amountUpgrade1 = new CurrencyAmount((CURRENCY)LvupPrice1_Type, LevelStat.GetLevelStat(argLevel, LvupPrice1_base, LvupPrice1_add));
            CurrencyAmount amountUpgrade2 = new CurrencyAmount((CURRENCY)LvupPrice2_Type, LevelStat.GetLevelStat(argLevel, LvupPrice2_base, LvupPrice2_add));
            CurrencyAmount amountUpgrade3 = new CurrencyAmount((CURRENCY)LvupPrice3_Type, LevelStat.GetLevelStat(argLevel, LvupPrice3_base, LvupPrice3_add));

            if (amountUpgrade1.isEmpty == false)
            {
                lstUpgradePrice.Add(amountUpgrade1);
            }

            if (amountUpgrade2.isEmpty == false)
            {
                lstUpgradePrice.Add(amountUpgrade2);
            }

            if (amountUpgrade3.isEmpty == false)
            {
                lstUpgradePrice.Add(amountUpgrade3);
            }


            return lstUpgradePrice;
        }

        #region Abstract Method Interface
        public override int Id { get { return Key; } }
        #endregion //Abstract Method Interface
    }
}
