/*
 * Stores the logged-in user. SaveUserInfo writes it as JSON to PlayerPrefs and keeps a static
 * copy, GetLoginUserInfo reads PlayerPrefs while that copy is null, and Logout clears both.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class LoginHelper
{
    public static bool isUploadUser = false;
    public static List<JSONNode> UploadUserIDs = new List<JSONNode>();

    public static string UserLife = "142351";
    public static string UserMan = "166346";
    public static string UserWomen = "165638";
    public static string UserCartoon = "158171";
    public static string UserSpoof = "167723";
    public static string UserSport = "141850";
    public static string UserGame = "173007";
    public static string SpecifyUserId = UserGame;

    public const string PREF_KEY = "UserAuth";

    private static UserInfo userInfoStatic;

    public static void SaveUserInfo(UserInfo userInfo)
    {
        userInfoStatic = userInfo;
        PlayerPrefs.SetString(PREF_KEY, UserInfo.ConvertToJson(userInfo).ToString());
    }

    public static UserInfo GetLoginUserInfo()
    {
        if (userInfoStatic == null)
        {
            // If Parse yields null, the next call reads PlayerPrefs again.
            userInfoStatic = UserInfo.Parse(PlayerPrefs.GetString(PREF_KEY));
        }
        return userInfoStatic;
    }

    public static bool IsLoggedIn()
    {
        var userInfo = GetLoginUserInfo();
        return userInfo != null;
    }

    /// <summary>
    /// Returns true for a stored user with the given auth type, and also whenever isUploadUser is
    /// set, whatever user is stored.
    /// </summary>
    public static bool IsLoggedIn(AuthType authType)
    {
        var userInfo = GetLoginUserInfo();
        if ((userInfo != null && userInfo.AuthType == authType))
        {
            return true;
        }
        if(isUploadUser)
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// For a Facebook user this also signs out of the SDK through a new FacebookLogin component on
    /// the given object, while local data is cleared at once without waiting for that. Returns
    /// false when no user is stored.
    /// </summary>
    public static bool Logout(GameObject gameObject)
    {
        var userInfo = GetLoginUserInfo();
        if (userInfo != null)
        {
            if(userInfo.AuthType == AuthType.Facebook)
            {
                FacebookLogin.Instance(gameObject).Logout();
            }
            PlayerPrefs.DeleteKey(PREF_KEY);
            userInfoStatic = null;
            return true;
        }
        return false;
    }
}
