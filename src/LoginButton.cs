/*
 * A login button that hides itself once a user is stored, starts a Facebook login through
 * UserLogin when clicked, and relays the result through GameEvents. Other code can show or hide it
 * through the LoginSuccessSetActive and LogOutSetActive events.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginButton : MonoBehaviour
{
    [SerializeField]
    private MButton loginBtn;

    private void Start()
    {
        if (LoginHelper.GetLoginUserInfo() != null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
        loginBtn.onClick.AddListener(Login);
        GameEvents.LoginSuccessSetActive.AddListener(SetActive);
        GameEvents.LogOutSetActive.AddListener(SetActive);
    }

    public void Login()
    {
        // The login starts only after the click animation finishes, while SettingsLogin(true) runs
        // immediately.
        loginBtn.PlayClickAnimation(() =>
        {
            UserLogin userLogin = UserLogin.Instantiate(gameObject.transform);
            userLogin.OnLoginSuccess = (userInfo) => OnLoginSuccess(userInfo);
            userLogin.OnLoginFail = (error) => OnLoginFail(error);
            userLogin.Login(AuthType.Facebook, true);
            UserBehavior.Instance.Login();
        });
        UserBehavior.Instance.SettingsLogin(true);
    }

    public void OnLoginSuccess(UserInfo userInfo)
    {
        gameObject.SetActive(false);
        GameEvents.UserLoginSuccess.Invoke(userInfo);
        // Broadcasting false also hides every other LoginButton subscribed to this event.
        GameEvents.LoginSuccessSetActive.Invoke(false);
    }

    private void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void OnLoginFail(string error)
    {
        GameEvents.UserLoginFail.Invoke(error);
        ErrorMsgDialog.ShowMsg("Login fail, please try again!");
    }

    /// <summary>
    /// Unsubscribes the GameEvents listeners so that later events do not reach a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        GameEvents.LoginSuccessSetActive.RemoveListener(SetActive);
        GameEvents.LogOutSetActive.RemoveListener(SetActive);
    }
}
