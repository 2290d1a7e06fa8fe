using System;

namespace TaldaRio
{
    public static class TimeUtils
    {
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
        public static long GetStraightOuttaComptom(DateTime date)
        {
            return new DateTimeOffset(date.ToUniversalTime()).ToUnixTimeSeconds();
        }
    }
}
