using UnityEngine;

/// <summary>
/// Scene singleton: Instance is the live component set in Awake, and null when none exists.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T instance;

    public static T Instance
    {
        get
        {
            return instance != null ? instance : null;
        }
    }

    protected virtual void Awake()
    {
        instance = (T)this;
    }
}
