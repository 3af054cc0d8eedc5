// Stand-in for UnityEngine's GameObject, Component, Behaviour and MonoBehaviour (Unity engine), plain:
// components in a list, [RequireComponent], active state with Awake/OnEnable/OnDisable run through
// EngineLoop, coroutines; also the inspector attributes the scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each object's components in a list whose first entry is the Transform, registers the
    /// object in EngineLoop.objects on construction, and places it in EngineLoop.TargetScene.
    /// Whether the object is active is read up the Transform parent chain. SetActive and
    /// AddComponent hand the lifecycle calls to EngineLoop only when EngineLoop.IsLive accepts the
    /// object. Adding a RectTransform swaps it in for the Transform in place and moves the parent
    /// link and children over. Component lookups walk this list, EngineLoop.Subtree or the parent
    /// chain, and drop inactive objects one object at a time.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal SceneData sceneData;
        private Transform tr;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        /// <summary>Goes into the scene being built, the active scene, or no scene while a prefab is built.</summary>
        public GameObject(string name, params Type[] components)
        {
            objectName = name;
            sceneData = EngineLoop.TargetScene;
            tr = new Transform();
            tr.go = this;
            this.components.Add(tr);
            EngineLoop.objects.Add(this);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform { get { return tr; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any value is kept here, while Unity accepts only layers 0 to 31 and reports an error for
        /// others.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string can be set or compared here, unlike Unity, which rejects a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public Scene scene { get { return new Scene(sceneData); } }

        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.parentT)
                {
                    if (!t.go.activeSelfFlag)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (activeInHierarchy != was && EngineLoop.IsLive(this))
            {
                if (was)
                {
                    EngineLoop.DeactivateTree(this);
                }
                else
                {
                    EngineLoop.ActivateTree(this);
                }
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        #region Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds the [RequireComponent] types first; Awake and OnEnable run at once on a live active object.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!rc.m_Type0.IsAbstract && GetComponent(rc.m_Type0) == null)
                {
                    AddComponent(rc.m_Type0);
                }
            }
            if (type == typeof(RectTransform))
            {
                UseRectTransform();
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return tr;
            }
            Component c = AddRaw(type);
            if (c is Behaviour && EngineLoop.IsLive(this) && activeInHierarchy)
            {
                EngineLoop.ActivateBehaviour((Behaviour)c);
            }
            return c;
        }

        internal Component AddRaw(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            return c;
        }

        /// <summary>Swaps the Transform for a RectTransform in place (as Unity does for UI objects).</summary>
        internal void UseRectTransform()
        {
            if (tr is RectTransform)
            {
                return;
            }
            RectTransform rt = new RectTransform();
            rt.go = this;
            rt.localPosition = tr.localPosition;
            rt.localRotation = tr.localRotation;
            rt.localScale = tr.localScale;
            rt.parentT = tr.parentT;
            if (tr.parentT != null)
            {
                tr.parentT.children[tr.parentT.children.IndexOf(tr)] = rt;
            }
            foreach (Transform child in tr.children)
            {
                child.parentT = rt;
                rt.children.Add(child);
            }
            tr.destroyed = true;
            components[0] = rt;
            tr = rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            Collect(this, false, list);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>Depth first, this object included; inactive objects are skipped unless asked for.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            foreach (GameObject go in EngineLoop.Subtree(this))
            {
                Collect(go, !includeInactive, list);
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInParent<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>This object first, then up the parents.</summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            for (Transform t = tr; t != null; t = t.parentT)
            {
                Collect(t.go, !includeInactive, list);
            }
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool activeOnly, List<T> list)
        {
            if (activeOnly && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T)
                {
                    list.Add((T)(object)c);
                }
            }
        }

        #endregion

        /// <summary>An active object of a loaded scene by name.</summary>
        public static GameObject Find(string name)
        {
            // Only an exact match on the whole name is tried here, while Unity also reads a name
            // containing slashes as a path through the hierarchy.
            foreach (GameObject go in EngineLoop.objects)
            {
                if (go.sceneData != null && go.objectName == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }

        public Transform transform { get { return go.transform; } }

        public string tag { get { return go.tag; } set { go.tag = value; } }

        public bool CompareTag(string tag)
        {
            return go.tag == tag;
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return go.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return go.GetComponentInParent<T>(includeInactive);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return go.GetComponentsInParent<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal bool awoken;
        internal bool running;
        internal bool started;

        /// <summary>Switching it runs OnEnable/OnDisable on a live active object.</summary>
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag != value)
                {
                    enabledFlag = value;
                    EngineLoop.Refresh(this);
                }
            }
        }

        /// <summary>True between OnEnable and OnDisable.</summary>
        public bool isActiveAndEnabled { get { return running; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        /// <summary>Runs to the first yield at once; stops when the object is deactivated or destroyed.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                EngineLoop.Finish(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.routine == routine)
                {
                    EngineLoop.Finish(c);
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in routines.ToArray())
            {
                EngineLoop.Finish(c);
            }
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    /// <summary>
    /// Only one required type can be given here, while Unity also has constructors that take two or
    /// three types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    /// <summary>Marks a non-public field as serialized (JsonUtility writes it).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;

        public SpaceAttribute(float height = 8f)
        {
            this.height = height;
        }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
