using UnityEngine;

/// <summary>
/// Shown in the friends ranking while logged out; opens the login dialog. A login there is
/// announced as the settings login announces it, so the home screen syncs friends, and this
/// button goes away.
/// </summary>
public class PlayWithFriendsBtn : MonoBehaviour
{
    [SerializeField] private MButton loginBtn;

    private void Start()
    {
        loginBtn.onClick.AddListener(OnLoginClick);
    }

    private void OnLoginClick()
    {
        loginBtn.PlayClickAnimation(() => UserLoginDialog.Open(OnLoginSuccess));
    }

    private void OnLoginSuccess(UserInfo userInfo)
    {
        GameEvents.UserLoginSuccess.Invoke(userInfo);
        GameEvents.LoginSuccessSetActive.Invoke(false);
        if (this != null)
        {
            Destroy(gameObject);
        }
    }
}
