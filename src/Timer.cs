using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Delayed calls tied to an owner: a destroyed owner drops its pending callbacks. Schedule runs on
/// scaled time, ScheduleRealtime on unscaled time so it continues during pauses.
/// </summary>
public class Timer : MonoBehaviour
{
    private class Task
    {
        public float due;
        public bool realtime;
        public Action action;
        public MonoBehaviour owner;
    }

    private static Timer runner;
    private readonly List<Task> tasks = new List<Task>();

    public static void Schedule(float delay, Action action, MonoBehaviour owner)
    {
        Add(new Task { due = Time.time + delay, action = action, owner = owner });
    }

    public static void ScheduleRealtime(float delay, Action action, MonoBehaviour owner)
    {
        Add(new Task { due = Time.unscaledTime + delay, realtime = true, action = action, owner = owner });
    }

    private static void Add(Task task)
    {
        if (runner == null)
        {
            var go = new GameObject("Timer");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<Timer>();
        }
        runner.tasks.Add(task);
    }

    private void Update()
    {
        foreach (var task in tasks.ToArray())
        {
            if (task.owner == null)
            {
                tasks.Remove(task);
            }
            else if ((task.realtime ? Time.unscaledTime : Time.time) >= task.due)
            {
                tasks.Remove(task);
                task.action();
            }
        }
    }
}
