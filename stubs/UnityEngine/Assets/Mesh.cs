// Stands in for UnityEngine.Mesh and UnityEngine.MeshFilter: vertex data kept as given, bounds computed
// from the vertices; nothing is uploaded or drawn.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[] tris = new int[0];

        public Mesh() { }

        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
        public int[] triangles
        {
            get { return (int[])tris.Clone(); }
            set
            {
                var t = value ?? new int[0];
                foreach (var i in t)
                    if (i < 0 || i >= verts.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                tris = (int[])t.Clone();
            }
        }
        public Bounds bounds { get; set; }

        public void Clear()
        {
            verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; tris = new int[0];
            bounds = default(Bounds);
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default(Bounds); return; }
            Vector3 min = verts[0], max = verts[0];
            foreach (var v in verts)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
