/*
 * Data shapes for time-server JSON replies, each filled by Unity's JsonUtility and giving its
 * reading as a UTC-based DateTime through ITime. Each type's Parse turns reply text into an
 * instance. It returns null for null or empty text and for any exception thrown while
 * deserializing, so callers need only a null check. TimeManager passes Parse methods of these
 * types to its fetch coroutine as parsers and reads UtcNow from the result. The implicit string
 * conversions, where defined, go through the same Parse.
 */
using System;
using System.Globalization;
using UnityEngine;
using Debug = ObvaTro.DebugEmpty;

namespace ObvaTro
{
    [Serializable]
    public class SyletoTimeServer : ITime
    {
        /// <summary>
        /// Reads the environment variable on every access and uses the built-in address only when
        /// the variable is not set.
        /// </summary>
        public static string Uri { get { return System.Environment.GetEnvironmentVariable("FENBETIA_TIME_URL") ?? "https://time-server.example/getTime"; } }

        /// <summary>
        /// JsonUtility fills this from the reply field of the same name, and only because the field
        /// is public.
        /// </summary>
        public string currentDateTime;

        public DateTime UtcNow
        {
            get
            {
                DateTime dt;

                // The text must match the format exactly, with literal T and Z characters.
                // DateTimeStyles.None leaves the result's Kind Unspecified. Any mismatch,
                // including null text, falls through to the device's UTC clock, so this getter
                // does not throw.
                if (DateTime.TryParseExact(currentDateTime, "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt))
                {
                    return dt;
                }

                return DateTime.UtcNow;
            }
        }    // UTC base

        public static implicit operator SyletoTimeServer(string newText) => Parse(newText);
        public static SyletoTimeServer Parse(string argText)
        {
            Debug.LogFormat("SyletoTimeServer.Parse('{0}')", argText);

            try
            {
                if (string.IsNullOrEmpty(argText))
                    return null;

                return JsonUtility.FromJson<SyletoTimeServer>(argText);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }

    [Serializable]
    public class TimeWorldClockApi : ITime
    {
        public const string Uri = "http://worldclockapi.com/api/json/utc/now";

        public long currentFileTime;

        public DateTime UtcNow
        {
            get
            {
                // A negative value maps to DateTime.MinValue before it can reach FromFileTimeUtc,
                // which reads the value as 100-nanosecond intervals since 1601 UTC.
                if (currentFileTime < 0)
                    return DateTime.MinValue;

                if (currentFileTime > DateTime.MaxValue.Ticks)
                    return DateTime.MaxValue;

                return DateTime.FromFileTimeUtc(currentFileTime);
            }
        }    // UTC base

        public static implicit operator TimeWorldClockApi(string newText) => Parse(newText);
        public static TimeWorldClockApi Parse(string argText)
        {
            Debug.LogFormat("TimeWorldClockApi.Parse('{0}')", argText);

            try
            {
                if (string.IsNullOrEmpty(argText))
                    return null;

                return JsonUtility.FromJson<TimeWorldClockApi>(argText);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }

    [Serializable]
    public class TimeGoogleUserContents : ITime
    {
        public const string Uri = "https://script.googleusercontent.com/macros/echo?user_content_key=YOUR_USER_CONTENT_KEY&lib=YOUR_LIBRARY_ID";

        public int day;
        public int month;
        public int year;
        public int hours;
        public int minutes;
        public int seconds;
        public int millis;

        /// <summary>
        /// The DateTime constructor throws when the fields don't form a valid date and time. For
        /// example, JsonUtility leaves a field missing from the reply at 0, and month 0 throws. The
        /// millis field must be in 0 to 999.
        /// </summary>
        public DateTime UtcNow => new DateTime(year, month, day, hours, minutes, seconds, millis, DateTimeKind.Utc);

        public static TimeGoogleUserContents Parse(string argText)
        {
            Debug.LogFormat("TimeGoogleUserContents.Parse('{0}')", argText);

            try
            {
                if (string.IsNullOrEmpty(argText))
                    return null;

                return JsonUtility.FromJson<TimeGoogleUserContents>(argText);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
