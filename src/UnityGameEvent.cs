using UnityEngine.Events;

/// <summary>
/// A concrete one-argument UnityEvent that can be created with new.
/// </summary>
public class UnityGameEvent<T> : UnityEvent<T>
{
    public UnityGameEvent()
    {
    }
}
