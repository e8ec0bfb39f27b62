/*
 * Eagerly created singleton that owns two reward chests. The level chest opens at each multiple of
 * ten levels. The collection chest opens once 20 keys are collected. Both counters persist in
 * KVStorage. Opening a chest updates the counters, saves, raises a change event and returns the
 * reward items that the buttons display.
 */
using UnityEngine;

/// <summary>
/// One reward: its type and amount.
/// </summary>
public struct RewardItem
{
    public RewardType rewardType;
    public int count;

    public RewardItem(RewardType type, int value)
    {
        this.rewardType = type;
        this.count = value;
    }
}

public class UpgradeRewardManager
{
    private const string KEY_REWARDED_LEVEL = "rewarded_lvl";
    private const string KEY_COLLECTED_KEYS = "collected_keys";
    private const int REWARD_LEVEL_INTERVAL = 10;
    private const int COLLECTION_CHEST_KEYS = 20;

    private static UpgradeRewardManager instance = new UpgradeRewardManager();
    public static UpgradeRewardManager Instance
    {
        get
        {
            return instance;
        }
    }

    public int NextRewardLevel { get; private set; }
    public int RewardedAccountLevel { get; private set; }

    public int NextChestKeys { get; private set; }
    public int CollectedKeys { get; private set; }

    public bool IsLevelChestAvailable
    {
        get
        {
            // A player past several intervals gets one chest per interval. At level 35 with 10
            // already rewarded, the chest opens at 20, then 30, and then waits for 40.
            return LevelManager.Instance.CurrentLevelOrder >= NextRewardLevel;
        }
    }

    public bool IsCollectionChestAvailable
    {
        get
        {
            // For example, 23 keys against 20 needed is available.
            return CollectedKeys >= NextChestKeys;
        }
    }

    public UnityGameEvent<int> NextRewardLevelChangedEvent = new UnityGameEvent<int>();
    public UnityGameEvent<int> CollectedKeysChangedEvent = new UnityGameEvent<int>();

    private UpgradeRewardManager()
    {
        RewardedAccountLevel = KVStorage.GetInt(KEY_REWARDED_LEVEL);
        NextRewardLevel = GetNextRewardLevel(RewardedAccountLevel);

        CollectedKeys = KVStorage.GetInt(KEY_COLLECTED_KEYS);
        NextChestKeys = GetNextCollectionKeys();
    }

    void Save()
    {
        KVStorage.SetInt(KEY_REWARDED_LEVEL, RewardedAccountLevel);
        KVStorage.SetInt(KEY_COLLECTED_KEYS, CollectedKeys);
        KVStorage.Flush();
    }

    public void CollectKeys(int keys)
    {
        // Zero or negative amounts are ignored; otherwise the event fires before the new total is
        // saved.
        if (keys > 0)
        {
            CollectedKeys += keys;
            CollectedKeysChangedEvent.Invoke(CollectedKeys);
            Save();
        }
    }

    public RewardItem[] OpenLevelChest()
    {
        if (!IsLevelChestAvailable)
        {
            return null;
        }

        // Captured before advancing, so the rewards match the level just reached.
        int rewardLevel = NextRewardLevel;
        RewardedAccountLevel = NextRewardLevel;
        NextRewardLevel = GetNextRewardLevel(RewardedAccountLevel);
        Save();

        NextRewardLevelChangedEvent.Invoke(NextRewardLevel);

        return GetLevelRewards(rewardLevel);
    }

    public RewardItem[] OpenCollectionChest()
    {
        if (!IsCollectionChestAvailable)
        {
            return null;
        }

        // Extra keys carry over: 23 minus 20 leaves 3 toward the next chest.
        CollectedKeys -= NextChestKeys;
        NextChestKeys = GetNextCollectionKeys();
        Save();
        CollectedKeysChangedEvent.Invoke(CollectedKeys);

        return GetCollectionRewards();
    }

    public RewardItem[] GetLevelRewards(int rewardLevel)
    {
        int coin;
        int heart = 5;
        int diamond = 1;

        // Coins depend on the level tier: up to 10 gives 1000, up to 20 gives 3000, and higher
        // gives 5000. Hearts and gems stay fixed.
        if (rewardLevel <= 10)
        {
            coin = 1000;
        }
        else if (rewardLevel <= 20)
        {
            coin = 3000;
        }
        else
        {
            coin = 5000;
        }

        return new RewardItem[]
        {
            new RewardItem(RewardType.Coin, coin),
            new RewardItem(RewardType.Heart, heart),
            new RewardItem(RewardType.Gem, diamond)
        };
    }

    RewardItem[] GetCollectionRewards()
    {
        // The int overload of Random.Range excludes its maximum, so this yields 0 or 1. The rare
        // result gives 2000 coins and 1 heart; otherwise 1000 coins and 2 hearts.
        bool isRareAward = Random.Range(0, 2) == 1;
        int coin = isRareAward ? 2000 : 1000;
        int heart = isRareAward ? 1 : 2;

        return new RewardItem[]
        {
            new RewardItem(RewardType.Coin, coin),
            new RewardItem(RewardType.Heart, heart),
        };
    }

    private int GetNextRewardLevel(int rewardedLevel)
    {
        // Integer division rounds down before adding the interval: 0 gives 10, 10 gives 20 and 17
        // gives 20.
        return rewardedLevel / REWARD_LEVEL_INTERVAL * REWARD_LEVEL_INTERVAL + REWARD_LEVEL_INTERVAL;
    }

    private int GetNextCollectionKeys()
    {
        return COLLECTION_CHEST_KEYS;
    }
}
