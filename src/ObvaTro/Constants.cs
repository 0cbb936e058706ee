/*
 * Groups shared constants: localisation keys for weekday names, angle sizes in degrees, and
 * time-unit conversions. GetDayShort and GetDay map a DayOfWeek to its short or full key.
 */
namespace ObvaTro
{
  using System;

  public static class Constants
  {
    #region 텍스트
    public static class Text
    {
      public const string MON = "TXT_MON";
      public const string TUE = "TXT_TUE";
      public const string WED = "TXT_WED";
      public const string THU = "TXT_THU";
      public const string FRI = "TXT_FRI";
      public const string SAT = "TXT_SAT";
      public const string SUN = "TXT_SUN";

      public const string Monday = "TXT_MONDAY";
      public const string Tuesday = "TXT_TUESDAY";
      public const string Wednesday = "TXT_WEDNESDAY";
      public const string Thursday = "TXT_THURSDAY";
      public const string Friday = "TXT_FRIDAY";
      public const string Saturday = "TXT_SATURDAY";
      public const string Sunday = "TXT_SUNDAY";

      /// <summary>
      /// Sunday maps to SUN, and so on. A value outside the seven enum members, such as a cast
      /// integer, returns an empty string.
      /// </summary>
      public static string GetDayShort(DayOfWeek argDay) {
        switch(argDay) {
          case DayOfWeek.Sunday:
            return SUN;
          case DayOfWeek.Monday:
            return MON;
          case DayOfWeek.Tuesday:
            return TUE;
          case DayOfWeek.Wednesday:
            return WED;
          case DayOfWeek.Thursday:
            return THU;
          case DayOfWeek.Friday:
            return FRI;
          case DayOfWeek.Saturday:
            return SAT;
          default:
            return string.Empty;
        }
      }

      public static string GetDay(DayOfWeek argDay) {
        switch(argDay) {
          case DayOfWeek.Sunday:
            return Sunday;
          case DayOfWeek.Monday:
            return Monday;
          case DayOfWeek.Tuesday:
            return Tuesday;
          case DayOfWeek.Wednesday:
            return Wednesday;
          case DayOfWeek.Thursday:
            return Thursday;
          case DayOfWeek.Friday:
            return Friday;
          case DayOfWeek.Saturday:
            return Saturday;
          default:
            return string.Empty;
        }
      }
    }
    #endregion

    #region 각도
    public static class Angle
    {
      /// <summary>
      /// A full turn in degrees; HALF_ROUND is half of it.
      /// </summary>
      public const float ROUND = 360f;
      public const float HALF_ROUND = 180f;
    }
    #endregion

    #region 시간
    public static class Time
    {
      public const int SECONDS_PER_MINUTE = 60;
      public const int MINUTES_PER_HOUR = 60;
      public const int HOURS_PER_DAY = 24;
      public const int DAYS_PER_WEEK = 7;

      /// <summary>
      /// These resolve at compile time: 3600 seconds per hour, 86400 per day and 604800 per week.
      /// </summary>
      public const int SECONDS_PER_HOUR = SECONDS_PER_MINUTE * MINUTES_PER_HOUR;
      public const int SECONDS_PER_DAY = SECONDS_PER_HOUR * HOURS_PER_DAY;
      public const int SECONDS_PER_WEEK = SECONDS_PER_DAY * DAYS_PER_WEEK;

      /// <summary>
      /// These resolve to 1440 minutes per day and 10080 per week.
      /// </summary>
      public const int MINUTES_PER_DAY = MINUTES_PER_HOUR * HOURS_PER_DAY;
      public const int MINUTES_PER_WEEK = MINUTES_PER_DAY * DAYS_PER_WEEK;
    }
    #endregion
  }
}
