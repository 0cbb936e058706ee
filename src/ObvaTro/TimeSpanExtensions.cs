/*
 * Turns a TimeSpan into formatted text by passing its day, hour, minute and second components,
 * without milliseconds, to the int ToText overload, and counts whole seconds.
 */
using System;

namespace ObvaTro
{
    public static class TimeSpanExtensions
    {
        public static string ToText(this TimeSpan time, TimeFormat format = null)
        {
            return time.Days.ToText(
                time.Hours,
                time.Minutes,
                time.Seconds,
                format
                );
        }

        public static string ToKoreanText(this TimeSpan time)
        {
            return time.ToText(TimeFormat.KoreanFullText);
        }

        public static long TotalSecondsLong(this TimeSpan time)
        {
            // Integer division truncates toward zero, so 1.9 seconds gives 1 and -1.9 seconds
            // gives -1.
            return time.Ticks / TimeSpan.TicksPerSecond;
        }
    }
}
