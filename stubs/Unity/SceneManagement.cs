// Stand-in for Unity's scene management (UnityEngine.SceneManagement) and its AsyncOperation: scenes are builders the host registers with EngineHost.RegisterScene.
namespace UnityEngine
{
    /// <summary>A scene load in progress: progress rises to 0.9 and holds there while allowSceneActivation is
    /// false; after activation isDone is true and progress 1.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal readonly string sceneName;
        internal AsyncOperation(string sceneName) { this.sceneName = sceneName; }

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        /// <summary>Queues a load of a registered scene (unknown names throw). Over the next frames the old scene's
        /// objects (except DontDestroyOnLoad ones and prefabs) get OnDisable/OnDestroy and become null, then
        /// the new scene is built and awoken.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => EngineHost.LoadSceneAsync(sceneName);

        public static Scene GetActiveScene() => new Scene(EngineHost.ActiveSceneName);
    }
}
