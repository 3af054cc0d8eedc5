// Stand-in for Unity's player loop and UnityEngine.Time (Unity engine), plain: the host calls
// EngineLoop.Frame with a fixed step; it runs physics contacts, Start, Update, coroutines, LateUpdate,
// then the end of the frame (queued destroys and scene loads). Messages (Awake, Update, OnEnable…)
// are found by name on the runtime type, whatever their access, and cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Refresh sets a behaviour's running flag from awoken, enabled, live and active-in-hierarchy;
    /// only running behaviours get Start, Update, LateUpdate and OnAnimatorMove. Message lookups
    /// are cached by type, name and argument count, and a method with no parameters serves when
    /// none takes that many. Destroy calls, and delayed ones whose time has come, wait in a queue
    /// until the end of the frame. There a whole hierarchy is disabled first and then destroyed. A
    /// coroutine is a stack of enumerators: a yielded IEnumerator runs nested, and a coroutine
    /// waiting on another resumes in the frame that one ends.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>Every GameObject not yet destroyed (prefabs included), in creation order.</summary>
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<double, Object>> timedDestroys = new List<KeyValuePair<double, Object>>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Above 0 while a prefab or a clone is built: new objects belong to no scene.</summary>
        internal static int noSceneDepth;
        /// <summary>The scene whose builder is running, if any.</summary>
        internal static SceneData buildingScene;

        internal static SceneData TargetScene
        {
            get { return noSceneDepth > 0 ? null : buildingScene ?? SceneManager.activeScene; }
        }

        /// <summary>In a loaded scene (not a prefab, not a scene being built) and not destroyed.</summary>
        internal static bool IsLive(GameObject go)
        {
            return go.sceneData != null && !go.sceneData.building && !go.destroyed;
        }

        #region Host API

        /// <summary>One frame: time, physics contacts, Start, Update, coroutines, LateUpdate, end of frame.</summary>
        public static void Frame(float deltaTime = 0.02f)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();
            Physics.Step();
            RunStarts();
            Broadcast("Update");
            SendAnimatorMoves();
            RunCoroutines(false);
            Broadcast("LateUpdate");
            RunCoroutines(true);
            EndOfFrame();
        }

        public static void Run(float seconds, float step = 0.02f)
        {
            int frames = (int)Math.Ceiling(seconds / step - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Frame(step);
            }
        }

        public static void ApplicationPause(bool paused)
        {
            SendMessageToAll("OnApplicationPause", paused);
        }

        public static void ApplicationFocus(bool focused)
        {
            SendMessageToAll("OnApplicationFocus", focused);
        }

        /// <summary>Sends the message to every behaviour on an active object of a loaded scene.</summary>
        public static void SendMessageToAll(string methodName, params object[] args)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (IsLive(go) && go.activeInHierarchy)
                {
                    SendToObject(go, methodName, args);
                }
            }
        }

        /// <summary>For tests: every object destroyed at once; scenes, time, input, contacts and queues cleared.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            timedDestroys.Clear();
            noSceneDepth = 0;
            buildingScene = null;
            SceneManager.ResetScenes();
            Resources.ClearCache();
            Physics.ResetContacts();
            Time.ResetTime();
            Input.ResetState();
            Application.quitSent = false;
        }

        #endregion

        #region Messages

        /// <summary>Calls the named message on the component; exceptions are logged as Unity does.</summary>
        internal static object Send(Component c, string name, params object[] args)
        {
            MethodInfo m = FindMessage(c.GetType(), name, args.Length);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                return null;
            }
        }

        /// <summary>To every behaviour of the object that has woken up, disabled ones too.</summary>
        internal static void SendToObject(GameObject go, string name, params object[] args)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.awoken && !b.destroyed)
                {
                    Send(b, name, args);
                }
            }
        }

        /// <summary>The most-derived instance method of that name taking the arguments (or none).</summary>
        private static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            MethodInfo found;
            if (messages.TryGetValue((type, name, argCount), out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == name && !m.IsGenericMethodDefinition && (n == argCount || n == 0) && (found == null || n == argCount))
                    {
                        found = m;
                    }
                }
            }
            messages[(type, name, argCount)] = found;
            return found;
        }

        /// <summary>Behaviours between OnEnable and OnDisable, in creation order.</summary>
        private static List<Behaviour> RunningBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in objects)
            {
                if (IsLive(go) && go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        Behaviour b = c as Behaviour;
                        if (b != null && b.running)
                        {
                            list.Add(b);
                        }
                    }
                }
            }
            return list;
        }

        private static void RunStarts()
        {
            foreach (Behaviour b in RunningBehaviours())
            {
                if (b.running && !b.started)
                {
                    b.started = true;
                    IEnumerator routine = Send(b, "Start") as IEnumerator;
                    if (routine != null && b is MonoBehaviour)
                    {
                        StartCoroutine((MonoBehaviour)b, routine);
                    }
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (Behaviour b in RunningBehaviours())
            {
                if (b.running && b.started)
                {
                    Send(b, message);
                }
            }
        }

        /// <summary>Each enabled Animator hands its root motion to the scripts of its object.</summary>
        private static void SendAnimatorMoves()
        {
            foreach (Behaviour b in RunningBehaviours())
            {
                if (b is Animator && b.running)
                {
                    foreach (Component c in b.gameObject.components.ToArray())
                    {
                        if (c is MonoBehaviour && ((Behaviour)c).running)
                        {
                            Send(c, "OnAnimatorMove");
                        }
                    }
                }
            }
        }

        #endregion

        #region Lifecycle

        /// <summary>Awake (once), then OnEnable if enabled.</summary>
        internal static void ActivateBehaviour(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            Refresh(b);
        }

        /// <summary>Runs OnEnable or OnDisable when the behaviour's running state no longer matches.</summary>
        internal static void Refresh(Behaviour b)
        {
            bool run = b.awoken && !b.destroyed && b.enabledFlag && IsLive(b.gameObject) && b.gameObject.activeInHierarchy;
            if (run != b.running)
            {
                b.running = run;
                Send(b, run ? "OnEnable" : "OnDisable");
            }
        }

        /// <summary>Awake/OnEnable for the behaviours of one object, in component order.</summary>
        internal static void ActivateObject(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!IsLive(go) || !go.activeInHierarchy)
                {
                    return;
                }
                if (c is Behaviour && !c.destroyed)
                {
                    ActivateBehaviour((Behaviour)c);
                }
            }
        }

        internal static void ActivateTree(GameObject root)
        {
            foreach (GameObject go in Subtree(root))
            {
                if (go.activeInHierarchy)
                {
                    ActivateObject(go);
                }
            }
        }

        /// <summary>OnDisable for what was running below root; their coroutines stop.</summary>
        internal static void DeactivateTree(GameObject root)
        {
            foreach (GameObject go in Subtree(root))
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour)
                    {
                        Refresh((Behaviour)c);
                    }
                    if (c is MonoBehaviour && !go.activeInHierarchy)
                    {
                        ((MonoBehaviour)c).StopAllCoroutines();
                    }
                }
            }
        }

        /// <summary>Moves root's hierarchy into a scene; it wakes up if it becomes live and active.</summary>
        internal static void MoveToScene(GameObject root, SceneData scene)
        {
            bool wasRunning = IsLive(root) && root.activeInHierarchy;
            foreach (GameObject go in Subtree(root))
            {
                go.sceneData = scene;
            }
            if (!wasRunning && IsLive(root) && root.activeInHierarchy)
            {
                ActivateTree(root);
            }
        }

        /// <summary>root and everything below it, depth first.</summary>
        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(root.transform, list);
            return list;
        }

        private static void AddSubtree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform child in t.children)
            {
                AddSubtree(child, list);
            }
        }

        #endregion

        #region Destroy

        internal static void QueueDestroy(Object obj, float t)
        {
            if (!obj)
            {
                return;
            }
            if (t > 0f)
            {
                timedDestroys.Add(new KeyValuePair<double, Object>(Time.timeAsDouble + t, obj));
            }
            else if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        /// <summary>OnDisable then OnDestroy (for what had woken up); then the object equals null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                DestroyTree(go);
            }
            else if (component is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (component != null)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject root)
        {
            List<GameObject> tree = Subtree(root);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    Disable(c);
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.destroyed = true;
            }
            root.transform.SetParentRaw(null);
            objects.RemoveAll(g => g.destroyed);
        }

        private static void Disable(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null && b.running)
            {
                b.running = false;
                Send(b, "OnDisable");
            }
        }

        private static void DestroyComponent(Component c)
        {
            Disable(c);
            if (c is MonoBehaviour)
            {
                ((MonoBehaviour)c).StopAllCoroutines();
            }
            if (c is Behaviour && ((Behaviour)c).awoken)
            {
                Send(c, "OnDestroy");
            }
            c.destroyed = true;
        }

        private static void EndOfFrame()
        {
            for (int i = timedDestroys.Count - 1; i >= 0; i--)
            {
                if (timedDestroys[i].Key <= Time.timeAsDouble + 1e-5)
                {
                    QueueDestroy(timedDestroys[i].Value, 0f);
                    timedDestroys.RemoveAt(i);
                }
            }
            RunDestroyQueue();
            SceneManager.RunQueuedLoads();
            // What a loaded scene's Awake destroyed goes before its Start.
            RunDestroyQueue();
        }

        private static void RunDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] queued = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object obj in queued)
                {
                    DestroyNow(obj);
                }
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (!IsLive(owner.gameObject) || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.owner = owner;
            c.routine = routine;
            c.stack.Push(routine);
            c.lastFrame = Time.frameCount;
            coroutines.Add(c);
            owner.routines.Add(c);
            Step(c);
            return c;
        }

        internal static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            c.owner.routines.Remove(c);
        }

        /// <summary>Resumes the coroutines whose wait is over (WaitForEndOfFrame ones only at the end).</summary>
        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || (!endOfFrame && c.lastFrame == Time.frameCount))
                {
                    continue;
                }
                if (WaitIsOver(c, endOfFrame))
                {
                    c.lastFrame = Time.frameCount;
                    Step(c);
                }
            }
        }

        private static bool WaitIsOver(Coroutine c, bool endOfFrame)
        {
            object w = c.wait;
            if (endOfFrame || w is WaitForEndOfFrame)
            {
                return endOfFrame && w is WaitForEndOfFrame;
            }
            return w is WaitForSeconds ? Time.timeAsDouble >= c.resumeAt - 1e-5
                : w is Coroutine ? ((Coroutine)w).done
                : w is AsyncOperation ? ((AsyncOperation)w).isDone
                : true;
        }

        /// <summary>A coroutine that yielded another one goes on in the frame that one ends.</summary>
        private static void ResumeWaiters(Coroutine ended)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.wait == ended)
                {
                    c.lastFrame = Time.frameCount;
                    Step(c);
                }
            }
        }

        /// <summary>Runs the coroutine to its next wait; a yielded IEnumerator runs nested.</summary>
        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        ResumeWaiters(c);
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    c.stack.Push((IEnumerator)y);
                    continue;
                }
                c.wait = y;
                if (y is WaitForSeconds)
                {
                    c.resumeAt = Time.timeAsDouble + ((WaitForSeconds)y).seconds;
                }
                return;
            }
        }

        #endregion
    }

    /// <summary>Simulated clocks: the host's steps, not the wall clock.</summary>
    public static class Time
    {
        private static double now;
        private static double unscaledNow;

        public static float time { get { return (float)now; } }

        public static double timeAsDouble { get { return now; } }

        public static float deltaTime { get; private set; }

        public static float unscaledTime { get { return (float)unscaledNow; } }

        public static float unscaledDeltaTime { get; private set; }

        /// <summary>Simulated too: the sum of the unscaled steps.</summary>
        public static float realtimeSinceStartup { get { return (float)unscaledNow; } }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledNow += dt;
            // Not capped here, so one long step gives an equally long deltaTime; Unity limits
            // deltaTime to Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            now += deltaTime;
        }

        internal static void ResetTime()
        {
            now = unscaledNow = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
        }
    }
}
