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
    }
}
