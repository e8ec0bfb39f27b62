/*
 * Runs a login for a chosen auth type. It first gets a UserInfo from a Facebook or guest login
 * helper, then sends it to the server through ApiUserLogin. On server success it takes the id,
 * picture and name from the response, saves the user and calls OnLoginSuccess. On failure it ends
 * loading, calls OnLoginFail and shows an error message. Instances come from a prefab, and callers
 * set the callbacks before calling Login.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public class UserLogin : MonoBehaviour
{
    public Action<UserInfo> OnLoginSuccess { get; set; }
    public Action<string> OnLoginFail { get; set; }

    protected UserInfo userInfo;
    bool isShowLoading;

    /// <summary>
    /// Loads the prefab from Resources and places the copy under the given parent.
    /// </summary>
    public static UserLogin Instantiate(Transform parent)
    {
        var prefab = Resources.Load<GameObject>("Prefabs/UserLogin");
        var go = Instantiate(prefab, parent);
        var userLogin = go.GetComponent<UserLogin>();

        return userLogin;
    }
    
    /// <summary>
    /// When not logged in with Facebook, this starts a Facebook login and returns false; the result
    /// arrives later through the callbacks.
    /// </summary>
    public virtual bool CheckIsLogin()
    {
        if (!LoginHelper.IsLoggedIn(AuthType.Facebook))
        {
            Login(AuthType.Facebook);
            return false;
        }

        return true;
    }

    public void Login(AuthType authType = AuthType.Guest, bool isShowLoading = false)
    {
        PlatformUtils.ReportEvent("user", "login", "type_" + (int) authType);

        // Kept because LoginInternal runs later, from the helper's callback, and needs to know
        // whether to show loading.
        this.isShowLoading = isShowLoading;

        if (authType == AuthType.Facebook)
        {
            if (!UnityUtil.IsEditor())
            {
                PlatformUtils.ReportEvent("user", "fb_login", "start");
                var facebookLogin = FacebookLogin.Instance(this.gameObject);
                facebookLogin.OnLoginSuccess = userInfo =>
                {
                    PlatformUtils.ReportEvent("user", "fb_login", "success");
                    this.LoginInternal(userInfo);
                };

                facebookLogin.OnLoginFail = msg =>
                {
                    OnFail(msg);
                    PlatformUtils.ReportEvent("user", "fb_login", "fail_" + msg);
                };
                facebookLogin.Login();

                return;
            }

            // In the editor, Facebook login uses the test user from FacebookLogin and goes
            // straight to the server request.
            this.LoginInternal(FacebookLogin.GetTestUser());
            return;
        }

        // Auth types other than Facebook and Guest do nothing.
        if (authType == AuthType.Guest)
        {
            GuestLogin guestLogin = GuestLogin.Instance(this.gameObject);
            guestLogin.OnLoginSuccess = userInfo =>
            {
                this.LoginInternal(userInfo);
            };
            guestLogin.Login();
        }
    }

    void LoginInternal(UserInfo userInfo)
    {
        this.userInfo = userInfo;
        if (isShowLoading)
        {
            LoadingDialog2.StartLoading();
        }

        new ApiUserLogin(this.gameObject)
        {
            OnSuccess = OnSuccess, 
            OnError = OnFail
        }.Request(userInfo);
    }

    public void OnSuccess(string data)
    {
        // The response is read as a "data" object with userId, profileUrl and userNick. These
        // replace the helper's values before the user is saved.
        var jsonNode = JSON.Parse(data)["data"];
        userInfo.Id = jsonNode["userId"];
        userInfo.Picture = jsonNode["profileUrl"];
        userInfo.Name = jsonNode["userNick"];
        LoginHelper.SaveUserInfo(userInfo);
        // Called even when no loading dialog was started.
        LoadingDialog2.EndLoading(false);
        OnLoginSuccess?.Invoke(userInfo);

        UserBehavior.Instance.LoginResult(true);
    }

    /// <summary>
    /// Handles both Facebook helper failures and server errors; no failure callback is set on the
    /// guest helper.
    /// </summary>
    public void OnFail(string error)
    {
        LoadingDialog2.EndLoading(false);
        OnLoginFail?.Invoke(error);

        UserBehavior.Instance.LoginResult(false);

        ErrorMsgDialog.ShowMsg("Login fail, please try again!", null);
    }
}
