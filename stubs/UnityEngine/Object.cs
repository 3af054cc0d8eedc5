// Stand-in for UnityEngine's Object (Unity engine), plain: instance ids, the "fake null" of a destroyed
// object, Instantiate (a deep clone of a hierarchy whose inner references point to the clones),
// Destroy (at the end of the frame), DontDestroyOnLoad and the FindObjectOfType family.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int lastInstanceID;

        internal int instanceID;
        internal bool destroyed;
        internal string objectName = string.Empty;

        public Object()
        {
            instanceID = ++lastInstanceID;
        }

        /// <summary>A component shares the name of its GameObject.</summary>
        public string name { get { return NameHolder.objectName; } set { NameHolder.objectName = value; } }

        private Object NameHolder { get { return this is Component ? ((Component)this).gameObject : this; } }

        public int GetInstanceID()
        {
            return instanceID;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return instanceID;
        }

        /// <summary>Unity's comparison: a destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null)
            {
                return (object)b == null || b.destroyed;
            }
            if ((object)b == null)
            {
                return a.destroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        #region Instantiate

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        /// <summary>Under the parent, keeping the original's local position and rotation.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        #endregion

        #region Destroy and find

        /// <summary>Takes effect at the end of the frame (or t seconds of game time later).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            EngineLoop.QueueDestroy(obj, t);
        }

        /// <summary>Moves the object's whole hierarchy (from its root) into the DontDestroyOnLoad scene.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go)
            {
                EngineLoop.MoveToScene(go.transform.root.gameObject, UnityEngine.SceneManagement.SceneManager.DontDestroyOnLoadScene);
            }
        }

        /// <summary>The first object of the type on an active GameObject of a loaded scene (prefabs excluded).</summary>
        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type, true);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return FindObjectsOfType(type, false);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T), false);
            T[] result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }

        private static Object[] FindObjectsOfType(Type type, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineLoop.objects)
            {
                if (go.sceneData == null || go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
                if (firstOnly && found.Count > 0)
                {
                    break;
                }
            }
            return found.ToArray();
        }

        #endregion
    }

    /// <summary>
    /// Instantiate's copy: the hierarchy, its components, and every instance field of every component
    /// (Unity would copy only serialized ones). References to objects of the cloned hierarchy are
    /// remapped to the clones, [Serializable] classes, arrays and lists are deep-copied, delegate
    /// fields are left null (UnityEvents keep their listeners).
    /// </summary>
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> plainStructCache = new Dictionary<Type, bool>();

        internal static Object Clone(Object original, Transform parent, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if ((object)source == null && original is Component)
            {
                source = ((Component)original).gameObject;
            }
            if ((object)source == null)
            {
                // Unity also instantiates other kinds of object, such as ScriptableObjects and
                // materials. This stub accepts only a GameObject or a component and throws for
                // anything else.
                throw new NotSupportedException("The stand-in instantiates GameObjects and components only.");
            }

            foreach (ISerializationCallbackReceiver r in source.GetComponentsInChildren<ISerializationCallbackReceiver>(true))
            {
                r.OnBeforeSerialize();
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> pairs = new List<Component>();
            GameObject clone;
            EngineLoop.noSceneDepth++;
            try
            {
                clone = CloneTree(source, map, pairs);
            }
            finally
            {
                EngineLoop.noSceneDepth--;
            }
            for (int i = 0; i < pairs.Count; i += 2)
            {
                CopyFields(pairs[i], pairs[i + 1], map);
            }

            clone.objectName = source.objectName + "(Clone)";
            Transform t = clone.transform;
            if (parent != null)
            {
                t.SetParentRaw(parent);
            }
            if (hasPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            else if (parent == null)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            foreach (GameObject go in EngineLoop.Subtree(clone))
            {
                go.sceneData = parent != null ? parent.gameObject.sceneData : EngineLoop.TargetScene;
            }

            foreach (ISerializationCallbackReceiver r in clone.GetComponentsInChildren<ISerializationCallbackReceiver>(true))
            {
                r.OnAfterDeserialize();
            }
            if (EngineLoop.IsLive(clone) && clone.activeInHierarchy)
            {
                EngineLoop.ActivateTree(clone);
            }
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<Component> pairs)
        {
            GameObject clone = new GameObject(source.objectName);
            if (source.transform is RectTransform)
            {
                clone.UseRectTransform();
            }
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.activeSelfFlag = source.activeSelfFlag;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            map[source] = clone;
            foreach (Component c in source.components)
            {
                Component copy = c is Transform ? clone.transform : clone.AddRaw(c.GetType());
                if (c is Behaviour)
                {
                    ((Behaviour)copy).enabledFlag = ((Behaviour)c).enabledFlag;
                }
                map[c] = copy;
                pairs.Add(c);
                pairs.Add(copy);
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map, pairs).transform.SetParentRaw(clone.transform);
            }
            return clone;
        }

        /// <summary>The engine's own bookkeeping classes; their fields are never copied or serialized.</summary>
        internal static bool IsCore(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
        }

        /// <summary>Every instance field of the type and its base classes, down to the engine's core classes.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (!fieldCache.TryGetValue(type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; !IsCore(t); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                }
                fields = list.ToArray();
                fieldCache[type] = fields;
            }
            return fields;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map, bool keepDelegates = false)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                f.SetValue(to, Copy(f.GetValue(from), map, keepDelegates));
            }
        }

        private static object Copy(object value, Dictionary<object, object> map, bool keepDelegates)
        {
            if (value == null)
            {
                return null;
            }
            object done;
            if (value is Object)
            {
                return map.TryGetValue(value, out done) ? done : value;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
            {
                return value;
            }
            if (value is Delegate)
            {
                return keepDelegates ? value : null;
            }
            if (t.IsValueType)
            {
                if (!IsPlainStruct(t))
                {
                    CopyFields(value, value, map, keepDelegates);
                }
                return value;
            }
            if (map.TryGetValue(value, out done))
            {
                return done;
            }
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(t.GetElementType(), source.Length);
                map[value] = array;
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(Copy(source.GetValue(i), map, keepDelegates), i);
                }
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                map[value] = list;
                foreach (object item in (IList)value)
                {
                    list.Add(Copy(item, map, keepDelegates));
                }
                return list;
            }
            bool unityEvent = IsUnityEvent(t);
            if (t.IsDefined(typeof(SerializableAttribute), false) || unityEvent)
            {
                // The map entry is made before the fields are copied, so fields that shared one
                // object in the original all point to one copy, and cycles end. Unity copies
                // [Serializable] classes, arrays and lists by value, so a reference shared in the
                // original becomes separate copies in Unity's clone.
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                map[value] = copy;
                CopyFields(value, copy, map, keepDelegates || unityEvent);
                return copy;
            }
            // A field of any other class ends up pointing at the original's instance, so both
            // objects share it. This includes a Dictionary or a multi-dimensional array. Unity
            // does not copy such fields, so in Unity the clone keeps what its own field
            // initializers give.
            return value;
        }

        private static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.Namespace == "UnityEngine.Events")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>A struct without references (Vector3, Color…) is copied as it is.</summary>
        private static bool IsPlainStruct(Type t)
        {
            bool plain;
            if (!plainStructCache.TryGetValue(t, out plain))
            {
                plain = true;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    Type ft = f.FieldType;
                    if (!(ft.IsPrimitive || ft.IsEnum || (ft.IsValueType && ft != t && IsPlainStruct(ft))))
                    {
                        plain = false;
                    }
                }
                plainStructCache[t] = plain;
            }
            return plain;
        }
    }
}
