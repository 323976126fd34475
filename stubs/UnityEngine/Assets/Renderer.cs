// Stands in for UnityEngine.Renderer and the renderer components the game uses (MeshRenderer,
// SkinnedMeshRenderer, TrailRenderer): settings and materials are kept and bounds are computed from
// the mesh and the transform; nothing is drawn.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared;
        [NonSerialized] bool ownMaterial;

        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; } = MotionVectorGenerationMode.Object;


        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && shared != null)
                {
                    shared = new Material(shared) { name = shared.name + " (Instance)" };
                    ownMaterial = true;
                }
                return shared;
            }
            set { shared = value; ownMaterial = true; }
        }

        /// <summary>The mesh whose bounds this renderer draws, in local space; null when it has none.</summary>
        internal virtual Mesh RenderedMesh { get { return null; } }

        /// <summary>World-space box around the rendered mesh, or an empty box at the position without one.</summary>
        public Bounds bounds
        {
            get
            {
                var mesh = RenderedMesh;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                var lb = mesh.bounds;
                Vector3 mn = lb.center - lb.size * 0.5f, mx = lb.center + lb.size * 0.5f;
                var b = new Bounds(transform.TransformPoint(mn), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh RenderedMesh
        {
            get { var f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        internal override Mesh RenderedMesh { get { return sharedMesh; } }
    }

    public sealed class TrailRenderer : Renderer { }
}
