/*
 * Base for login providers added as components: a subclass fills userInfo, then NotifySuccess or
 * NotifyError runs the matching callback if one is set and schedules the component's removal.
 */
using System;
using UnityEngine;

public abstract class BaseLogin : MonoBehaviour
{
    public UserInfo userInfo;

    public Action<UserInfo> OnLoginSuccess { get; set; }
    public Action<string> OnLoginFail { get; set; }

    public abstract void Login();
    public abstract void Logout();
    protected void NotifySuccess()
    {
        if (OnLoginSuccess != null)
        {
            OnLoginSuccess(userInfo);
        }
        OnLoginComplete();
    }

    protected void NotifyError(string error)
    {
        if (OnLoginFail != null)
        {
            OnLoginFail(error);
        }
        OnLoginComplete();
    }

    private void OnLoginComplete()
    {
        // Destroy(this) removes only this component, not the GameObject it sits on.
        Timer.Schedule(1, () =>
        {
            Destroy(this);
        }, this);
    }
}
