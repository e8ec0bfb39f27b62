/*
 * Runs per-second countdowns, one per tag, on a single lazily created object that survives scene
 * loads. StartCountDown stores the countdown. On each frame where its next tick time has been
 * reached, Update lowers the seconds, drops the countdown once they reach zero, then reports the
 * new count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 倒计时任务处理中心 倒计时以秒为单位: one countdown per tag, ticking once a second with the
/// seconds left, and stopping at 0. Starting a tag again replaces its countdown.
/// </summary>
public class CountDownCenter : MonoBehaviour
{
    private class CountDown
    {
        public int seconds;
        public float nextTick;
        public Action<int> onTick;
    }

    private static CountDownCenter center;
    private readonly Dictionary<string, CountDown> countDowns = new Dictionary<string, CountDown>();

    public static CountDownCenter DefaultCenter
    {
        get
        {
            if (center == null)
            {
                var go = new GameObject("CountDownCenter");
                DontDestroyOnLoad(go);
                center = go.AddComponent<CountDownCenter>();
            }
            return center;
        }
    }

    public void StartCountDown(int seconds, string tag, Action<int> onTick)
    {
        // The first tick comes one unscaled second after the start, so a zero timeScale does not
        // stop it; StartCountDown(3, ...) reports 2, 1, then 0.
        countDowns[tag] = new CountDown { seconds = seconds, nextTick = Time.unscaledTime + 1, onTick = onTick };
    }

    public void StopCountDown(string tag)
    {
        countDowns.Remove(tag);
    }

    private void Update()
    {
        // A copy is iterated, so callbacks can start or stop countdowns during the loop.
        foreach (var pair in new List<KeyValuePair<string, CountDown>>(countDowns))
        {
            CountDown countDown = pair.Value;
            if (Time.unscaledTime < countDown.nextTick)
            {
                continue;
            }
            // Adding 1 keeps ticks on a fixed one-second grid; after a long frame, only one tick
            // fires per frame until the count catches up.
            countDown.nextTick += 1;
            countDown.seconds--;
            // The tag is removed only if it still holds this countdown, so a restarted one
            // survives.
            if (countDown.seconds <= 0 && countDowns.TryGetValue(pair.Key, out var current) && current == countDown)
            {
                countDowns.Remove(pair.Key);
            }
            countDown.onTick(countDown.seconds);
        }
    }
}
