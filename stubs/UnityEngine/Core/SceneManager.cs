// Stand-in for UnityEngine.SceneManagement (Unity engine; Unity can't run here). A scene's objects come from
// a builder that the start program registers under the scene's name; loads happen at the next frame, as in
// Unity, with Awake/OnEnable held back until the whole scene is built.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        private static int nextHandle;
        public readonly int handle = ++nextHandle;
        public string name;
        public int buildIndex;
        public bool isLoaded;
    }

    public struct Scene
    {
        private readonly SceneData data;

        internal Scene(SceneData data) => this.data = data;

        internal SceneData Data => data;
        public string name => data?.name;
        public bool isLoaded => data != null && data.isLoaded;
        public int handle => data?.handle ?? 0;

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;

        public static bool operator !=(Scene a, Scene b) => a.data != b.data;

        public override bool Equals(object obj) => obj is Scene s && s.data == data;

        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        private sealed class Pending
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
            public bool unload;
            public int frame;
        }

        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<string> buildOrder = new List<string>();
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static readonly List<Pending> pending = new List<Pending>();
        private static SceneData active;
        private static SceneData building;
        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>Where new objects go: the scene being built, else the active one.</summary>
        internal static SceneData TargetScene => building ?? active;

        public static int sceneCount => loaded.Count;

        /// <summary>Registers the builder that creates a scene's objects (called by the start program).</summary>
        public static void RegisterBuilder(string sceneName, Action builder)
        {
            if (!buildOrder.Contains(sceneName))
                buildOrder.Add(sceneName);
            builders[sceneName] = builder;
        }

        public static Scene GetActiveScene() => new Scene(active);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
                return false;
            Scene previous = GetActiveScene();
            active = scene.Data;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode, false);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode, false);

        /// <summary>
        /// Unlike Unity, which refuses to unload the last loaded scene, this stub queues any
        /// unload. That includes unloading the only scene, which leaves no active scene, or a name
        /// that is not loaded, which ProcessPending passes to Unload as null so that nothing
        /// happens.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Queue(sceneName, LoadSceneMode.Additive, true);

        public static AsyncOperation UnloadSceneAsync(Scene scene) => Queue(scene.name, LoadSceneMode.Additive, true);

        private static AsyncOperation Queue(string name, LoadSceneMode mode, bool unload)
        {
            if (!unload && !builders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has no builder.");
                return null;
            }
            Pending p = new Pending { name = name, mode = mode, unload = unload, operation = new AsyncOperation(), frame = Time.frameCount };
            pending.Add(p);
            return p.operation;
        }

        /// <summary>Builds a scene at once (the first scene of the program).</summary>
        public static void LoadFirstScene(string sceneName) => Load(sceneName, LoadSceneMode.Single);

        internal static void ProcessPending()
        {
            foreach (Pending p in pending.ToArray())
            {
                if (p.frame >= Time.frameCount)
                    continue;
                if (!p.operation.allowSceneActivation)
                {
                    p.operation.progress = 0.9f;
                    continue;
                }
                pending.Remove(p);
                if (p.unload)
                    Unload(loaded.FirstOrDefault(s => s.name == p.name));
                else
                    Load(p.name, p.mode);
                p.operation.Complete();
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData s in loaded.ToArray())
                    Unload(s);
            // Here buildIndex is the scene's place in registration order from RegisterBuilder, not
            // a Build Settings index as in Unity.
            SceneData data = new SceneData { name = name, buildIndex = buildOrder.IndexOf(name), isLoaded = true };
            loaded.Add(data);
            if (active == null || mode == LoadSceneMode.Single)
                active = data;
            SceneData outer = building;
            building = data;
            Engine.BeginDefer();
            try
            {
                builders[name]();
            }
            finally
            {
                building = outer;
                Engine.EndDefer();
            }
            Time.LevelLoaded();
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        private static void Unload(SceneData data)
        {
            if (data == null)
                return;
            Engine.DestroyScene(data);
            data.isLoaded = false;
            loaded.Remove(data);
            if (active == data)
                active = loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(data));
        }
    }
}
