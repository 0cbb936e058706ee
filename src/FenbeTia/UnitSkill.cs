/*
 * Skill table row, loaded from a JSON table in the static constructor, with a per-level
 * description builder. Each [vN] placeholder in the localized text is replaced by a value computed
 * from the base array, the per-level increment array and the optional cap array, all at index N-1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObvaTro;

namespace FenbeTia
{

    public class UnitSkill : TableBaseId<string, UnitSkill>
    {

        /// <summary>
        /// The position in this array is also the index into the three value arrays, so [v1] reads
        /// element 0.
        /// </summary>
        static readonly string[] DESC_VALUE_KEY = new string[] {
            "[v1]", "[v2]", "[v3]", "[v4]", "[v5]"
        };

        static UnitSkill()
        {
            LoadTable("tables/UnitTable_Skill.json", true);
        }

        private string Name = string.Empty;

        public string skillName
        {
            get
            {
                return Name;
            }
        }

        // ex : SkillDesc = "[v1]의 피해를 입히고 [v2]초간 공격 할 수 없다"
        public string SkillIcon;
        public string SkillDesc;
        // SkillDesc_BaseVal = [100, 1]
        public float[] SkillDesc_BaseVal;
        // SkillDesc_LvAddVal = [5, 0]
        public float[] SkillDesc_LvAddVal;
        public float[] SkillDesc_LvLimitVal;

        public string GetDescription(int argLevel)
        {
            if (string.IsNullOrEmpty(SkillDesc))
                return string.Empty;

            string desc = SkillDesc.GetLocalizedString();
            for(int i = 0, cntI = DESC_VALUE_KEY.Length; i < cntI; ++i)
            {
                if (!desc.Contains(DESC_VALUE_KEY[i])) continue;
                float value = GetDescValue(i, argLevel);
                // Formats to at most two decimals with no trailing zeros; for example, 12.5 prints
                // as 12.5 and 3.0 prints as 3.
                desc = desc.Replace(DESC_VALUE_KEY[i], value.ToString("0.##"));
            }
            return desc;
        }

        private float GetDescValue(int argIndex, int argLevel)
        {
            float baseVal = SkillDesc_BaseVal.SafeGetAt<float>(argIndex, 0f);
            float lvAddVal = SkillDesc_LvAddVal.SafeGetAt<float>(argIndex, 0f);
            // Level 1 gives the base value; with base 100 and increment 5, level 3 gives 110. Each
            // lookup passes 0f as its fallback.
            float val = baseVal + lvAddVal * (argLevel - 1);
            float valLimit = SkillDesc_LvLimitVal.SafeGetAt<float>(argIndex, 0f);
            // A cap of zero or less means no cap; a cap of 108 would hold that level-3 value at
            // 108.
            if (valLimit > 0)
                val = Mathf.Min(valLimit, val);
            return val;
        }

        public static IDictionary<string, UnitSkill> Table
        {
            get
            {
                return s_table;
            }
        }

        public static UnitSkill GetTableData(string argId)
        {
            return GetTableDataInternal(argId);
        }
    }

}
