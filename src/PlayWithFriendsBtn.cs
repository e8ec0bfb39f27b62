using UnityEngine;

/// <summary>
/// Shown in the friends ranking while logged out; opens the login dialog.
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
        loginBtn.PlayClickAnimation(() => UserLoginDialog.Open(null));
    }
}
