/*
 * Static, writable tuning values shared across the game. When a session has the time bonus, it
 * adds bonusTime to totalTime, so the round lasts 60 + 5 = 65 seconds.
 */
using UnityEngine;

 public class GameData
{
  public static int totalTime = 60;
        public static int bonusTime = 5;
        public static float feverDuration = 10f;
        public static float comboLifeTime = 3f;
        public static int ferverTriggerCount = 30;
        public static float gravityScale = 2f;
        public static float feverHightLightTime = 2f;
}
