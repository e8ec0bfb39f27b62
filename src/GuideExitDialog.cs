/*
 * Returns the player to the home scene when its OK handler runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideExitDialog : Dialog
{
    public void OnOkClick()
    {
        SceneNavigator.GoHome();
    }
}
