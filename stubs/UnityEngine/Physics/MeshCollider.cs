// Stand-in for UnityEngine.MeshCollider: queried as the bounds of its shared mesh (or its MeshFilter's mesh).
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override Bounds LocalBox
        {
            get
            {
                // Unity picks up the MeshFilter's mesh when the collider has none.
                Mesh mesh = sharedMesh;
                if (mesh == null) { MeshFilter filter = GetComponent<MeshFilter>(); if (filter != null) mesh = filter.sharedMesh; }
                return mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
            }
        }
    }
}
