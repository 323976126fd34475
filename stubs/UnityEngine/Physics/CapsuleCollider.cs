// Stand-in for UnityEngine.CapsuleCollider: queried as the box that holds the capsule (radius, height, direction axis).
using System;

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>Axis of the capsule's length: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;

        internal override Bounds LocalBox
        {
            get
            {
                Vector3 size = Vector3.one * (2f * radius);
                size[direction] = Math.Max(height, 2f * radius);
                return new Bounds(center, size);
            }
        }
    }
}
