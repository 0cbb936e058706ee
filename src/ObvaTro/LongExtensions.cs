/*
 * Long helpers that write numbers in Korean units of powers of 10000, plus formatting, digit
 * counting and saturating addition. ToStringKorean spells every nonzero four-digit group with its
 * unit. ToStringKoreanShort keeps only the largest unit, with a fixed number of decimals. The
 * other formatters cast to double or float and reuse those classes.
 */
using UnityEngine;

namespace ObvaTro
{
	/* Extension Methods
	* refer to https://docs.microsoft.com/en-us/dotnet/csharp/programming-guide/classes-and-structs/extension-methods
	*/
	public static class LongExtensions
	{
		private const int UNIT_10000    = 10000;
		private const int AMOUNT_0_OF_10000 = 4;

		/// <summary>
		/// Suffix for each four-digit group counted from the right, one power of 10000 per step.
		/// </summary>
		private static readonly string[] TEXT_UNITS = {
			"",
			"만",
			"억",
			"조",
			"경",
			"해",
		};

		private const string TEXT_1 = "";
		private const string TEXT_4_ZERO = "만";
		private const string TEXT_8_ZERO = "억";
		private const string TEXT_12_ZERO = "조";
		private const string TEXT_16_ZERO = "경";
		private const string TEXT_20_ZERO = "해";

		/// <summary>
		/// Thresholds for the short form. Each name counts the digits of its threshold, so UNIT_17
		/// is 10^16 and pairs with TEXT_16_ZERO.
		/// </summary>
		private const long UNIT_17 = 10000000000000000;
		private const long UNIT_13 = 1000000000000;
        private const long UNIT_9 = 100000000;
		private const long UNIT_5 = 10000;

        public static string ToStringKorean(this long value)
        {
            string strBase = value.ToString();

            // Values below 10000, including every negative value, are returned as plain digits.
            if (value < UNIT_5)
            {  
                return strBase;
            }

            string strText = string.Empty;
            int iBeforeIndex = strBase.Length;

            // Walks groups of four digits from the right. For 123456789, i = 1 takes 6789, i = 2
            // takes 2345 and adds 만, and i = 3 takes 1 and adds 억, giving 1억2345만6789. The loop
            // stops once a group starts at index 0.
            for (int i = 1; i <= TEXT_UNITS.Length; ++i)
            {
                int iCurStart = UnityEngine.Mathf.Max(0, strBase.Length - i * AMOUNT_0_OF_10000);
                string strUnitText = string.Empty;

                for (int k = iCurStart; k < iBeforeIndex; ++k)
                {
                    // Leading zeros in a group are dropped and an all-zero group adds nothing, so
                    // 100000000 becomes 1억.
                    if (strUnitText.Length == 0 && strBase[k] == '0')
                    {
                        continue;
                    }
                    strUnitText += strBase[k];
                }

                if (strUnitText.Length > 0)
                {
                    strText = TEXT_UNITS[i - 1] + strText;
                    strText = strUnitText + strText;
                }

                iBeforeIndex = iCurStart;
                if (iCurStart == 0)
                {
                    break;
                }
            }

            return strText;
        }

        public static string ToStringKoreanShort(this long value, bool bCeil = false, int iPrecision = 1)
        {
            // Scaling by 10 to the power iPrecision before rounding keeps that many decimals.
            float fPrecisionAmount = UnityEngine.Mathf.Pow(10f, iPrecision);
            long iUnit = 1;
            string strUnit = string.Empty;
            if (value >= UNIT_17)
            {
                iUnit = UNIT_17;
                strUnit = TEXT_16_ZERO;
            }
            else if (value >= UNIT_13)
            {
                iUnit = UNIT_13;
                strUnit = TEXT_12_ZERO;
            }
            else if (value >= UNIT_9)
            {
                iUnit = UNIT_9;
                strUnit = TEXT_8_ZERO;
            }
            else if (value >= UNIT_5)
            {
                iUnit = UNIT_5;
                strUnit = TEXT_4_ZERO;
            }
            else
            {
                return value.ToString();
            }

            // For 123456789 with precision 1, 123456789 * 10 / 10^8 is about 12.35. That is
            // floored to 12 and divided back to 1.2, shown as 1.2억; with bCeil it becomes 1.3억.
            float fValue = value * fPrecisionAmount / iUnit;
            fValue = bCeil ? UnityEngine.Mathf.Ceil(fValue) / fPrecisionAmount : UnityEngine.Mathf.Floor(fValue) / fPrecisionAmount;

            return fValue.ToString() + strUnit;
        }

        public static string ToStringTextShort(this long value, TextFormat argTextFormat)
        {
            return ((double)value).ToStringTextShort(argTextFormat);
        }

        public static string ToStringTextShort(this long value, TextFormat argTextFormat, string argFixFormat)
        {
            return ((double)value).ToStringTextShort(argTextFormat, argFixFormat);
        }

        public static string ToStringWithComma(this long value)
        {
            return string.Format("{0:n0}", value);
        }

        public static string FromSecondsToText(this long value, TimeFormat format = null)
        {
            return ((float)value).RemainSecondsToText(format);
        }

        public static int Digits(this long n)
        {
            // Zero gives 1; any other value counts the digits of its absolute value through Log10.
            return n == 0 ? 1 : Mathf.FloorToInt(Mathf.Log10(Mathf.Abs(n)) + 1);
        }

        public static long SafeAdd(this long a, long b)
        {
            if (b == 0)
            {
                return a;
            }

            // Only upward overflow clamps to long.MaxValue.
            if (b > 0 && a > long.MaxValue - b)
            {
                return long.MaxValue;
            }

            return a + b;
        }

        public static long SafeMoneyAdd(this long a, long b)
        {
            if (b > 0)
            {
                if (a > long.MaxValue - b)
                {
                    return long.MaxValue;
                }

                return a + b;
            }
            else if (b < 0)
            {
                var iValue = a + b;
                // Negative or wrapped results clamp to 0, so the balance cannot go below zero.
                if (iValue < 0 || iValue > a)
                {
                    return 0;
                }

                return iValue;
            }
            else
            {
                return a;
            }
        }
    }
}
