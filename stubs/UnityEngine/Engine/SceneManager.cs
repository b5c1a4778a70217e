// Stand-in for UnityEngine.SceneManagement: loading a scene destroys the roots not kept, makes it active and raises sceneLoaded.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static Scene Active;

        public static Scene GetActiveScene()
        {
            return Active;
        }

        /// <summary>The scenes in build order (the stand-in's own: the host program sets it, as the build settings would).</summary>
        public static string[] BuildScenes = new string[0];

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(BuildScenes[sceneBuildIndex]);
        }

        public static void LoadScene(string sceneName)
        {
            EngineLoop.RequestScene(new AsyncOperation(sceneName, 0));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation(sceneName, 1);
            EngineLoop.RequestScene(op);
            return op;
        }

        internal static void Raise(Scene scene)
        {
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal readonly string SceneName;
        internal int FramesLeft;

        internal AsyncOperation(string sceneName, int frames)
        {
            SceneName = sceneName;
            FramesLeft = frames;
        }

        public bool isDone { get; internal set; }

        public float progress
        {
            // Goes straight to 0.9 before the load is done and to 1 after, unlike Unity, where
            // progress rises from 0 while loading.
            get { return isDone ? 1f : 0.9f; }
        }

        public bool allowSceneActivation { get; set; } = true;
    }
}
