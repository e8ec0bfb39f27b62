/*
 * Guest provider: Login reports success synchronously with a UserInfo holding only AuthType.Guest,
 * so callbacks must be assigned before calling it, and Logout does nothing.
 */
using UnityEngine;

public class GuestLogin : BaseLogin
{
    public static GuestLogin Instance(GameObject gameObject)
    {
        return gameObject.AddComponent<GuestLogin>();
    }

    public override void Login()
    {
        userInfo = new UserInfo
        {
            AuthType = AuthType.Guest
        };
        NotifySuccess();
    }

    public override void Logout()
    {
    }
}
