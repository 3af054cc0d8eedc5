// Stand-in for UnityEngine's physics (Unity engine), plain: box and sphere colliders as world
// axis-aligned boxes (rotation ignored); each frame overlapping pairs raise trigger or collision
// enter/stay/exit messages; Physics.Raycast hits the nearest box. Rigidbodies only hold their
// values (the vehicle stand-in moves the cars); nothing falls or bounces.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The nearest Rigidbody on this object or its parents.</summary>
        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(true); } }

        public Bounds bounds
        {
            get
            {
                Vector3 center, extents;
                GetBox(out center, out extents);
                return new Bounds(center, extents * 2f);
            }
        }

        /// <summary>The world box: center and half size.</summary>
        internal virtual void GetBox(out Vector3 center, out Vector3 extents)
        {
            // Colliders other than box and sphere colliders are a zero-size box at their object's
            // position in this stub, while Unity uses their real shape.
            center = transform.position;
            extents = Vector3.zero;
        }

        internal Vector3 WorldCenter(Vector3 localCenter)
        {
            Vector3 s = transform.lossyScale;
            return transform.position + new Vector3(localCenter.x * s.x, localCenter.y * s.y, localCenter.z * s.z);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void GetBox(out Vector3 worldCenter, out Vector3 extents)
        {
            Vector3 s = transform.lossyScale;
            worldCenter = WorldCenter(center);
            extents = new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), System.Math.Abs(size.z * s.z)) * 0.5f;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override void GetBox(out Vector3 worldCenter, out Vector3 extents)
        {
            Vector3 s = transform.lossyScale;
            float r = System.Math.Abs(radius) * System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
            worldCenter = WorldCenter(center);
            extents = new Vector3(r, r, r);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public float mass = 1f;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
    }

    /// <summary>What OnCollisionEnter/Stay/Exit receives: the other side.</summary>
    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Transform transform { get; internal set; }
        /// <summary>The other side's velocity minus this side's.</summary>
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }

        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        /// <summary>The Rigidbody's transform if the collider has one, else the collider's.</summary>
        public Transform transform
        {
            get
            {
                Rigidbody rb = rigidbody;
                return rb != null ? rb.transform : collider != null ? collider.transform : null;
            }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        private sealed class Contact
        {
            internal Collider a;
            internal Collider b;
            internal bool trigger;
        }

        private static Dictionary<(int, int), Contact> contacts = new Dictionary<(int, int), Contact>();

        /// <summary>The nearest collider box the ray enters within maxDistance whose layer is in the mask (triggers too).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            bool hit = false;
            foreach (Collider c in ActiveColliders())
            {
                float distance;
                // A ray that starts inside a box does not hit it, as in Unity.
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.IntersectRay(ray, out distance) && distance >= 0f && distance <= best)
                {
                    best = distance;
                    hit = true;
                    hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = c };
                }
            }
            return hit;
        }

        /// <summary>Enabled colliders on active objects of loaded scenes.</summary>
        private static List<Collider> ActiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in EngineLoop.objects)
            {
                if (EngineLoop.IsLive(go) && go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        Collider collider = c as Collider;
                        if (collider != null && collider.enabled)
                        {
                            list.Add(collider);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>The object that owns a collider's contacts: its Rigidbody's, else its root.</summary>
        private static GameObject Body(Collider c)
        {
            Rigidbody rb = c.attachedRigidbody;
            return rb != null ? rb.gameObject : c.transform.root.gameObject;
        }

        /// <summary>One physics step: enter for new overlaps, stay for lasting ones, exit for ended ones.</summary>
        internal static void Step()
        {
            List<Collider> colliders = ActiveColliders();
            int count = colliders.Count;
            Vector3[] centers = new Vector3[count];
            Vector3[] extents = new Vector3[count];
            GameObject[] bodies = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                colliders[i].GetBox(out centers[i], out extents[i]);
                bodies[i] = Body(colliders[i]);
            }
            Dictionary<(int, int), Contact> now = new Dictionary<(int, int), Contact>();
            List<KeyValuePair<string, Contact>> events = new List<KeyValuePair<string, Contact>>();
            for (int i = 0; i < count; i++)
            {
                for (int j = i + 1; j < count; j++)
                {
                    // Two colliders under different root objects meet here even when neither has a
                    // Rigidbody. In Unity, trigger and collision messages come only from pairs
                    // where at least one side has a Rigidbody or a CharacterController.
                    if (bodies[i] == bodies[j] || !Overlap(centers[i], extents[i], centers[j], extents[j]))
                    {
                        continue;
                    }
                    Collider a = colliders[i], b = colliders[j];
                    (int, int) key = (System.Math.Min(a.GetInstanceID(), b.GetInstanceID()), System.Math.Max(a.GetInstanceID(), b.GetInstanceID()));
                    Contact contact;
                    bool lasting = contacts.TryGetValue(key, out contact);
                    if (!lasting)
                    {
                        contact = new Contact { a = a, b = b, trigger = a.isTrigger || b.isTrigger };
                    }
                    now[key] = contact;
                    events.Add(new KeyValuePair<string, Contact>(lasting ? "Stay" : "Enter", contact));
                }
            }
            foreach (KeyValuePair<(int, int), Contact> old in contacts)
            {
                if (!now.ContainsKey(old.Key) && old.Value.a && old.Value.b)
                {
                    events.Add(new KeyValuePair<string, Contact>("Exit", old.Value));
                }
            }
            contacts = now;
            foreach (KeyValuePair<string, Contact> e in events)
            {
                Contact c = e.Value;
                string message = (c.trigger ? "OnTrigger" : "OnCollision") + e.Key;
                Notify(c.a, c.b, message, c.trigger);
                Notify(c.b, c.a, message, c.trigger);
            }
        }

        /// <summary>Sends to the collider's object and to its body's object.</summary>
        private static void Notify(Collider self, Collider other, string message, bool trigger)
        {
            if (!self || !other)
            {
                return;
            }
            object arg = trigger ? (object)other : MakeCollision(self, other);
            GameObject body = Body(self);
            EngineLoop.SendToObject(self.gameObject, message, arg);
            // For a collider without a Rigidbody, this stub also sends the message to its root
            // object. Unity sends it only to the collider's own object and, if there is one, to
            // the object of its attached Rigidbody.
            if (body != self.gameObject)
            {
                EngineLoop.SendToObject(body, message, arg);
            }
        }

        private static Collision MakeCollision(Collider self, Collider other)
        {
            Rigidbody mine = self.attachedRigidbody;
            Rigidbody theirs = other.attachedRigidbody;
            Collision collision = new Collision();
            collision.collider = other;
            collision.rigidbody = theirs;
            collision.gameObject = theirs != null ? theirs.gameObject : other.gameObject;
            collision.transform = collision.gameObject.transform;
            collision.relativeVelocity = (theirs != null ? theirs.velocity : Vector3.zero) - (mine != null ? mine.velocity : Vector3.zero);
            return collision;
        }

        private static bool Overlap(Vector3 ca, Vector3 ea, Vector3 cb, Vector3 eb)
        {
            return System.Math.Abs(ca.x - cb.x) < ea.x + eb.x && System.Math.Abs(ca.y - cb.y) < ea.y + eb.y && System.Math.Abs(ca.z - cb.z) < ea.z + eb.z;
        }

        internal static void ResetContacts()
        {
            contacts = new Dictionary<(int, int), Contact>();
        }
    }
}
