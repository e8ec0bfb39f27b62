using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of objects per key. Callers deactivate what they save; destroyed entries are skipped.
/// </summary>
public class MemoryCache
{
    private readonly Dictionary<string, Stack<GameObject>> pools = new Dictionary<string, Stack<GameObject>>();

    public GameObject PopCache(string key)
    {
        if (pools.TryGetValue(key, out var pool))
        {
            while (pool.Count > 0)
            {
                GameObject go = pool.Pop();
                if (go != null)
                {
                    return go;
                }
            }
        }
        return null;
    }

    public void SaveCache(string key, GameObject go)
    {
        if (!pools.TryGetValue(key, out var pool))
        {
            pool = new Stack<GameObject>();
            pools[key] = pool;
        }
        pool.Push(go);
    }
}
