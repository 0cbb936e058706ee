/*
 * Int helpers. Formatting and seconds-to-text delegate to the long, float and double extension
 * classes. The rest are digit counting, parity, a 0..1 progress ratio, combinatorics in long
 * arithmetic, a hypergeometric draw probability and saturating addition.
 */
using UnityEngine;

namespace ObvaTro
{
	public static class IntExtensions
	{
		public static string ToStringTextShort(this int value, TextFormat argTextFormat)
		{
			return ((double)value).ToStringTextShort(argTextFormat);
		}

		public static string ToStringTextShort(this int value, TextFormat argTextFormat, string argFixFormat)
		{
			return ((double)value).ToStringTextShort(argTextFormat, argFixFormat);
		}

		public static string ToStringWithComma(this int value)
		{
			return string.Format("{0:n0}", value);
		}

		public static string ToStringKorean(this int value)
		{
			return ((long)value).ToStringKorean();
		}

		/// <summary>
		///。전체 값을 텍스트로 표시
		/// </summary>
		public static string FromSecondsToText(this int value, TimeFormat format = null)
		{
			return ((long)value).FromSecondsToText(format);
		}

        public static string RemainSecondsToString(this int value, TimeFormat format = null)
        {
            return ((float)value).RemainSecondsToText(format);
        }

        public static int Digits(this int n)
        {
            // Counts the decimal digits of the absolute value through Log10, so 999 gives 3 and
            // -1000 gives 4. Zero is special-cased to 1 because Log10 of 0 is negative infinity.
            return n == 0 ? 1 : Mathf.FloorToInt(Mathf.Log10(Mathf.Abs(n)) + 1);
        }

        public static bool IsEven(this int iValue)
        {
            // Negative even numbers also give remainder 0, since -4 % 2 is 0.
            return iValue % 2 == 0;
        }

        public static float GetProgress(this int iCurrent, int iMin, int iMax)
        {
            return ((float)iCurrent).GetProgress(iMin, iMax);
        }

        /// <summary>
        /// nPr(n, r) divided by r!, so nCr(5, 2) is 20 / 2 = 10.
        /// </summary>
        public static long nCr(int n, int r)
        {
            return nPr(n, r) / Factorial(r);
        }

        public static long nPr(int n, int r)
        {
            return FactorialDivision(n, n - r);
        }

        /// <summary>
        /// Multiplies from topFactorial down to divisorFactorial + 1. That equals topFactorial! /
        /// divisorFactorial! without forming either factorial, and an empty range gives 1.
        /// </summary>
        private static long FactorialDivision(int topFactorial, int divisorFactorial)
        {
            long ret = 1;
            for (int i = topFactorial; i > divisorFactorial; i--)
            {
                ret *= i;
            }
            return ret;
        }

        private static long Factorial(int i)
        {
            if (i <= 1)
                return 1;
            return i * Factorial(i - 1);
        }
        

        /// <summary>
        /// Hypergeometric probability of drawing exactly argNeedCount wanted items when
        /// argPickCount are drawn from argDeckCount that hold argWantCount wanted ones: C(want,
        /// need) * C(deck - want, pick - need) / C(deck, pick). Deck 10, want 4, need 1 and pick 2
        /// give 4 * 6 / 45, about 0.533.
        /// </summary>
        public static float GetProbability(int argWantCount, int argNeedCount, int argDeckCount, int argPickCount)
        {
            if (argNeedCount <= 0)
            {
                return 1;
            }

            if (argPickCount <= 0 || argPickCount < argNeedCount)
            {
                return 0;
            }

            long topCount = (long)nCr(argWantCount, argNeedCount);
            long bottomCount = (long)nCr(argDeckCount - argWantCount, argPickCount - argNeedCount);
            long all = (long)nCr(argDeckCount, argPickCount);

            return (topCount * bottomCount) / (float)all;
        }

        public static int SafeAdd(this int a, int b)
        {
            if(b == 0)
            {
                return a;
            }

            // Only upward overflow is clamped to int.MaxValue; a negative b is added as is.
            if (b > 0 && a > int.MaxValue - b)
            {
                return int.MaxValue;
            }

            return a + b;
        }

        public static int SafeMoneyAdd(this int a, int b)
        {
            if (b > 0)
            {
                if (a > int.MaxValue - b)
                {
                    return int.MaxValue;
                }

                return a + b;
            }
            else if (b < 0)
            {
                var iValue = a + b;
                // A result above a means the subtraction wrapped around. That case and any
                // negative result give 0, so 100 plus -150 returns 0.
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
