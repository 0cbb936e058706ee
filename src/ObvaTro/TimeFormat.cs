/*
 * Describes how a duration is written: a pattern string each for days, hours, minutes and seconds,
 * the largest and smallest unit to show, and whether seconds are rounded up. Only the constructor
 * sets these fields. The static presets cover colon-style clocks and spelled-out Korean, English
 * and Chinese text, and GetFullFormat and GetFullFormatMilli pick a spelled-out preset by
 * language.
 */
namespace ObvaTro
{
    public class TimeFormat
    {
        /// <summary>
        /// Declaration order matters: the constructor compares units numerically, from NONE as the
        /// lowest to FULL as the highest.
        /// </summary>
        public enum Unit
        {
            NONE,
            SECOND,
            MINUTE,
            HOUR,
            DAY,
            FULL
        }

        /// <summary>
        /// Clock style from days down to seconds, using the default of rounding seconds up.
        /// </summary>
        static public readonly TimeFormat Default = new TimeFormat("0D ", "0:", "00:", "00", Unit.DAY, Unit.SECOND);
        /// <summary>
        /// The same patterns as Default, limited to the range from hours down to minutes.
        /// </summary>
        static public readonly TimeFormat DefaultHours = new TimeFormat(
            "0D ",
            "0:",
            "00:",
            "00",
            Unit.HOUR,
            Unit.MINUTE
        );
        // 0일 0시간 0분 0초
        static public readonly TimeFormat KoreanFullText
            = new TimeFormat(
                "0일",
                " 0시간",
                " 0분",
                " 0초",
                TimeFormat.Unit.FULL,
                TimeFormat.Unit.NONE
            );
        // 0일 0시간 0분 0초.0초 : 밀리 초(FF) 까지 사용됨
        static public readonly TimeFormat KoreanFullTextMilli
            = new TimeFormat(
                "0일",
                "0시간",
                "0분",
                "0.#초",
                TimeFormat.Unit.FULL,
                TimeFormat.Unit.NONE,
                false
            );
        // 0일 00:00:00
        static public readonly TimeFormat KoreanDay
            = new TimeFormat(
                "0일",
                "0:",
                "00:",
                "00"
            );

        // 0일 00:00
        static public readonly TimeFormat KoreanDayMin
            = new TimeFormat(
                "0일",
                "0:",
                "00:",
                "00",
                Unit.DAY,
                Unit.MINUTE
            );
        // 0d 0h 0m 0s
        static public readonly TimeFormat EnglishFullText
            = new TimeFormat(
                "0d",
                " 0h",
                " 0m",
                " 0s",
                TimeFormat.Unit.FULL,
                TimeFormat.Unit.NONE
            );
        // 0d 0h 0m 0.#s : 밀리 초(FF) 까지 사용됨
        static public readonly TimeFormat EnglishFullTextMilli
            = new TimeFormat(
                "0d",
                " 0h",
                " 0m",
                " 0.#s",
                TimeFormat.Unit.FULL,
                TimeFormat.Unit.NONE,
                false
            );
        // 0天 0小时 0分钟 0秒
        static public readonly TimeFormat ChineseFullText
            = new TimeFormat(
                "0天",
                " 0小时",
                " 0分钟",
                " 0秒",
                TimeFormat.Unit.FULL,
                TimeFormat.Unit.NONE
            );
        // 0天 0小时 0分钟 0秒.0秒 : 밀리 초(FF) 까지 사용됨
        static public readonly TimeFormat ChineseFullTextMilli
            = new TimeFormat(
                "0天",
                " 0小时",
                " 0分钟",
                " 0.#秒",
                TimeFormat.Unit.FULL,
                TimeFormat.Unit.NONE,
                false
            );

        string m_szDays = string.Empty;
        string m_szHours = string.Empty;
        string m_szMinutes = string.Empty;
        string m_szSeconds = string.Empty;
        Unit m_unitMax = new Unit();
        Unit m_unitMin = new Unit();
        /// <summary>
        /// Set to false in the Milli presets, whose seconds pattern has a decimal place.
        /// </summary>
        bool m_bCeilSeconds = false;

        public TimeFormat(string argDays, string argHours, string argMinutes, string argSeconds, Unit argMaxUnit = Unit.DAY, Unit argMinUnit = Unit.SECOND, bool argCeilSeconds = true)
        {
            m_szDays = argDays;
            m_szHours = argHours;
            m_szMinutes = argMinutes;
            m_szSeconds = argSeconds;

            m_unitMax = argMaxUnit;
            // The minimum is capped at the maximum: max HOUR with min DAY stores HOUR for both,
            // while the full-text presets pass FULL and NONE, which stay as given.
            m_unitMin = m_unitMax < argMinUnit ? m_unitMax : argMinUnit;

            m_bCeilSeconds = argCeilSeconds;
        }

        /// <summary>
        /// Korean gets the Korean preset, and every other language, English included, falls back to
        /// the Chinese one.
        /// </summary>
        public static TimeFormat GetFullFormat(StringLocalizer.LANGUAGE argLanguage)
        {
            switch (argLanguage)
            {
                case StringLocalizer.LANGUAGE.KOREAN:
                    return KoreanFullText;
                default:
                    return ChineseFullText;
            }
        }

        public static TimeFormat GetFullFormatMilli(StringLocalizer.LANGUAGE argLanguage)
        {
            switch (argLanguage)
            {
                case StringLocalizer.LANGUAGE.KOREAN:
                    return KoreanFullTextMilli;
                default:
                    return ChineseFullTextMilli;
            }
        }

        /// <summary>
        /// Reads StringLocalizer.currentLanguage on every call, so the result follows a language
        /// change.
        /// </summary>
        public static TimeFormat GetFullFormat()
        {
            return GetFullFormat(StringLocalizer.currentLanguage);
        }

        public static TimeFormat GetFullFormatMilli()
        {
            return GetFullFormatMilli(StringLocalizer.currentLanguage);
        }

        /// <summary>
        /// Read-only accessors; only the constructor assigns the fields behind them.
        /// </summary>
        public string days
        {
            get { return m_szDays; }
        }

        public string hours
        {
            get { return m_szHours; }
        }

        public string minutes
        {
            get { return m_szMinutes; }
        }

        public string seconds
        {
            get { return m_szSeconds; }
        }

        public Unit unitMax
        {
            get { return m_unitMax; }
        }

        public Unit unitMin
        {
            get { return m_unitMin; }
        }

        public bool ceilSeconds
        {
            get { return m_bCeilSeconds; }
        }
    }
}
