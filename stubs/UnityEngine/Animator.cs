// Stand-in for UnityEngine's Animator (Unity engine), plain: float parameters and root motion. It plays
// no clips: the host gives the root motion per frame with SetRootMotion. Each frame the
// animator's Update takes that motion (deltas, root position and rotation); then the frame loop sends
// OnAnimatorMove to the object's scripts, or, when none has one and applyRootMotion is on, the
// animator has moved the transform itself.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private Vector3 motionPosition;
        private Quaternion motionRotation = Quaternion.identity;

        public float speed = 1f;

        public bool applyRootMotion = true;

        public Vector3 deltaPosition { get; private set; }

        public Quaternion deltaRotation { get; private set; } = Quaternion.identity;

        public Vector3 rootPosition { get; private set; }

        public Quaternion rootRotation { get; private set; } = Quaternion.identity;

        /// <summary>A stable hash of the name (FNV-1a); the same name always gives the same id.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public float GetFloat(int id)
        {
            float value;
            return floats.TryGetValue(id, out value) ? value : 0f;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public void SetFloat(int id, float value)
        {
            floats[id] = value;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        /// <summary>
        /// Stand-in extra: the root motion of every following frame (as a looping clip would give), in
        /// world space: the move and the turn per frame. None (zero, identity) until set.
        /// </summary>
        public void SetRootMotion(Vector3 deltaPosition, Quaternion deltaRotation)
        {
            motionPosition = deltaPosition;
            motionRotation = deltaRotation;
        }

        /// <summary>
        /// The evaluation, once a frame (a message, run before the frame loop sends OnAnimatorMove): the
        /// root motion scaled by speed, as the playback rate scales a clip's motion.
        /// </summary>
        private void Update()
        {
            deltaPosition = motionPosition * speed;
            deltaRotation = Quaternion.SlerpUnclamped(Quaternion.identity, motionRotation, speed);
            rootPosition = transform.position + deltaPosition;
            rootRotation = transform.rotation * deltaRotation;
            if (applyRootMotion && !HasOnAnimatorMove())
            {
                transform.position = rootPosition;
                transform.rotation = rootRotation;
            }
        }

        private bool HasOnAnimatorMove()
        {
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
            {
                for (System.Type type = script.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    if (type.GetMethod("OnAnimatorMove", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
