using UnityEngine;

/// <summary>
/// Class for login out of the local user 
/// </summary>
public class LogOutButton : MonoBehaviour
{
    [SerializeField] private MButton logoutBtn;

    // Start is called before the first frame update
    void Start()
    {
        //Init and set up the connection to the event system
        if (LoginHelper.IsLoggedIn())
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }

        logoutBtn.onClick.AddListener(LogOut);
        // Lets a later successful sign-in show this button again after logout hid it.
        GameEvents.LoginSuccessSetActive.AddListener(SetActive);
    }

    public void LogOut()
    {
        logoutBtn.PlayClickAnimation(() =>
        {
            // Signs out only after the click animation has finished playing.
            if (LoginHelper.Logout(gameObject))
            {
                //Close the main menu, as we don't want to se it
                //anymore in the Login screen
                GameEvents.LogOutSetActive.Invoke(true);
                GameEvents.LogOutSuccess.Invoke();

                // hide logout btn
                gameObject.SetActive(false);
            }
            // Runs whether or not the sign-out above succeeded.
            UserBehavior.Instance.Logout();
        });
        // Runs at once on click, before the animation callback.
        UserBehavior.Instance.SettingsLogin(false);
    }

    private void SetActive(bool active)
    {
        gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        // Unsubscribe so the event never calls into a destroyed object.
        GameEvents.LoginSuccessSetActive.RemoveListener(SetActive);
    }
}
