/*
 * Calendar helpers for DayOfWeek and DateTime. They map weekdays to a Monday-first order, find a
 * date's week within its month, snap times to UTC-labelled midnights, test whether a day, week or
 * month boundary lies between two times, and count seconds to the next midnight or Monday. The
 * midnight helpers feed the week test and the remaining-seconds helpers, so a change to how they
 * truncate also changes those results. JsonData wraps a DateTime as a raw tick count for
 * serialization.
 */
using System;

namespace ObvaTro
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Returns the one-character Korean weekday name; an undefined enum value falls through to
        /// an empty string.
        /// </summary>
        public static string ToStringKorean(this DayOfWeek source)
        {
            switch (source)
            {
                case DayOfWeek.Sunday:
                    return "일";
                case DayOfWeek.Monday:
                    return "월";
                case DayOfWeek.Tuesday:
                    return "화";
                case DayOfWeek.Wednesday:
                    return "수";
                case DayOfWeek.Thursday:
                    return "목";
                case DayOfWeek.Friday:
                    return "금";
                case DayOfWeek.Saturday:
                    return "토";
            }
            return string.Empty;
        }

        /// <summary>
        /// Gives a Monday-first, zero-based index: Monday is 0 and Sunday is 6, unlike the enum's
        /// own values where Sunday is 0. Undefined values give -1.
        /// </summary>
        public static int ToIndex(this DayOfWeek source)
        {
            switch (source)
            {
                case DayOfWeek.Monday:
                    return 0;
                case DayOfWeek.Tuesday:
                    return 1;
                case DayOfWeek.Wednesday:
                    return 2;
                case DayOfWeek.Thursday:
                    return 3;
                case DayOfWeek.Friday:
                    return 4;
                case DayOfWeek.Saturday:
                    return 5;
                case DayOfWeek.Sunday:
                    return 6;
            }
            return -1;
        }

        /// <summary>
        /// 어짜피 월요일부터 시작하니까
        /// 월요일이 1날짜숫자, 일요일이 7 날짜숫자
        /// DateExtensions 에 만든이유는 DayOfWeek 이 Int로 바뀔 수도 있으니까(확장성)
        /// </summary>        
        public static int DateNumber(this DayOfWeek source)
        {
            // Only Sunday is remapped, from 0 to 7; Monday to Saturday keep their enum values 1 to
            // 6.
            return source == DayOfWeek.Sunday ? 7 : (int)source;
        }

        // DayOfWeek 의 상/하의 관계는 날짜 넘버가 높은것이 상위이므로 이렇게
        public static bool IsGreater(this DayOfWeek source, DayOfWeek other)
        {
            // With Sunday as 7, Sunday is greater than every other day and Monday is the lowest.
            return source.DateNumber() > other.DateNumber();
        }

        public static int WeekNumberOfMonth(this DateTime date)
        {
            // Time of day is dropped so the subtraction at the end counts whole days.
            date = date.Date;
            DateTime firstMonthDay = new DateTime(date.Year, date.Month, 1);
            // (8 - dow) % 7 is the offset to the first Monday on or after the 1st: a Sunday 1st
            // gives 1, a Monday 1st gives 0 and a Wednesday 1st gives 5.
            DateTime firstMonthMonday = firstMonthDay.AddDays((8 - (int)firstMonthDay.DayOfWeek) % 7);
            // Days before the month's first Monday belong to the last week of the previous month,
            // so counting restarts from that month's first Monday.
            if (firstMonthMonday > date)
            {
                firstMonthDay = firstMonthDay.AddMonths(-1);
                firstMonthMonday = firstMonthDay.AddDays((8 - (int)firstMonthDay.DayOfWeek) % 7);
            }
            // Whole days since the first Monday, divided by 7, plus 1: if the first Monday is day
            // 6, then day 20 gives 14 / 7 + 1 = 3.
            return (date - firstMonthMonday).Days / 7 + 1;
        }

        public static DateTime Today(this DateTime time)
        {
            // Keeps only the calendar date and labels it UTC without converting, so a local time
            // keeps its local date; the next three helpers build on the same midnight.
            return new DateTime(time.Year, time.Month, time.Day, 0, 0, 0, DateTimeKind.Utc);
        }
        public static DateTime Tommorow(this DateTime time)
        {
            return new DateTime(time.Year, time.Month, time.Day, 0, 0, 0, DateTimeKind.Utc).AddDays(1);
        }
        public static DateTime Yesterday(this DateTime time)
        {
            return new DateTime(time.Year, time.Month, time.Day, 0, 0, 0, DateTimeKind.Utc).AddDays(-1);
        }
        public static DateTime ChangeDay(this DateTime time, int iDay)
        {
            return new DateTime(time.Year, time.Month, time.Day, 0, 0, 0, DateTimeKind.Utc).AddDays(iDay);
        }

        public static DateTime LastDayOfMonth(this DateTime time)
        {
            // Returns midnight of the month's last day with unspecified kind, not UTC like the
            // helpers above.
            return new DateTime(time.Year, time.Month, DateTime.DaysInMonth(time.Year, time.Month));
        }

        public static DateTime FirstDayOfNextMonth(this DateTime time)
        {
            // Adding one day to the last day rolls into the next month, and from month 12 into the
            // next year.
            return time.LastDayOfMonth().AddDays(1);
        }

        public static bool HasDayPassed(this DateTime timeBefore, DateTime timeAfter)
        {
            // True once 24 hours have elapsed or when the day-of-month numbers differ, so crossing
            // midnight counts even after a few minutes; only the day number is compared, not month
            // or year.
            var hasDayPassed = timeAfter.Subtract(timeBefore).TotalDays >= 1 || timeBefore.Day != timeAfter.Day;
            return hasDayPassed;
        }

        public static bool HasWeekPassed(this DateTime timeBefore, DateTime timeAfter)
        {
            var diff = timeAfter.Subtract(timeBefore);
            var hasDayPassed = diff.TotalDays >= 1 || timeBefore.Day != timeAfter.Day;

            // A week can only pass if a day has, so the cheaper check runs first.
            if (!hasDayPassed)
                return false;

            // Days from timeBefore's date to the next Monday; Sunday keeps the initial 1, and a
            // Monday start waits a full 7 days.
            int restDaysUntilMonday = 1;

            switch (timeBefore.DayOfWeek)
            {
                case DayOfWeek.Saturday:
                    restDaysUntilMonday = 2;
                    break;
                case DayOfWeek.Friday:
                    restDaysUntilMonday = 3;
                    break;
                case DayOfWeek.Thursday:
                    restDaysUntilMonday = 4;
                    break;
                case DayOfWeek.Wednesday:
                    restDaysUntilMonday = 5;
                    break;
                case DayOfWeek.Tuesday:
                    restDaysUntilMonday = 6;
                    break;
                case DayOfWeek.Monday:
                    restDaysUntilMonday = 7;
                    break;
            }

            // ChangeDay truncates to midnight first, so the threshold is the time left until the
            // next Monday's midnight, and the elapsed span must strictly exceed it: Friday 18:00
            // gives 3 days minus 18 hours, which is 2.25 days.
            if (diff.TotalDays > timeBefore.ChangeDay(restDaysUntilMonday).Subtract(timeBefore).TotalDays)
                return true;
            else
                return false;
        }

        public static bool HasMonthPassed(this DateTime timeBefore, DateTime timeAfter)
        {
            // Compares only year and month: crossing into any later month counts even after one
            // minute, and a later time in the same month never does.
            var hasMonthPassed = timeBefore.Year < timeAfter.Year
                || (timeBefore.Year == timeAfter.Year && timeBefore.Month < timeAfter.Month);
            return hasMonthPassed;
        }

        public static float RemainSeconds(this DateTime timeNow, DateTime timeDest)
        {
            // Negative when timeDest has already passed; the double result is narrowed to float.
            return (float)(timeDest - timeNow).TotalSeconds;
        }

        public static float RemainSecondsUntilTomorrow(this DateTime timeNow)
        {
            return timeNow.RemainSeconds(timeNow.Tommorow());
        }

        /// <summary>
        /// 푸시 알림을 주기 위한 확장 메서드
        /// </summary>
        public static float RemainSecondsUntilNextWeek(this DateTime timeNow)
        {
            // Because the search starts from tomorrow, a call on a Monday targets the following
            // Monday 7 days out, and a call on a Sunday targets the next midnight.
            var nextDay = timeNow.Tommorow();
            // 푸시 알림을 주는 날짜는 nextDay 이후 처음 오는 월요일(nextDay가 월요일이면 그날) 0시
            var pushDay = nextDay;

            switch (nextDay.DayOfWeek)
            {
                case DayOfWeek.Tuesday:
                    pushDay = nextDay.AddDays(6);
                    break;
                case DayOfWeek.Wednesday:
                    pushDay = nextDay.AddDays(5);
                    break;
                case DayOfWeek.Thursday:
                    pushDay = nextDay.AddDays(4);
                    break;
                case DayOfWeek.Friday:
                    pushDay = nextDay.AddDays(3);
                    break;
                case DayOfWeek.Saturday:
                    pushDay = nextDay.AddDays(2);
                    break;
                case DayOfWeek.Sunday:
                    pushDay = nextDay.AddDays(1);
                    break;
                default:
                    break;
            }

            return timeNow.RemainSeconds(pushDay);
        }



        /// <summary>
        /// Serializable wrapper that stores a DateTime as its tick count in the public value field;
        /// the implicit conversions let it be assigned to and from DateTime directly.
        /// </summary>
        [Serializable]
        public struct JsonData
        {
            private static readonly long MinValue = DateTime.MinValue.Ticks;
            private static readonly long MaxValue = DateTime.MaxValue.Ticks;

            public JsonData(long ticks)
            {
                this.value = ticks;
            }

            public static implicit operator DateTime(JsonData jdt)
            {
                try
                {
                    // Out-of-range ticks are clamped to DateTime.MinValue or MaxValue before
                    // reaching the DateTime constructor, which throws for them; any other failure
                    // also falls back to MinValue.
                    if (jdt.value < DateTimeExtensions.JsonData.MinValue)
                        return DateTime.MinValue;
                    else if (jdt.value > DateTimeExtensions.JsonData.MaxValue)
                        return DateTime.MaxValue;

                    return new DateTime(jdt.value);
                }
                catch
                {
                    return DateTime.MinValue;
                }
            }

            /// <summary>
            /// Only dt.Ticks is stored and the Kind is discarded, so a round trip yields a value of
            /// unspecified kind.
            /// </summary>
            public static implicit operator JsonData(DateTime dt)
            {
                try
                {
                    return new JsonData(dt.Ticks);
                }
                catch
                {
                    return new JsonData(MinValue);
                }
            }

            public long value;
        }
    }
}
