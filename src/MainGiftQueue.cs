/*
 * Collects pending rewards by reward type for the home screen, summing counts when a type is added
 * twice. When PerformGiftTask is called, it hands its own dictionary to the listeners of
 * CheckGiftTaskEvent. Listeners that call RemoveGiftTask therefore change that same collection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MainGiftQueue : Singleton<MainGiftQueue>
{
    public UnityEvent<Dictionary<RewardType, int>> CheckGiftTaskEvent;
    
    private Dictionary<RewardType, int> giftEffects;

    public MainGiftQueue()
    {
        giftEffects = new Dictionary<RewardType, int>();
        CheckGiftTaskEvent = new GameEvent<Dictionary<RewardType, int>>();
    }
    
    public void AppendGiftTask(RewardItem rewardItem)
    {
        if (giftEffects.ContainsKey(rewardItem.rewardType))
        {
            // Adding 100 coins and then 50 coins leaves one Coin entry of 150.
            giftEffects[rewardItem.rewardType] += rewardItem.count;
        }
        else
        {
            giftEffects.Add(rewardItem.rewardType, rewardItem.count);
        }
    }
    
    public void RemoveGiftTask(RewardType rewardType)
    {
        if (giftEffects.ContainsKey(rewardType))
        {
            giftEffects.Remove(rewardType);
        }
    }
    
    public void PerformGiftTask()
    {
        CheckGiftTaskEvent.Invoke(giftEffects);
    }

    public bool CheckIsHasTask()
    {
        return giftEffects.Count > 0;
    }

    public bool IsHasKey(out int keyCount)
    {
        keyCount = 0;
        // keyCount ends up 0 when no Key entry exists.
        return  giftEffects.TryGetValue(RewardType.Key, out keyCount);
    }
}
