// Stands in for UnityEngine.SceneManagement: scenes the player registers by name and build index,
// loaded single or additive at the end of the frame, with sceneLoaded/sceneUnloaded.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly Host.SceneData m_Data;
        internal Scene(Host.SceneData data) => m_Data = data;
        internal Host.SceneData data => m_Data;

        public string name => m_Data?.name;
        public int buildIndex => m_Data?.buildIndex ?? -1;
        /// <summary>
        /// A Scene made with no data does not throw here; the filter just matches scene objects
        /// whose sceneData is null. Unity throws ArgumentException for an invalid scene.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            var data = m_Data;
            return Host.SceneObjects().Where(g => g.sceneData == data && g.transform.parent == null).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public override bool Equals(object other) => other is Scene s && s == this;
        public override int GetHashCode() => m_Data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);

        public static Scene GetActiveScene() => new Scene(Host.ActiveScene);
        public static void LoadScene(int sceneBuildIndex) => Host.QueueLoad(Host.SceneName(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Host.QueueLoad(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = new AsyncOperation();
            Host.QueueLoad(sceneName, mode, operation);
            return operation;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene) => Host.MoveToScene(go, scene.data, false);

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            Host.QueueLoad(sceneName, null, operation);
            return operation;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
