// Stand-in for UnityEngine (Unity engine API): SceneManagement.SceneManager; EngineHost.SceneBuilder makes each scene's objects.
namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        // The switch happens at the end of the frame.
        public static void LoadScene(string sceneName) { EngineHost.sceneLoads.Add((sceneName, null)); }

        // Reaches 0.9 after a frame (or over EngineHost.SceneLoadSeconds), then switches on the next frame
        // that allows activation.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            EngineHost.sceneLoads.Add((sceneName, op));
            return op;
        }
    }
}
