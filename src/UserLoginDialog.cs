/*
 * Dialog offering Facebook and guest login. Open packs the caller's callbacks into the context.
 * Each button creates a UserLogin under the dialog and runs it with loading shown. The result
 * closes the dialog and then calls the matching callback. While shown, the dialog also listens to
 * the global login success and failure events.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UserLoginDialogContext : DialogContext
{
    public Action<UserInfo> OnLoginSuccess { get; set; }
    public Action<string> OnLoginFail { get; set; }

    public UserLoginDialogContext() : base(null)
    {
    }
}

public class UserLoginDialog : Dialog<UserLoginDialogContext>
{
    public static void Open(Action<UserInfo> onLoginSuccess, Action<string> onLoginFail = null)
    {
        var context = new UserLoginDialogContext
        {
            OnLoginSuccess = onLoginSuccess,
            OnLoginFail = onLoginFail
        };
        DialogUtil.ShowDialogWithContext("UserLoginDialog", context);
    }

    public override void Show()
    {
        base.Show();

        // Added in Show and removed in OnDestroy.
        GameEvents.UserLoginSuccess.AddListener(OnLoginSuccess);
        GameEvents.UserLoginFail.AddListener(OnLoginFail);
    }

    void OnDestroy()
    {
        GameEvents.UserLoginSuccess.RemoveListener(OnLoginSuccess);
        GameEvents.UserLoginFail.RemoveListener(OnLoginFail);
    }

    public void OnFacebookBtnClick()
    {
        SoundManager.ClickSound();
        Login(AuthType.Facebook);

        PlatformUtils.ReportEvent("login", "login_dialog", "fb");
    }

    public void OnGuestBtnClick()
    {
        SoundManager.ClickSound();
        Login(AuthType.Guest);
        
        PlatformUtils.ReportEvent("login", "login_dialog", "guest");
    }

    private void Login(AuthType authType)
    {
        // A new UserLogin is made per click and parented to the dialog, so it is destroyed
        // together with the dialog.
        var userLogin = UserLogin.Instantiate(this.gameObject.transform);

        userLogin.OnLoginSuccess = (userInfo) =>
        {
            this.OnLoginSuccess(userInfo);
        };
        
        userLogin.OnLoginFail = (error) =>
        {
            this.OnLoginFail(error);
        };
        
        userLogin.Login(authType, true);
    }

    public void OnLoginSuccess(UserInfo userInfo)
    {
        // The caller's callback is the completion action passed to Close.
        this.Close(() =>
        {
            dialogContext.OnLoginSuccess?.Invoke(userInfo);
        });
    }

    public void OnLoginFail(string error)
    {
        this.Close(() =>
        {
            dialogContext.OnLoginFail?.Invoke(error);
        });
    }
}
