// Stand-in for UnityEngine.BoxCollider: a box of the given size around center, in local space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBox => new Bounds(center, size);
    }
}
