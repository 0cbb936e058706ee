/*
 * Float helpers that widen to double for text formatting, turn a count of seconds into day, hour,
 * minute and second text under a TimeFormat, wrap angles into -180..180, and add with saturation.
 * RemainSecondsToText splits the seconds into units, and ToText assembles them using the format's
 * unitMax, unitMin, per-unit format strings and ceilSeconds.
 */
using UnityEngine;

namespace ObvaTro
{
	public static class FloatExtensions
	{
		public static string ToStringTextShort(this float value, TextFormat argTextFormat)
		{
			return ((double)value).ToStringTextShort(argTextFormat);
		}

		public static string ToStringTextShort(this float value, TextFormat argTextFormat, string argFixFormat)
		{
			return ((double)value).ToStringTextShort(argTextFormat, argFixFormat);
		}

		public static float GetProgress(this float fCurrent, float fMin, float fMax)
		{
			var a = fCurrent - fMin;
			var b = Mathf.Abs(fMax - fMin);

			// Unlike the double version, a zero-width range returns 1 here.
			if (b > 0f)
			{
				return Mathf.Clamp01(a / b);
			}

			return 1f;
		}

		public static int RemainSecondsToInt(this float value)
		{
			// Rounds up and floors at zero, so 2.1 gives 3 and -1.5 gives 0.
			return Mathf.Max(0, (int)Mathf.Ceil(value));
		}

		/// <summary>
		/// 초를 표시 형태의 문자열로 전환
		/// </summary>
		public static string RemainSecondsToText(this float value, TimeFormat format = null)
		{
			var iDays = 0;
			var iHours = 0;
			var iMinutes = 0;
			float fSeconds = value;

			// The comparisons are strict, so exactly 86400 seconds becomes 24 hours rather than
			// one day. As a worked case, 90061 seconds splits into 1 day, 1 hour, 1 minute and 1
			// second.
			if (fSeconds > (60 * 60 * 24))
			{
				iDays = (int)(fSeconds / (60 * 60 * 24));
				fSeconds -= iDays * 86400;
			}

			if (fSeconds > (60 * 60))
			{
				iHours = (int)(fSeconds / (60 * 60));
				fSeconds -= iHours * 3600;
			}

			if (fSeconds > 60)
			{
				iMinutes = (int)(fSeconds / 60);
				fSeconds -= iMinutes * 60;
			}

			return ToText(iDays, iHours, iMinutes, fSeconds, format);
		}

		public static string ToText(this int iDays, int iHours, int iMinutes, float fSeconds, TimeFormat format = null)
		{
			if (format == null)
			{
				format = TimeFormat.Default;
			}

			var szCache = string.Empty;
			// Holds the amount carried down from larger units that are folded into smaller ones;
			// it is counted in hours, then in minutes, then in seconds as it moves down.
			int iStkedHours = 0;

			// A unit is written on its own when unitMax compares above it, absorbs the carried
			// amount when it equals unitMax, and is converted into the next unit when unitMax
			// compares below it. For example, with unitMax HOUR and days carried, 1 day 2 hours
			// writes 26 hours.
			if (iDays > 0)
			{
				if (format.unitMax == TimeFormat.Unit.DAY)
				{
					szCache = (iDays + iStkedHours).ToString(format.days);
				}
				else if (format.unitMax > TimeFormat.Unit.DAY)
				{
					szCache += iDays.ToString(format.days);
				}
				else
				{
					iStkedHours += iDays * 24;
				}
			}
			else if (format.unitMin >= TimeFormat.Unit.DAY)
			{
				// A zero unit is still written, as 0 in that unit's format, when unitMin compares
				// at or above it.
				szCache = 0.ToString(format.days);
			}

			if (iHours > 0)
			{
				if (format.unitMax == TimeFormat.Unit.HOUR)
				{
					szCache += (iHours + iStkedHours).ToString(format.hours);
				}
				else if (format.unitMax > TimeFormat.Unit.HOUR)
				{
					szCache += iHours.ToString(format.hours);
				}
				else
				{
					iStkedHours = (iHours + iStkedHours) * 60;
				}
			}
			else if (format.unitMin >= TimeFormat.Unit.HOUR)
			{
				szCache += 0.ToString(format.hours);
			}

			if (iMinutes > 0)
			{
				if (format.unitMax == TimeFormat.Unit.MINUTE)
				{
					szCache += (iMinutes + iStkedHours).ToString(format.minutes);
				}
				else if (format.unitMax > TimeFormat.Unit.MINUTE)
				{
					szCache += iMinutes.ToString(format.minutes);
				}
				else
				{
					iStkedHours = (iMinutes + iStkedHours) * 60;
				}
			}
			else if (format.unitMin >= TimeFormat.Unit.MINUTE)
			{
				szCache += 0.ToString(format.minutes);
			}

			if (fSeconds > 0f)
			{
				if (format.unitMax == TimeFormat.Unit.SECOND)
				{
					fSeconds += iStkedHours;
				}

				// ceilSeconds rounds up before formatting, so 4.2 shows as 5.
				if (format.ceilSeconds)
				{
					fSeconds = Mathf.Ceil(fSeconds);
				}
				szCache += fSeconds.ToString(format.seconds);
			}
			else if (format.unitMin >= TimeFormat.Unit.SECOND)
			{
				szCache += 0.ToString(format.seconds);
			}

			return szCache;
		}

		public static string ToStringWithComma(this float value)
		{
			return string.Format("{0:n0}", value);
		}

        public static float MakeMinAngle(this float value)
        {
            // Reduces the magnitude into 0..360, moves values over 180 to the negative side, then
            // restores the sign: 270 gives -90, -270 gives 90, and 540 gives 180.
            float fSign = Mathf.Abs(value);
            fSign -= 360f * Mathf.FloorToInt(fSign / 360);

            fSign = fSign > 180 ? fSign - 360f : fSign;
            if (value < 0)
            {
                return -fSign;
            }
            else
            {
                return fSign;
            }
        }

        public static float SafeAdd(this float a, float b)
        {
            if (b == 0)
            {
                return a;
            }

            // Clamps at float.MaxValue instead of letting the sum reach infinity; a zero b returns
            // a unchanged.
            if (a > float.MaxValue - b)
            {
                return float.MaxValue;
            }

            return a + b;
        }

        public static float SafeMoneyAdd(this float a, float b)
        {
            if (b > 0)
            {
                if (a > float.MaxValue - b)
                {
                    return float.MaxValue;
                }

                return a + b;
            }
            else if (b < 0)
            {
                var fValue = a + b;
                // A negative b never takes the total below zero; 100 plus -150 returns 0.
                if (fValue < 0 || fValue > a)
                {
                    return 0;
                }

                return fValue;
            }
            else
            {
                return a;
            }
        }
    }
}
