using System.Collections.Generic;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// Player level table row: the experience a level takes and what reaching it pays.
    /// </summary>
    public class NUserLevel : TableBaseId<int, NUserLevel>
    {
        int Lv;
        int NeedExp;
        long TotalExp;
        int RewardGem;
        int RewardSP;

        #region Initalize
        /// <summary>
        /// Runs once on first use of the type, so the table is loaded before any lookup.
        /// </summary>
        static NUserLevel()
        {
            LoadTable("tables/UserLvTable.json", false);
        }
        #endregion


        #region Properties
        public int level { get { return Lv; } }
        public int needExp { get { return NeedExp; } }
        public long totalExp { get { return TotalExp; } }
        public int rewardGem { get { return RewardGem; } }
        public int rewardSp { get { return RewardSP; } }

        /// <summary>
        /// Exp at which this level begins; e.g. totalExp 1500 and needExp 500 give 1000.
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
        public static IDictionary<int, NUserLevel> Table
        {
            get { return NUserLevel.s_table; }
        }

        /// <summary>
        /// Returns the first entry whose totalExp exceeds argExp, or the last non-null entry when
        /// none does (the top level), and null for an empty table. Table enumerates in the file's
        /// order, which is ascending totalExp. E.g. totals 100 and 300: exp 150 gives the 300 entry.
        /// </summary>
        public static NUserLevel GetLevel(long argExp)
        {
            NUserLevel levelData = null;
            foreach (KeyValuePair<int, NUserLevel> pair in Table)
            {
                if (pair.Value == null)
                    continue;

                levelData = pair.Value;
                if (pair.Value.totalExp > argExp)
                    break;
            }
            return levelData;
        }

        /// <summary>
        /// SP paid for every level up to and including argLevel; e.g. 1 SP a level from level 2
        /// gives 4 at level 5.
        /// </summary>
        public static int GetTotalRewardSp(int argLevel)
        {
            int total = 0;
            foreach (KeyValuePair<int, NUserLevel> pair in Table)
            {
                if (pair.Value != null && pair.Value.level <= argLevel)
                    total += pair.Value.rewardSp;
            }
            return total;
        }
        #endregion
    }
}
