// Stand-in for UnityEngine.SceneManagement (Unity engine), plain: a scene's content comes from a
// builder the host registers under its name; loads are queued and run at the end of the frame.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        internal string name;
        internal int handle;
        internal bool isLoaded;
        internal bool building;
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        /// <summary>Empty for a prefab's objects, which belong to no scene.</summary>
        public string name { get { return data != null ? data.name : string.Empty; } }

        public int handle { get { return data != null ? data.handle : 0; } }

        public bool isLoaded { get { return data != null && data.isLoaded; } }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.data == b.data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.data != b.data;
        }

        public override bool Equals(object other)
        {
            return other is Scene && this == (Scene)other;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public static class SceneManager
    {
        private sealed class PendingLoad
        {
            internal string name;
            internal LoadSceneMode mode;
            internal AsyncOperation operation;
        }

        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<PendingLoad> queue = new List<PendingLoad>();
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static SceneData dontDestroyOnLoad;
        private static int lastHandle;

        internal static SceneData activeScene;

        static SceneManager()
        {
            ResetScenes();
        }

        /// <summary>Called after a scene's objects had Awake and OnEnable.</summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Stand-in extra: the host's builder makes the scene's objects, as a scene file holds them.</summary>
        public static void RegisterScene(string name, Action build)
        {
            builders[name] = build;
        }

        public static void LoadScene(string sceneName)
        {
            LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadSceneAsync(sceneName, mode);
        }

        /// <summary>Queued; runs at the end of the current frame (if allowSceneActivation).</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // The name is not looked up until the queued load runs, so a scene with no builder
            // logs its error at the end of the frame, while Unity logs it during the LoadScene or
            // LoadSceneAsync call.
            PendingLoad load = new PendingLoad();
            load.name = sceneName;
            load.mode = mode;
            load.operation = new AsyncOperation();
            queue.Add(load);
            return load.operation;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(activeScene);
        }

        internal static SceneData DontDestroyOnLoadScene
        {
            get
            {
                if (dontDestroyOnLoad == null)
                {
                    dontDestroyOnLoad = NewScene("DontDestroyOnLoad");
                    dontDestroyOnLoad.isLoaded = true;
                }
                return dontDestroyOnLoad;
            }
        }

        private static SceneData NewScene(string name)
        {
            SceneData s = new SceneData();
            s.name = name;
            s.handle = ++lastHandle;
            return s;
        }

        /// <summary>The loads queued before this call, in order; one held by allowSceneActivation waits.</summary>
        internal static void RunQueuedLoads()
        {
            for (int n = queue.Count; n > 0 && queue.Count > 0; n--)
            {
                PendingLoad load = queue[0];
                if (!load.operation.allowSceneActivation)
                {
                    load.operation.progress = 0.9f;
                    return;
                }
                queue.RemoveAt(0);
                Load(load);
            }
        }

        private static void Load(PendingLoad load)
        {
            Action build;
            if (!builders.TryGetValue(load.name, out build))
            {
                Debug.LogError("Scene '" + load.name + "' couldn't be loaded because it has not been added to the build settings");
                load.operation.isDone = true;
                return;
            }
            if (load.mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in EngineLoop.objects.ToArray())
                {
                    if (go.sceneData != null && go.sceneData != dontDestroyOnLoad && go.transform.parent == null)
                    {
                        EngineLoop.DestroyNow(go);
                    }
                }
                foreach (SceneData old in loaded)
                {
                    old.isLoaded = false;
                }
                loaded.Clear();
            }

            SceneData scene = NewScene(load.name);
            scene.building = true;
            loaded.Add(scene);
            SceneData outer = EngineLoop.buildingScene;
            EngineLoop.buildingScene = scene;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                EngineLoop.buildingScene = outer;
                scene.building = false;
                scene.isLoaded = true;
            }
            if (load.mode == LoadSceneMode.Single)
            {
                // Neither sceneUnloaded nor activeSceneChanged is raised here, while Unity's
                // SceneManager raises them when a Single load unloads the old scenes and makes the
                // new one active.
                activeScene = scene;
            }
            foreach (GameObject go in EngineLoop.objects.ToArray())
            {
                if (go.sceneData == scene && !go.destroyed && go.activeInHierarchy)
                {
                    EngineLoop.ActivateObject(go);
                }
            }
            load.operation.progress = 1f;
            load.operation.isDone = true;
            if (sceneLoaded != null)
            {
                try
                {
                    sceneLoaded(new Scene(scene), load.mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Back to a single empty active scene named "Init"; queued loads and sceneLoaded handlers dropped.</summary>
        internal static void ResetScenes()
        {
            sceneLoaded = null;
            queue.Clear();
            loaded.Clear();
            dontDestroyOnLoad = null;
            activeScene = NewScene("Init");
            activeScene.isLoaded = true;
            loaded.Add(activeScene);
        }
    }
}
