// Stand-in for UnityEngine.Physics: ray and sphere queries over the enabled colliders of active objects, and
// the fixed step (Simulate) that moves Rigidbodies by their velocity and sends OnCollisionEnter/OnTriggerEnter
// once for each pair of colliders that newly overlap (by their bounds). Overlapping bodies are not pushed apart.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static readonly HashSet<(int, int)> touching = new HashSet<(int, int)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static Physics()
        {
            Engine.Resetting += () => { touching.Clear(); gravity = new Vector3(0f, -9.81f, 0f); };
        }

        static List<Collider> Colliders(int layerMask)
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0) list.Add(c);
            return list;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        /// <summary>The nearest collider the ray enters within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        /// <summary>Every collider the ray enters within maxDistance, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
                if (c.Raycast(ray, out RaycastHit hit, maxDistance)) hits.Add(hit);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>Every collider touching or inside the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            // A capsule or mesh collider is tested through its ClosestPoint, which in these stubs
            // uses the box that holds the shape. So this can match a sphere that Unity's test
            // against the real shape would miss.
            var found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
                if ((c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) found.Add(c);
            return found.ToArray();
        }

        /// <summary>One fixed step: integrates velocities, then reports colliders that newly meet.</summary>
        public static void Simulate(float step)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.isKinematic) continue;
                if (body.useGravity) body.velocity += gravity * step;
                body.transform.position += body.velocity * step;
            }

            List<Collider> all = Colliders(AllLayers);
            var bounds = new Bounds[all.Count];
            for (int i = 0; i < all.Count; i++) bounds[i] = all[i].bounds;
            var now = new HashSet<(int, int)>();
            var entered = new List<(Collider, Collider, Bounds, Bounds)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == rb) continue; // same body, or neither has one
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool moving = (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
                    if (!trigger && !moving) continue;
                    if (!bounds[i].Intersects(bounds[j])) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a.GetInstanceID(), b.GetInstanceID()) : (b.GetInstanceID(), a.GetInstanceID());
                    now.Add(key);
                    if (!touching.Contains(key)) entered.Add((a, b, bounds[i], bounds[j]));
                }
            // Only Enter messages are sent here. Unity also sends OnCollisionStay,
            // OnCollisionExit, OnTriggerStay and OnTriggerExit, which this stub never sends. A
            // pair that separates simply drops out of touching.
            touching.Clear();
            touching.UnionWith(now);

            foreach (var (a, b, ba, bb) in entered)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, "OnTriggerEnter", b);
                    Send(b, "OnTriggerEnter", a);
                    continue;
                }
                // Unity reports the real contact points. Here there is one contact, at the centre
                // of the box where the two world bounds overlap, with its normal along the axis of
                // least overlap.
                Vector3 lo = Vector3.Max(ba.min, bb.min), hi = Vector3.Min(ba.max, bb.max);
                Vector3 point = (lo + hi) * 0.5f, normal = ContactNormal(ba, bb, hi - lo);
                Vector3 va = Velocity(a), vb = Velocity(b);
                Send(a, "OnCollisionEnter", MakeCollision(a, b, point, normal, vb - va));
                Send(b, "OnCollisionEnter", MakeCollision(b, a, point, -normal, va - vb));
            }
        }

        static Vector3 Velocity(Collider c)
        {
            Rigidbody body = c.attachedRigidbody;
            return body != null ? body.velocity : Vector3.zero;
        }

        /// <summary>Along the axis of least overlap, pointing from the other collider to this one.</summary>
        static Vector3 ContactNormal(Bounds self, Bounds other, Vector3 overlap)
        {
            int axis = overlap.x <= overlap.y && overlap.x <= overlap.z ? 0 : overlap.y <= overlap.z ? 1 : 2;
            Vector3 n = Vector3.zero;
            n[axis] = self.center[axis] >= other.center[axis] ? 1f : -1f;
            return n;
        }

        static Collision MakeCollision(Collider self, Collider other, Vector3 point, Vector3 normal, Vector3 relativeVelocity)
        {
            var contact = new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other };
            return new Collision { collider = other, relativeVelocity = relativeVelocity, contacts = new[] { contact } };
        }

        /// <summary>Sends the message to every script on the collider's object and on its body's object, enabled or not, as Unity does.</summary>
        static void Send(Collider self, string message, object arg)
        {
            if (self == null) return;
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (GameObject go in targets)
                foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
                    if (script != null) Messages.Call(script, message, arg);
        }
    }
}
