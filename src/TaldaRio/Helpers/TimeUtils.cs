using System;

namespace TaldaRio
{
    public static class TimeUtils
    {
        public enum DisplayType
        {
            OneDataLocalized    // the largest whole unit only: "3 days", "5 hours", "12 minutes", "40 seconds"
        }

        /// <summary>
        /// Only the largest whole unit counts and the rest is dropped: 7199 gives Hours with 1, and
        /// 90000 gives Days with 1. Negative values fall through to Seconds unchanged.
        /// </summary>
        public static string ParseTime(long seconds, DisplayType type)
        {
            if (seconds >= 86400)
                return Locales.Instance.Get("TimeUtils.Days", seconds / 86400);
            if (seconds >= 3600)
                return Locales.Instance.Get("TimeUtils.Hours", seconds / 3600);
            if (seconds >= 60)
                return Locales.Instance.Get("TimeUtils.Minutes", seconds / 60);
            return Locales.Instance.Get("TimeUtils.Seconds", seconds);
        }

        /// <summary>
        /// Milliseconds since the Unix epoch (UTC).
        /// </summary>
        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static DateTime DateTimeFromUnixTimestampMilliseconds(long millis)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(millis).UtcDateTime;
        }

        /// <summary>
        /// Seconds since the Unix epoch of the date.
        /// </summary>
        public static long UnixTimestampSecondsFromDateTime(DateTime date)
        {
            // Local and Unspecified dates are both read as local time. Utc dates convert
            // unchanged.
            return new DateTimeOffset(date.ToUniversalTime()).ToUnixTimeSeconds();
        }
    }
}
