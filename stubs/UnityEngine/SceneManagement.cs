// Plain stand-in for the Unity engine: scene loading through the host's scene builders (Engine.RegisterScene).
namespace UnityEngine.SceneManagement
{
    /// <summary>Loads a scene at the end of the frame.</summary>
    public static class SceneManager
    {
        /// <summary>At the end of this frame the current scene's objects (not DontDestroyOnLoad) go and the scene's builder runs.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.HasScene(sceneName))
                Engine.pendingScene = sceneName;
            else
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }
    }
}
