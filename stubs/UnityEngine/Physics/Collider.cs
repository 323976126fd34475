// Stand-in for UnityEngine.Collider, the base of the 3D colliders: world bounds, ray and closest-point
// queries against its shape (a box in the collider's local space unless a subclass knows better).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or its nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>World-space axis-aligned bounds of the shape.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox;
                Vector3 c = local.center, e = local.extents;
                var b = new Bounds(transform.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(c + Vector3.Scale(e, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f))));
                return b;
            }
        }

        /// <summary>The shape's box in the collider's local space.</summary>
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.zero);

        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            Bounds local = LocalBox;
            return transform.TransformPoint(local.ClosestPoint(transform.InverseTransformPoint(position)));
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!RaycastShape(ray, out float distance, out Vector3 normal) || distance > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = this };
            return true;
        }

        /// <summary>Where the ray enters the shape; false when it misses or starts inside.</summary>
        internal virtual bool RaycastShape(Ray ray, out float distance, out Vector3 normal)
        {
            // In local space the ray's parameter stays in world units, as the direction is not renormalised.
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Bounds box = LocalBox;
            distance = 0f; normal = Vector3.zero;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1; float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float lo = box.min[i], hi = box.max[i];
                if (Math.Abs(d[i]) < 1E-12f) { if (o[i] < lo || o[i] > hi) return false; continue; }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                float s = -1f;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                tmax = Math.Min(tmax, t2);
            }
            if (axis < 0 || tmin < 0f || tmax < tmin) return false;
            Vector3 n = Vector3.zero;
            n[axis] = sign;
            distance = tmin;
            normal = transform.TransformDirection(n);
            return true;
        }
    }
}
