/*
 * Holds fixed reward and timing constants and reads optional tuning values from a JSON config
 * string supplied by PlatformUtils. Each getter calls GetTrigger, which re-reads and re-parses the
 * whole string on every call. Each getter falls back to a built-in default when GetTrigger returns
 * null.
 */
using SimpleJSON;
using UnityEngine;

public class ConfigController : MonoBehaviour
{
    public const int CoinsOnPassLevel = 24;
    public const int CoinsOnWinVideoReward = 240;
    public const int CoinsOnShopVideoReward = 200;
    public const int AdFreeUserRewardEveryDay = 300;
    public const int NewbieLevelLimit1 = 4;
    public const int NewbieLevelLimit2 = 6;
    public const float AutoHintDelay = 10;

    public static bool ShouldOptimizeForNewbie()
    {
        return true;
    }

    public static bool ShouldShowGetCoinsDialog()
    {
        // Any stored value other than 1, including the 0 PlayerPrefs returns for an absent key,
        // means the dialog should be shown.
        return PlayerPrefs.GetInt("game_show_coin_dlg") != 1;
    }

    public static void SetGetCoinsDontShowAgain()
    {
        PlayerPrefs.SetInt("game_show_coin_dlg", 1);
        PlayerPrefs.Save();
    }

    public static int GetDelayHintAdConfig()
    {
        JSONNode node = GetTrigger("delay_hint_ad");
        if (node != null)
        {
            return node.AsInt;
        }

        return 0;
    }

    public static int GetLevelTime()
    {
        JSONNode node = GetTrigger("level_time");
        if (node != null)
        {
            int levelTime = node.AsInt;
            // Values of 30 or less are ignored and 120 is used instead; 45 is returned as is,
            // while 30 gives 120.
            if (levelTime > 30)
            {
                return levelTime;
            }
        }

        return 120;
    }

    public static int GetPunishTime()
    {
        JSONNode node = GetTrigger("punish_time");
        if (node != null)
        {
            int punishTime = node.AsInt;
            // Only a positive punish time overrides the default of 30.
            if (punishTime > 0)
            {
                return punishTime;
            }
        }

        return 30;
    }

    public static int GetVerifyIAPEnabled()
    {
        return 0;
    }

    public static JSONNode GetTrigger(string key)
    {
        var config = PlatformUtils.getConfigString();
        JSONNode node = null;
        try
        {
            // A null or empty config leaves node null, and a parse failure is swallowed by the
            // catch, so callers see null in both cases.
            if (!string.IsNullOrEmpty(config))
            {
                node = JSON.Parse(config);
                node = node[key];
            }
        }
        catch 
        {
        }

        return node;
    }

    public static int GetInterstialTestMode()
    {
        JSONNode node = GetTrigger("interstial");
        if (node != null)
        {
            // The interstitial settings are sub-keys of one "interstial" object, read by three
            // separate getters.
            return node["test_mode"].AsInt;
        }

        return 0;
    }

    public static int GetInterstialInterval()
    {
        JSONNode node = GetTrigger("interstial");
        if (node != null)
        {
            return node["interval"].AsInt;
        }

        return 60;
    }

    public static int GetInterstialLevelTimes()
    {
        JSONNode node = GetTrigger("interstial");
        if (node != null)
        {
            return node["level_times"].AsInt;
        }

        return 1;
    }

    public static int GetChallengeTypeConfig()
    {
        JSONNode node = GetTrigger("challenge_type");
        if (node != null)
        {
            return node.AsInt;
        }

        return 0;
    }
}
