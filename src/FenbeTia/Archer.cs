/*
 * Loads the archer table, sorts its entries by level, and works out which archer units a given
 * level should field. PostProcess runs once in the static constructor after loading. It fills the
 * sorted list and the loop values that GetArchers and GetLoopLevel read. With fewer than two
 * entries those values stay zero, so levels never wrap.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenbeTia
{
    public class Archer : TableBaseId<int, Archer>
    {
        private int Lv;
        private int UnitId;


        /// <summary>
        /// Sorted ascending by level in PostProcess. GetArcherUnitID and GetArchers stop at the
        /// first entry above the requested level, so both rely on this order.
        /// </summary>
        private static List<Archer> s_lstArchers = new List<Archer>();
        private static int s_iLoopLevel = 0;
        private static int s_iUnitPerLevel = 0;
        private static Archer s_lastArcher = null;

        public override int Id
        {
            get { return Lv; }
        }

        public static IDictionary<int, Archer> Table
        {
            get { return s_table; }
        }
        public static Archer GetTableData(int argId)
        {
            return GetTableDataInternal(argId);
        }

        static Archer()
        {
            LoadTable("tables/ArcherTable.json", true);

            PostProcess();
        }

        public int level
        {
            get { return Lv; }
        }

        public int unitID
        {
            get { return UnitId; }
        }

        /// <summary>
        /// Returns the unit ID of the highest-level entry that is not above argLevel, or 0 when
        /// argLevel is below every entry.
        /// </summary>
        public static int GetArcherUnitID(int argLevel)
        {
            int unitId = 0;
            for (int i = 0, length = s_lstArchers.Count; i < length; i++)
            {
                Archer archer = s_lstArchers[i];
                if (archer == null) continue;

                // Entries are in ascending order, so the last one passed is the highest level not
                // above argLevel.
                if (archer.level > argLevel) break;

                unitId = archer.unitID;
            }

            return unitId;
        }

        /// <summary>
        /// Splits one level's group between the current tier and the tier before it. With levels 1,
        /// 11 and 21 (a step of 10), level 15 picks tier 11 with 15-11+1 = 5 units and tier 1 with
        /// 10-5 = 5 units. Level 35 wraps to 5, takes tier 1 for 5 units and fills the other 5 from
        /// the last tier.
        /// </summary>
        public static List<UnitAmount> GetArchers(int argLevel)
        {
            int loopLevel = GetLoopLevel(argLevel);
            bool isLoop = (loopLevel != argLevel);
            List<UnitAmount> archers = new List<UnitAmount>();

            Archer prevArcher = null;
            Archer curArcher = null;
            for (int i = 0, length = s_lstArchers.Count; i < length; i++)
            {
                Archer archer = s_lstArchers[i];
                if (archer == null) continue;

                if (archer.level > loopLevel) break;

                prevArcher = curArcher;
                curArcher = archer;
            }

            if (curArcher != null)
            {
                int curArcherAmount = loopLevel - curArcher.level + 1;
                archers.Add(new UnitAmount(curArcher.unitID, curArcherAmount));

                // After wrapping, the tier before the first one is taken to be the last tier.
                if (prevArcher == null && isLoop) prevArcher = s_lastArcher;

                if (prevArcher != null)
                {
                    int prevArcherAmount = s_iUnitPerLevel - curArcherAmount;
                    archers.Add(new UnitAmount(prevArcher.unitID, prevArcherAmount));
                }
            }
            else if (isLoop && s_lastArcher != null)
            {
                // A wrapped level of 0 matches no entry, so the whole group of s_iUnitPerLevel
                // units comes from the last tier.
                archers.Add(new UnitAmount(s_lastArcher.unitID, s_iUnitPerLevel));
            }

            return archers;
        }

        /// <summary>
        /// Levels above the loop length wrap around by modulo. With a loop length of 30, level 31
        /// maps to 1 and level 60 maps to 0.
        /// </summary>
        private static int GetLoopLevel(int argLevel)
        {
            if (s_iLoopLevel > 0 && s_iLoopLevel < argLevel)
            {
                return argLevel % s_iLoopLevel;
            }

            return argLevel;
        }

        private static void PostProcess()
        {
            s_lstArchers = (from archer in Table.Values
                            orderby archer.level
                            select archer).ToList();

            if (s_lstArchers.Count > 1)
            {
                s_lastArcher = s_lstArchers[s_lstArchers.Count - 1];
                int lastLevel = s_lastArcher.level;
                s_iUnitPerLevel = lastLevel - s_lstArchers[s_lstArchers.Count - 2].level;
                // The loop length is the last level plus one step, minus one: levels 11 and 21
                // give 21+10-1 = 30.
                s_iLoopLevel = lastLevel + s_iUnitPerLevel - 1;
            }
        }
    }
}
