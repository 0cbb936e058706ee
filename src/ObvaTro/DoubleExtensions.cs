/*
 * Number helpers for double: text formatting through an optional TextFormat, a clamped 0..1
 * progress ratio, whole remaining seconds, and additions that saturate at double.MaxValue, with a
 * money variant that also floors at zero. The int, long and float extension classes cast into
 * these formatting methods.
 */
using System;

namespace ObvaTro
{
	public static class DoubleExtensions
	{
		public static string ToStringTextShort(this double value, TextFormat argTextFormat)
		{
			// Without a TextFormat the value falls back to comma grouping.
			if (argTextFormat == null)
			{
				return value.ToStringWithComma();
			}

			return argTextFormat.ToString(value);
		}

		public static string ToStringTextShort(this double value, TextFormat argTextFormat, string argFixFormat)
		{
			// argFixFormat wraps the short text, which is passed to it as argument {0}.
			return string.Format(argFixFormat, value.ToStringTextShort(argTextFormat));
		}

		public static string ToStringWithComma(this double value)
		{
			// Rounds to no decimals and uses the current culture's group separator, so 1234567.6
			// shows as 1,234,568 under English culture.
			return string.Format("{0:n0}", value);
		}

		public static float GetProgress(this double dCurrent, double dMin, double dMax)
		{
			double dNumerator = dCurrent - dMin;
			double dDenomin = Math.Abs(dMax - dMin);

			float fResult = 0;
			// A zero-width range leaves 0. The width is taken as absolute, so current 15 in the
			// range 10..20 gives 0.5.
			if (dDenomin > 0)
			{
				fResult = (float)(dNumerator / dDenomin);
			}

			if(fResult > 1.0f)
			{
				return 1f;
			}
			else if(fResult < 0f)
			{
				return 0f;
			}

			return fResult;
		}

		public static int RemainSecondsToInt(this double value)
		{
			return ((float)value).RemainSecondsToInt();
		}

        public static double SafeAdd(this double a, double b)
        {
            if (b == 0)
            {
                return a;
            }

            if (a > double.MaxValue - b)
            {
                return double.MaxValue;
            }

            return a + b;
        }

        public static double SafeMoneyAdd(this double a, double b)
        {
            if (b > 0)
            {
                if (a > double.MaxValue - b)
                {
                    return double.MaxValue;
                }

                return a + b;
            }
            else if(b < 0)
            {
                // Withdrawing more than a holds gives 0: 100 plus -150 yields 0 rather than -50.
                var dValue = a + b;
                if (dValue < 0 || dValue > a)
                {
                    return 0;
                }

                return dValue;
            }
            else
            {
                return a;
            }
        }
    }
}
