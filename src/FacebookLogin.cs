/*
 * Logs in through the Facebook SDK. Login initializes the SDK if needed, then OnInited raises
 * OnInitialized and requests read permissions. After the user grants them, a Graph API profile
 * request builds userInfo and reports success through the base class. The failure branches after
 * initialization call NotifyError, while a failed SDK init is only logged. OnHideUnity pauses game
 * time while the SDK covers the game.
 */
using Facebook.Unity;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookLogin : BaseLogin
{
    public Action OnInitialized { get; set; }

    /// <summary>
    /// Each call adds a new component; it removes itself only after a login result is notified, so
    /// one created just for Logout stays attached.
    /// </summary>
    public static FacebookLogin Instance(GameObject gameObject)
    {
        return gameObject.AddComponent<FacebookLogin>();
    }

    public override void Login()
    {
        // FB.Init reports back asynchronously, and FBInitCallback continues the login from there.
        if (!FB.IsInitialized)
        {
            FB.Init(FBInitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
            OnInited();
        }
    }

    public override void Logout()
    {
        if (!FB.IsInitialized)
        {
            // Logout is deferred to the init callback so the SDK is initialized before FB.LogOut
            // runs.
            FB.Init(() =>
            {
                FB.ActivateApp();
                FB.LogOut();
            }, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
            FB.LogOut();
        }
    }

    private void FBInitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            OnInited();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// A timeScale of 0 freezes time-based updates while the SDK hides the game; 1 restores normal
    /// speed.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// OnInitialized fires before the permission dialog is requested.
    /// </summary>
    public void OnInited()
    {
        if (OnInitialized != null)
        {
            OnInitialized();
        }
        DoLogin();
    }

    public void OnInitFail()
    {
        Debug.Log("FB init fail!");
    }

    /// <summary>
    /// Requests public_profile, email and user_friends; AuthCallback receives the outcome.
    /// </summary>
    private void DoLogin()
    {
        if (FB.IsInitialized)
        {
            var permissions = new List<string>();
            permissions.Add("public_profile");
            permissions.Add("email");
            permissions.Add("user_friends");
            FB.LogInWithReadPermissions(permissions, AuthCallback);
        }
        else
        {
            var errorMsg = "Facebook SDK is not inited yet!";
            Debug.Log(errorMsg);
            NotifyError(errorMsg);
        }
    }

    private void AuthCallback(ILoginResult result)
    {
        // Success is judged by FB.IsLoggedIn rather than by the result object, so any outcome
        // without a login is reported as a cancellation.
        if (FB.IsLoggedIn)
        {
            Debug.Log(AccessToken.CurrentAccessToken.UserId);
            RequestProfile();
        }
        else
        {
            var errorMsg = "User cancelled login";
            Debug.Log(errorMsg);
            NotifyError(errorMsg);
        }
    }

    private void RequestProfile()
    {
        // The loading indicator started here is ended in HandleProfile on both branches.
        LoadingDialog2.StartLoading();
        // HandleProfile reads the requested fields, but it builds the picture link from the user
        // id instead of reading the picture field.
        FB.API("/me?fields=id,first_name,last_name,name,email,picture", Facebook.Unity.HttpMethod.GET, HandleProfile, new Dictionary<string, string>());
    }

    private void RequestProfilePic()
    {
        FB.API("/me/picture?type=square&height=128&width=128", Facebook.Unity.HttpMethod.GET, HandleProfilePic);
    }

    private void RequestFriends()
    {
        LoadingDialog2.StartLoading();
        FB.API("/me/friends", Facebook.Unity.HttpMethod.GET, HandleFriends, new Dictionary<string, string>());
    }

    private void HandleProfile(IResult result)
    {
        if (result != null)
        {
            var accessToken = AccessToken.CurrentAccessToken;
            // Each field is read with the dictionary indexer, which throws KeyNotFoundException if
            // a key is absent, so name, first_name, last_name and email must all be present.
            var data = (Dictionary<string, object>)result.ResultDictionary;
            Debug.Log("Facebook return:" + data.ToJson());
            userInfo = new UserInfo
            {
                Name = data["name"].ToString(),
                FirstName = data["first_name"].ToString(),
                LastName = data["last_name"].ToString(),
                Picture = "https://graph.facebook.com/" + accessToken.UserId + "/picture?type=large",
                Token = accessToken.TokenString,
                AuthType = AuthType.Facebook,
                ThirdPartyUserId = accessToken.UserId,
                Email = data["email"].ToString()
            };
            NotifySuccess();
        }
        else
        {
            NotifyError("No IResult!");
        }
        LoadingDialog2.EndLoading(false);
    }

    private void HandleProfilePic(IGraphResult result)
    {

    }

    private void HandleFriends(IGraphResult result)
    {
        var data = (Dictionary<string, object>)result.ResultDictionary;
        Debug.Log("Facebook friends:" + data.ToJson());
    }

    /// <summary>
    /// Builds a fixed UserInfo from an embedded JSON sample through UserInfo.Parse without calling
    /// the SDK.
    /// </summary>
    public static UserInfo GetTestUser()
    {
        string userJson = "{\"id\":\"1\",\"name\":\"Alex Morgan\",\"first_name\":\"Alex\",\"last_name\":\"Morgan\",\"picture\":\"https://graph.facebook.com/100000000000001/picture?type=large\",\"token\":\"YOUR_FACEBOOK_ACCESS_TOKEN\",\"auth_type\":1,\"third_party_user_id\":\"100000000000002\",\"email\":\"alex.morgan@mail.example\"}";
        return UserInfo.Parse(userJson);
    }
}
