using System;

namespace Utils
{
    public static class TimeUtil
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static int GetCurrentUnixTimeStamp()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
