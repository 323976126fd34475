// Stand-in for UnityEngine.SphereCollider: a sphere around center, scaled by the largest axis of the object's scale.
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds LocalBox => new Bounds(center, Vector3.one * (2f * radius));

        Vector3 WorldCenter => transform.TransformPoint(center);

        float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 d = position - WorldCenter;
            float r = WorldRadius;
            return d.sqrMagnitude <= r * r ? position : WorldCenter + d.normalized * r;
        }

        internal override bool RaycastShape(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 oc = ray.origin - WorldCenter;
            float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r;
            distance = 0f; normal = Vector3.zero;
            float disc = b * b - c;
            if (c < 0f || disc < 0f) return false;
            distance = -b - (float)Math.Sqrt(disc);
            if (distance < 0f) return false;
            normal = (ray.GetPoint(distance) - WorldCenter).normalized;
            return true;
        }
    }
}
