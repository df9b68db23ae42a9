// Stand-in of the Unity engine: scenes. A scene is built by name through the scene table that the
// player stand-in (and a test) fills; loads are queued and carried out at the start of the next
// frame, Single unloading every other scene but DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class EngineStandIn
    {
        /// <summary>The build's scenes by name, in build order: each action creates the scene's root objects.</summary>
        public static readonly Dictionary<string, Action> SceneTable = new Dictionary<string, Action>();
    }
}

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        private static int nextHandle = 1;
        public readonly int handle = nextHandle++;
        public readonly string name;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool loaded = true;
        public SceneData(string name) { this.name = name; }
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        private readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        internal SceneData Data => data;

        public int handle => data?.handle ?? 0;
        public string name => data?.name;
        /// <summary>
        /// The path is always Assets/Scenes/ plus the name plus .unity in this stub, whereas Unity
        /// returns the real asset path of the scene file.
        /// </summary>
        public string path => data == null ? "" : "Assets/Scenes/" + data.name + ".unity";
        public bool isLoaded => data != null && data.loaded;
        public int buildIndex => data == null ? -1 : EngineStandIn.SceneTable.Keys.ToList().IndexOf(data.name);
        public int rootCount => data?.roots.Count ?? 0;
        public bool IsValid() => data != null;
        public GameObject[] GetRootGameObjects() => data == null ? new GameObject[0] : data.roots.ToArray();
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public bool Equals(Scene other) => data == other.data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        private class PendingLoad { public string Name; public LoadSceneMode Mode; public AsyncOperation Operation; public Scene Unload; }

        private static readonly List<SceneData> loadedScenes = new List<SceneData>();
        private static readonly List<PendingLoad> pending = new List<PendingLoad>();
        private static SceneData activeScene;
        private static SceneData loadingScene;
        private static SceneData dontDestroyOnLoad;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static float LastLoadTime { get; private set; }

        internal static SceneData DontDestroyOnLoadScene => dontDestroyOnLoad ?? (dontDestroyOnLoad = new SceneData("DontDestroyOnLoad"));

        /// <summary>Where a new root object goes: the scene being built, else the active scene.</summary>
        internal static SceneData CurrentTargetScene
        {
            get
            {
                if (loadingScene != null) return loadingScene;
                if (activeScene == null)
                {
                    activeScene = new SceneData("");
                    loadedScenes.Add(activeScene);
                }
                return activeScene;
            }
        }

        internal static IEnumerable<GameObject> AllLoadedRoots()
        {
            var scenes = loadedScenes.ToList();
            if (dontDestroyOnLoad != null) scenes.Add(dontDestroyOnLoad);
            return scenes.SelectMany(s => s.roots.ToList()).Where(g => g != null);
        }

        public static int sceneCount => loadedScenes.Count;
        public static int sceneCountInBuildSettings => EngineStandIn.SceneTable.Count;

        public static Scene GetActiveScene() => new Scene(activeScene ?? loadingScene ?? CurrentTargetScene);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var old = new Scene(activeScene);
            activeScene = scene.Data;
            Raise(activeSceneChanged, old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(loadedScenes[index]);
        public static Scene GetSceneByName(string name) => new Scene(loadedScenes.FirstOrDefault(s => s.name == name));
        public static Scene GetSceneByBuildIndex(int buildIndex) => GetSceneByName(EngineStandIn.SceneTable.Keys.ElementAtOrDefault(buildIndex));

        public static void MoveGameObjectToScene(GameObject go, Scene scene) { go.MoveToScene(scene.Data); }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneBuildIndex, mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return LoadSceneAsync(EngineStandIn.SceneTable.Keys.ElementAtOrDefault(sceneBuildIndex) ?? "#" + sceneBuildIndex, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!EngineStandIn.SceneTable.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add(new PendingLoad { Name = sceneName, Mode = mode, Operation = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Any loaded scene is queued for unloading here, even the only one left, whereas Unity
            // refuses to unload the last loaded scene and logs an error instead.
            if (!scene.isLoaded) return null;
            var op = new AsyncOperation();
            pending.Add(new PendingLoad { Unload = scene, Operation = op });
            return op;
        }

        /// <summary>Carries out the queued loads in order; a load queued while another is carried out runs in the same frame.</summary>
        internal static void ProcessPendingLoads()
        {
            var done = new List<AsyncOperation>();
            while (pending.Count > 0 && pending[0].Operation.allowSceneActivation)
            {
                var next = pending[0];
                pending.RemoveAt(0);
                if (next.Name == null) Unload(next.Unload.Data);
                else Load(next.Name, next.Mode);
                done.Add(next.Operation);
            }
            foreach (var op in done) op.Complete();
        }

        private static void Unload(SceneData scene)
        {
            if (scene == null || !scene.loaded) return;
            foreach (var root in scene.roots.ToList()) Object.DestroyNow(root);
            scene.loaded = false;
            loadedScenes.Remove(scene);
            if (activeScene == scene) activeScene = loadedScenes.FirstOrDefault();
            Raise(sceneUnloaded, new Scene(scene));
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var scene in loadedScenes.ToList()) Unload(scene);
            }
            var data = new SceneData(name);
            loadedScenes.Add(data);
            var previousLoading = loadingScene;
            loadingScene = data;
            EngineStandIn.SceneBuilding = true;
            try
            {
                EngineStandIn.SceneTable[name]();
            }
            finally
            {
                EngineStandIn.SceneBuilding = previousLoading != null;
                loadingScene = previousLoading;
            }
            if (mode == LoadSceneMode.Single || activeScene == null) activeScene = data;
            LastLoadTime = Time.time;
            foreach (var root in data.roots.ToList()) root.FinishConstruction();
            Raise(sceneLoaded, new Scene(data), mode);
        }

        /// <summary>Like the engine, a listener that throws is logged and the others still run.</summary>
        private static void Raise(Delegate handlers, params object[] args)
        {
            if (handlers == null) return;
            foreach (var handler in handlers.GetInvocationList())
            {
                try { handler.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        /// <summary>
        /// Progress here stays at 0 until the operation completes and then jumps to 1, or reads 0.9
        /// while activation is held back; Unity reports loading progress as it goes.
        /// </summary>
        public float progress => isDone ? 1f : allowSceneActivation ? 0f : 0.9f;
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Priority is stored but never read by this stub, so queued operations run strictly in the
        /// order they were queued; in Unity it changes the order of async operations.
        /// </summary>
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
