/*
 * Holds guild level rows loaded from tables/GuildLvTable.json, keyed by level. Each row carries
 * the experience for that level and its running total. GetLevel maps an accumulated experience
 * amount to the row whose range contains it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenbeTia
{
    public class GuildLevelData : TableBaseId<int, GuildLevelData>
    {
        int Lv;
        int NeedExp;
        long TotalExp;
        int RewardGuildSP;

        #region Initalize
        static GuildLevelData()
        {
            LoadTable("tables/GuildLvTable.json", true);
        }
        #endregion


        #region Properties
        public int level { get { return Lv; } }
        public int needExp { get { return NeedExp; } }
        public long totalExp { get { return TotalExp; } }
        public int rewardGuildSp { get { return RewardGuildSP; } }

        /// <summary>
        /// Experience total at which this level begins. For example, totalExp 300 with needExp 100
        /// gives 200, so the level spans 200 up to 300.
        /// </summary>
        public long startExp { get { return totalExp - needExp; } }

        public override int Id
        {
            get
            {
                return Lv;
            }
        }
        #endregion


        #region Table
        public static IDictionary<int, GuildLevelData> Table
        {
            get { return GuildLevelData.s_table; }
        }

        public static GuildLevelData GetTableData(int argId)
        {
            return GetTableDataInternal(argId);
        }

        /// <summary>
        /// Walks Table in enumeration order and stops at the first non-null row whose totalExp
        /// exceeds argExp. If no row does, the last non-null row is returned, and null if the table
        /// is empty. With totals 100 and 300 and argExp 150, the first row fails and the second is
        /// returned. The result is only correct if the table enumerates in ascending totalExp
        /// order.
        /// </summary>
        public static GuildLevelData GetLevel(long argExp)
        {
            GuildLevelData levelData = null;
            foreach (KeyValuePair<int, GuildLevelData> pair in Table)
            {
                if (pair.Value == null)
                    continue;

                levelData = pair.Value;
                if (pair.Value.totalExp > argExp)
                    break;
            }
            return levelData;
        }
        #endregion
    }
}
