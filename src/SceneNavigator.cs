using UnityEngine.SceneManagement;

/// <summary>
/// Loads the three scenes: the home screen, the timed round and the tutorial round.
/// </summary>
public static class SceneNavigator
{
    public static void GoHome()
    {
        SceneManager.LoadScene("Home");
    }

    public static void GoToGame()
    {
        SceneManager.LoadScene("Game");
    }

    public static void GoToGuideGame()
    {
        SceneManager.LoadScene("Guide");
    }
}
