using UnityEngine.SceneManagement;

/// <summary>
/// Goes to another scene; the load happens at the end of the frame, whatever Time.timeScale is.
/// </summary>
public static class LoadingScreen
{
    public static void ChangeScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
