// Stand-in for UnityEngine's Transform and RectTransform (Unity engine), plain: local position,
// rotation and scale under a parent, world values computed up the chain, children in sibling order.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPos;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 localScl = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }

        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }

        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 position
        {
            get { return parentT != null ? parentT.TransformPoint(localPos) : localPos; }
            set { localPos = parentT != null ? parentT.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parentT != null ? parentT.rotation * localRot : localRot; }
            set { localRot = parentT != null ? Quaternion.Inverse(parentT.rotation) * value : value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        /// <summary>Parent scales multiplied together (rotation ignored, as Unity's approximation).</summary>
        public Vector3 lossyScale { get { return parentT != null ? Scale(parentT.lossyScale, localScl) : localScl; } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 up { get { return rotation * Vector3.up; } }

        #region Hierarchy

        /// <summary>Setting it keeps the world position (SetParent(value, true)).</summary>
        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        public Transform root { get { return parentT != null ? parentT.root : this; } }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>The object joins the parent's scene; OnEnable/OnDisable run if its active state changes.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent == (object)parentT)
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasRunning = EngineLoop.IsLive(go) && go.activeInHierarchy;
            SetParentRaw(parent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                if (parent != null)
                {
                    Vector3 s = parent.lossyScale;
                    localScl = new Vector3(Divide(scale.x, s.x), Divide(scale.y, s.y), Divide(scale.z, s.z));
                }
                else
                {
                    localScl = scale;
                }
            }
            if (parent != null && parent.go.sceneData != go.sceneData)
            {
                EngineLoop.MoveToScene(go, parent.go.sceneData);
            }
            bool running = EngineLoop.IsLive(go) && go.activeInHierarchy;
            if (running && !wasRunning)
            {
                EngineLoop.ActivateTree(go);
            }
            else if (!running && wasRunning)
            {
                EngineLoop.DeactivateTree(go);
            }
        }

        internal void SetParentRaw(Transform parent)
        {
            if (parentT != null)
            {
                parentT.children.Remove(this);
            }
            parentT = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
        }

        /// <summary>A direct child by name, or a path of names ("a/b").</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.children)
                {
                    if (child.go.objectName == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        /// <summary>Unity's old name for Find.</summary>
        public Transform FindChild(string n)
        {
            return Find(n);
        }

        /// <summary>
        /// SetAsFirstSibling and SetAsLastSibling do nothing here when the transform has no parent.
        /// In Unity they also move a root object to the start or end of its scene's root objects.
        /// </summary>
        public void SetAsFirstSibling()
        {
            if (parentT != null)
            {
                parentT.children.Remove(this);
                parentT.children.Insert(0, this);
            }
        }

        public void SetAsLastSibling()
        {
            if (parentT != null)
            {
                parentT.children.Remove(this);
                parentT.children.Add(this);
            }
        }

        #endregion

        #region Space conversions

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPos + localRot * Scale(localScl, p);
            return parentT != null ? parentT.TransformPoint(v) : v;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentT != null ? parentT.InverseTransformPoint(p) : p;
            v = Quaternion.Inverse(localRot) * (v - localPos);
            return new Vector3(Divide(v.x, localScl.x), Divide(v.y, localScl.y), Divide(v.z, localScl.z));
        }

        public Vector3 TransformDirection(Vector3 d)
        {
            return rotation * d;
        }

        public Vector3 InverseTransformDirection(Vector3 d)
        {
            return Quaternion.Inverse(rotation) * d;
        }

        private static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static float Divide(float a, float b)
        {
            return b != 0f ? a / b : 0f;
        }

        #endregion
    }

    /// <summary>The transform of a UI object: its size is a plain value.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
