/*
 * Holds stat-option rows loaded from a JSON table and groups them by GroupID for weighted random
 * picks. It also keeps static running totals of active option values, both global and per unit.
 * GetGroupData builds and caches one GroupData per group from Table, and PickRandomOption draws
 * from it by weight. The AddOption overloads add into s_dicOptions or a unit's NUnitOptionStat.
 * The Apply helpers read those totals to offset or scale base values, and the Clear methods reset
 * them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ObvaTro;

namespace FenbeTia
{
    public class NOptionStat : TableBaseId<int, NOptionStat>
    {
        /// <summary>
        /// One group's options, plus the running sum of their weights used as the range for random
        /// picks.
        /// </summary>
        public class GroupData
        {
            private int m_iGroupID = 0;
            private float m_fTotalWeight = 0f;
            private List<NOptionStat> m_lstOptions = new List<NOptionStat>();

            public GroupData(int argID)
            {
                m_iGroupID = argID;
                m_fTotalWeight = 0f;
            }
            public void AddOption(NOptionStat argOption)
            {
                // Rejecting null and other-group options keeps the total weight equal to the sum
                // of the listed options.
                if (argOption == null || argOption.groupID != m_iGroupID)
                {
                    return;
                }

                m_fTotalWeight += argOption.weight;
                m_lstOptions.Add(argOption);
            }
            /// <summary>
            /// Walks the options, adding up weights until the sum reaches a random value in [0,
            /// total]. For example, with weights 1 and 3 (total 4), a roll of 2.5 passes the first
            /// (sum 1) and picks the second (sum 4). An empty group returns null.
            /// </summary>
            public NOptionStat PickRandom()
            {
                float fRandom = UnityEngine.Random.Range(0f, m_fTotalWeight);
                NOptionStat pkPick = null;

                float fCurTest = 0f;
                foreach(NOptionStat pkOption in m_lstOptions)
                {
                    fCurTest += pkOption.weight;
                    // The pick is assigned before the test, so a roll equal to the total, or float
                    // rounding at the end, still yields the last option.
                    pkPick = pkOption;
                    if(fRandom <= fCurTest)
                    {
                        break;
                    }
                }

                DebugEmpty.LogFormat("NOptionStat.GroupData.PickRandom() - Total = {0}, Random value = {1}, cur weight = {2}"
                    , m_fTotalWeight, fRandom, fCurTest);

                return pkPick;
            }
        }

        /// <summary>
        /// Groups are built on first request and then reused. They are not rebuilt when later
        /// requests for the same ID arrive.
        /// </summary>
        private static Dictionary<int, GroupData> s_dicGroups = new Dictionary<int, GroupData>();

        /// <summary>
        /// Loads the table the first time the type is used, before any lookup or group build.
        /// </summary>
        static NOptionStat()
        {
            LoadTable("tables/OptionStatTable.json", true);
        }

        #region Json
        private int Key;

        private int GroupID;
        private float Weight;
        private int StatOption1;
        private float StatOption1_base;
        private float StatOption1_add;

        private string Desc = string.Empty;
        #endregion Json

        public NOptionStat() { }

        public int groupID { get { return GroupID; } }
        public float weight { get { return Weight; } }
        public string description { get { return Desc; } }

        public STAT_OPTION option { get { return (STAT_OPTION)StatOption1; } }

        public float GetStat(int argLevel)
        {
            return LevelStat.GetLevelStat(argLevel, StatOption1_base, StatOption1_add);
        }
        public string GetDescription(int argLevel)
        {
            // Levels below 1 are clamped to 1 before the stat is computed.
            float fStat = GetStat(Mathf.Max(1, argLevel));

            // Options numbered below 2000 are shown as percentages. For example, 0.1234 becomes
            // 12.34, and "0.##" keeps at most two decimals.
            if ((int)option < 2000)
            {
                fStat *= 100f;
            }

            string szStat = fStat.ToString("0.##");

            if (string.IsNullOrEmpty(description))
            {
                return szStat;
            }

            // The description is localized and used as a format string, with the number as
            // argument {0}. An empty description returns the bare number.
            return string.Format(StringLocalizer.GetLocalizedString(description), szStat);
        }

        /// <summary>
        /// Scans the whole table once per new group ID. An ID with no rows caches an empty group,
        /// whose PickRandom returns null.
        /// </summary>
        public static GroupData GetGroupData(int argGroupID)
        {
            GroupData pkGroup = null;
            if (s_dicGroups.TryGetValue(argGroupID, out pkGroup) == false)
            {
                pkGroup = new GroupData(argGroupID);

                foreach (NOptionStat pkOption in Table.Values)
                {
                    if (pkOption == null || pkOption.groupID != argGroupID)
                    {
                        continue;
                    }

                    pkGroup.AddOption(pkOption);
                }

                s_dicGroups[argGroupID] = pkGroup;
            }

            return pkGroup;
        }
        public static NOptionStat PickRandomOption(int argGroupID)
        {
            GroupData pkGroup = GetGroupData(argGroupID);
            if (pkGroup == null)
            {
                return null;
            }

            return pkGroup.PickRandom();
        }

        #region Table
        public override int Id { get { return Key; } }

        /// <summary>
        /// Hides the base Table so callers get the loaded s_table as an IDictionary.
        /// </summary>
        public static new IDictionary<int, NOptionStat> Table { get { return s_table; } }

        public static NOptionStat GetTableData(int argId)
        {
            return GetTableDataInternal(argId);
        }
        #endregion Table

        /// <summary>
        /// Raised by the global AddOption with the option and its new total, not the added amount.
        /// </summary>
        public static EventEx.Type<STAT_OPTION, float> onOption = new EventEx.Type<STAT_OPTION, float>();
        private static Dictionary<STAT_OPTION, float> s_dicOptions = new Dictionary<STAT_OPTION, float>(StatOptionComparer.Instance);
        private static Dictionary<int, NUnitOptionStat> s_dicUnitOptions = new Dictionary<int, NUnitOptionStat>();

        public static void ClearOptions()
        {
            s_dicOptions.Clear();
        }
        /// <summary>
        /// An option that was never added reads as 0, which makes the multiply helpers a factor of
        /// 1.
        /// </summary>
        public static float GetOption(STAT_OPTION argOption)
        {
            float fValue = 0f;
            s_dicOptions.TryGetValue(argOption, out fValue);
            return fValue;
        }
        /// <summary>
        /// Adding zero returns the current total without storing it or raising onOption.
        /// </summary>
        public static float AddOption(STAT_OPTION argOption, float argValue)
        {
            float fCurValue = GetOption(argOption);
            if(argValue == 0f)
            {
                //	그냥 리턴
                return fCurValue;
            }

            float fNewValue = fCurValue + argValue;
            s_dicOptions[argOption] = fNewValue;

            //	신규 값을 호출한다. 
            onOption.Call(argOption, fNewValue);
            return fNewValue;
        }


        /// <summary>
        /// Adds the flat gold bonus and the unit's ADD_UNIT_OPTIONS value to the original, then
        /// scales by 1 + GOLD_EARN_FROM_MOB. For example, 100, +10 and +5 with 0.2 give 115 × 1.2 =
        /// 138.
        /// </summary>
        public static double ApplyGoldBonus(int argAttackUnitID, double argOriginal)
        {
            double value = 0;
            NUnitOptionStat nUnitStat = GetUnitOption(argAttackUnitID);
            if(nUnitStat != null)
                value = nUnitStat.GetOption(STAT_OPTION.ADD_UNIT_OPTIONS);

            return ApplyMultiplyOption(argOriginal + GetOption(STAT_OPTION.GOLD_EARN_FROM_MOB_ADD) + value, STAT_OPTION.GOLD_EARN_FROM_MOB);
        }
        public static float ApplyExpBonus(float argOriginal)
        {
            return ApplyMultiplyOption(argOriginal, STAT_OPTION.EXP_EARN_FROM_MOB);
        }
        public static float ApplyMpRegenBonus(float argOriginal)
        {
            return ApplyMultiplyOption(argOriginal, STAT_OPTION.MP_REGEN_AMOUNT);
        }
        /// <summary>
        /// A total of 0.25 turns into a factor of 1.25, so the option stores a fraction above the
        /// base.
        /// </summary>
        public static float ApplyMultiplyOption(float argOriginal, STAT_OPTION argOption)
        {
            float fOptionValue = 1f + GetOption(argOption);
            return argOriginal * fOptionValue;
        }
        public static float ApplyAddOption(float argOriginal, STAT_OPTION argOption)
        {
            float fOptionValue = GetOption(argOption);
            return argOriginal + fOptionValue;
        }

        /// <summary>
        /// The double overload still computes the factor in float before multiplying.
        /// </summary>
        public static double ApplyMultiplyOption(double argOriginal, STAT_OPTION argOption)
        {
            float fOptionValue = 1f + GetOption(argOption);
            return argOriginal * fOptionValue;
        }
        public static double ApplyAddOption(double argOriginal, STAT_OPTION argOption)
        {
            float fOptionValue = GetOption(argOption);
            return argOriginal + fOptionValue;
        }

        public static void ClearUnitOptions()
        {
            s_dicUnitOptions.Clear();
        }
        /// <summary>
        /// A unit ID not seen before gets a new entry that is stored, so the result is never null.
        /// Read-only callers such as ApplyGoldBonus also add entries.
        /// </summary>
        public static NUnitOptionStat GetUnitOption(int argUnitID, bool argCreate = false)
        {
            NUnitOptionStat value = null;
            s_dicUnitOptions.TryGetValue(argUnitID, out value);
            if(value == null)
            {
                value = new NUnitOptionStat(argUnitID);
                s_dicUnitOptions[argUnitID] = value;
            }

            return value;
        }
        /// <summary>
        /// Unit options go to that unit's record; all other options go to the global totals and
        /// raise onOption.
        /// </summary>
        public static float AddOption(int argUnit, STAT_OPTION argOption, float argValue)
        {
            if (argOption.IsUnitOption())
            {
                NUnitOptionStat pkStat = GetUnitOption(argUnit, true);
                if(pkStat == null)
                {
                    return 0f;
                }
                return pkStat.AddOption(argOption, argValue);
            }
            else
            {
                return AddOption(argOption, argValue);
            }
        }

        /// <summary>
        /// A unit option is added to every unit in the group, and nothing happens if the group
        /// lookup returns null. A non-unit option is added once, globally.
        /// </summary>
        public static void AddOptionGroup(int argUnitGroup, STAT_OPTION argOption, float argValue)
        {
            if(argOption.IsUnitOption())
            {
                List<int> lstUnitIDs = Unit.GetUnitsInGroup(argUnitGroup);
                if(lstUnitIDs != null)
                {
                    foreach(int unitId in lstUnitIDs)
                    {
                        NUnitOptionStat pkStat = GetUnitOption(unitId, true);
                        if(pkStat == null)
                        {
                            continue;
                        }
                        pkStat.AddOption(argOption, argValue);
                    }
                }
            }
            else
            {
                AddOption(argOption, argValue);
            }
        }
    }
}
