// Stand-in for Unity (UnityEngine.SceneManagement): scenes by name, loaded through Engine. Not Unity
// itself; which objects a scene holds is registered by the host program (Engine.RegisterScene).
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly Engine.SceneData m_Data;

        internal Scene(Engine.SceneData data) { m_Data = data; }

        public string name { get { return m_Data?.name; } }
        public int buildIndex { get { return m_Data?.buildIndex ?? -1; } }
        public int handle { get { return m_Data?.handle ?? 0; } }
        public bool IsValid() { return m_Data != null; }

        internal Engine.SceneData Data { get { return m_Data; } }

        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public override bool Equals(object obj) { return obj is Scene s && s == this; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static int sceneCount { get { return Engine.s_LoadedScenes.Count; } }

        public static Scene GetActiveScene() { return new Scene(Engine.s_ActiveScene); }
        public static Scene GetSceneAt(int index) { return new Scene(Engine.s_LoadedScenes[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(Engine.s_LoadedScenes.FirstOrDefault(s => s.name == name)); }

        /// <summary>As in the engine, the scene is loaded at the end of the frame, not at once.</summary>
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.QueueLoad(sceneName, mode, true); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(Engine.SceneNameAt(sceneBuildIndex), LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.QueueLoad(sceneName, mode, false); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(Engine.SceneNameAt(sceneBuildIndex), mode); }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return scene.IsValid() ? Engine.QueueUnload(scene.Data) : null; }

        internal static void RaiseLoaded(Engine.SceneData data, LoadSceneMode mode) { sceneLoaded?.Invoke(new Scene(data), mode); }
        internal static void RaiseUnloaded(Engine.SceneData data) { sceneUnloaded?.Invoke(new Scene(data)); }
    }
}
