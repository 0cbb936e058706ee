/*
 * Coupon table rows loaded from tables/InCouponTable.json. Each row holds a ten-character code
 * pattern, an optional fixed code, a group and up to three rewards. GetValidCoupon scans the table
 * for a row whose pattern or fixed code matches the entered text, skipping rows in groups the
 * caller excludes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObvaTro
{
    public class InCouponData : JsonData<int, InCouponData>
    {
        private int Key;
        private int Group;
        /// <summary>
        /// Expected character for each of the first ten coupon positions. A zero or digit here
        /// means any digit is accepted at that position; see CheckCharacter.
        /// </summary>
        private char v1;
        private char v2;
        private char v3;
        private char v4;
        private char v5;
        private char v6;
        private char v7;
        private char v8;
        private char v9;
        private char v10;
        protected int Reward_PriceType_1;
        protected double Reward_PriceCount_1;
        protected int Reward_PriceType_2;
        protected double Reward_PriceCount_2;
        protected int Reward_PriceType_3;
        protected double Reward_PriceCount_3;

        /// <summary>
        /// Static constructor, so the table file is loaded on first use of the type.
        /// </summary>
        static InCouponData()
        {
            LoadTable("tables/InCouponTable.json", true);
        }

        /// <summary>
        /// Code compared case-insensitively in IsValidFixed; while it is empty, no input matches
        /// it.
        /// </summary>
        private string NoRandomValue = string.Empty;

        public int groupID { get { return Group; } }
        public int RewardType1 { get { return Reward_PriceType_1; } }
        public double RewardAmount1 { get { return Reward_PriceCount_1; } }
        public int RewardType2 { get { return Reward_PriceType_2; } }
        public double RewardAmount2 { get { return Reward_PriceCount_2; } }
        public int RewardType3 { get { return Reward_PriceType_3; } }
        public double RewardAmount3 { get { return Reward_PriceCount_3; } }

        /// <summary>
        /// Only the first ten characters are checked, so longer input passes when its prefix fits.
        /// Example: with v1 = 'A' and v2 = '7', "A3..." passes both positions because '3' is a
        /// digit and '7' marks a digit slot, while "a3..." fails at the first position because
        /// letters must match exactly.
        /// </summary>
        public bool IsValid(string argCoupon)
        {
            if (string.IsNullOrEmpty(argCoupon)) return false;
            if (argCoupon.Length < 10) return false;

            if (!CheckCharacter(v1, argCoupon[0])) return false;
            if (!CheckCharacter(v2, argCoupon[1])) return false;
            if (!CheckCharacter(v3, argCoupon[2])) return false;
            if (!CheckCharacter(v4, argCoupon[3])) return false;
            if (!CheckCharacter(v5, argCoupon[4])) return false;
            if (!CheckCharacter(v6, argCoupon[5])) return false;
            if (!CheckCharacter(v7, argCoupon[6])) return false;
            if (!CheckCharacter(v8, argCoupon[7])) return false;
            if (!CheckCharacter(v9, argCoupon[8])) return false;
            if (!CheckCharacter(v10, argCoupon[9])) return false;
            return true;
        }

        public bool IsValidFixed(string argCoupon)
        {
            if (string.IsNullOrEmpty(argCoupon)) return false;
            if (string.IsNullOrEmpty(NoRandomValue)) return false;
            return (NoRandomValue.ToLower() == argCoupon.ToLower());
        }

        /// <summary>
        /// A zero or digit key accepts any digit; any other key needs the same character, including
        /// case.
        /// </summary>
        static bool CheckCharacter(char argKey, char argInput)
        {
            if (argKey == 0 || Char.IsDigit(argKey))
                return Char.IsDigit(argInput);
            if (argKey == argInput)
                return true;
            return false;
        }
        public override int Id { get { return Key; } }
        /// <summary>
        /// Hides the base Table so callers get this type's dictionary.
        /// </summary>
        public new static IDictionary<int, InCouponData> Table { get { return s_table; } }
        public static InCouponData GetTableData(int argId)
        {
            return JsonData<int, InCouponData>.GetTableDataInternal(argId);
        }
        /// <summary>
        /// Returns the first row the dictionary enumeration yields whose pattern or fixed code
        /// matches, or null when none does. A null exception list excludes nothing.
        /// </summary>
        public static InCouponData GetValidCoupon(string argCoupon, List<int> argExceptionGroups)
        {
            foreach (KeyValuePair<int, InCouponData> couponPair in Table)
            {
                InCouponData data = couponPair.Value;
                if (data == null) continue;
                if (argExceptionGroups != null)
                {
                    if (argExceptionGroups.Contains(data.groupID))
                        continue;
                }

                if (data.IsValid(argCoupon)) return data;
                if (data.IsValidFixed(argCoupon)) return data;               
            }

            return null;
        }

    }
}
