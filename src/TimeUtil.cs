/*
 * Reads the UTC clock once, then moves the Unix timestamp forward by Time.realtimeSinceStartup, so
 * later changes to the device clock do not shift it.
 */
using System;
using UnityEngine;

namespace Utils
{
    public static class TimeUtil
    {
        private static long origin = -1;
        private static float lastRealtime;

        /// <summary>
        /// Seconds since 1970-01-01 UTC, following the player's real time since startup.
        /// </summary>
        public static int GetCurrentUnixTimeStamp()
        {
            float realtime = Time.realtimeSinceStartup;
            // A realtime value below the last one reads the clock again.
            if (origin < 0 || realtime < lastRealtime)
            {
                origin = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - (long)realtime;
            }
            lastRealtime = realtime;
            return (int)(origin + (long)realtime);
        }
    }
}
