/*
 * Shows a projection volume as a mesh on this object's MeshFilter and MeshRenderer. Start builds
 * one mesh for the chosen ProjectionType with unit dimensions, assigns it as the shared mesh, then
 * calls Refresh. Refresh sizes that mesh only through the transform's local scale and turns off
 * the renderer's probes, shadows and motion vectors. SetOrthographicSize and SetPerspectiveFov
 * store the new value and call Refresh only when it differs; the mesh is generated once in Start,
 * so later changes alter only the scale and renderer settings.
 */
using DallaVo.Helper;
using DallaVo.Maths;
using DallaVo.UnityWrapper;
using UnityEngine;
using UnityEngine.Rendering;

namespace DallaVo.Rendering.Projector
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class MeshProjector : BaseNotificationBehaviour
    {
        /// <summary>
        /// The two orthographic shapes and the two perspective shapes each share one scaling rule
        /// in Refresh.
        /// </summary>
        public enum ProjectionType
        {
            OrthographicCuboid,
            OrthographicCylinder,
            PerspectiveFrustum,
            PerspectiveCone
        }

        [SerializeField]
        private ProjectionType projectionType = ProjectionType.PerspectiveFrustum;
        /// <summary>
        /// Segment count for the round shapes, the cylinder and the cone.
        /// </summary>
        [SerializeField]
        [Range(8, 64)]
        private int numCircleSegments = 16;
        [SerializeField]
        private Material material;
        [SerializeField]
        private float height = 10f;
        [SerializeField]
        [Range(5f, 90f)]
        private float perspectiveFov = 60f;
        [SerializeField]
        private float orthographicSize = 0.5f;

        /// <summary>
        /// Looked up lazily and cached; the null check also re-fetches when the cached component
        /// was destroyed, because a destroyed Unity object compares equal to null. RequireComponent
        /// keeps both components present.
        /// </summary>
        private MeshFilter meshFilter
        {
            get
            {
                if (internalMeshFilter == null)
                {
                    internalMeshFilter = GetComponent<MeshFilter>();
                }
                return internalMeshFilter;
            }
        }

        private MeshRenderer meshRenderer
        {
            get
            {
                if (internalMeshRenderer == null)
                {
                    internalMeshRenderer = GetComponent<MeshRenderer>();
                }
                return internalMeshRenderer;
            }
        }

        private MeshFilter internalMeshFilter;
        private MeshRenderer internalMeshRenderer;

        /// <summary>
        /// Recomputes local scale from the serialized settings and reapplies the renderer flags; it
        /// is called from Start and from the two setters.
        /// </summary>
        private void Refresh()
        {
            switch (this.projectionType)
            {
                case ProjectionType.OrthographicCuboid:
                case ProjectionType.OrthographicCylinder:
                {
                    // The cross-section spans twice the size, e.g. orthographicSize 0.5 and height
                    // 10 give a scale of (1, 1, 10).
                    float num = this.orthographicSize * 2f;
                    base.transform.localScale = new Vector3(num, num, this.height);
                    break;
                }
                case ProjectionType.PerspectiveFrustum:
                case ProjectionType.PerspectiveCone:
                {
                    // Both x and y use the sine of the full fov, e.g. fov 60° gives sin ≈ 0.866,
                    // so height 10 gives a scale of about (8.66, 8.66, 10).
                    Angle angle = Angle.FromDegrees(this.perspectiveFov);
                    float x = angle.Sin();
                    float y = angle.Sin();
                    base.transform.localScale = new Vector3(this.height * x, this.height * y, this.height);
                    break;
                }
                default:
                    // Reached only for values outside the four enum members, such as an invalid
                    // integer in serialized data.
                    throw new System.ArgumentOutOfRangeException("Unexpected projectionType=" + this.projectionType);
            }
            // Probes, shadows and motion vectors are all disabled, and the material is reassigned
            // on every refresh.
            this.meshRenderer.lightProbeUsage = LightProbeUsage.Off;
            this.meshRenderer.material = this.material;
            this.meshRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
            this.meshRenderer.receiveShadows = false;
            this.meshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
            this.meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
        }
        
        /// <summary>
        /// Fills the given mesh with the shape for the current projectionType, oriented along
        /// Normal.forward; the final size comes from Refresh.
        /// </summary>
        private void GenerateMesh(Mesh mesh)
        {
            Normal forward = Normal.forward;
            ProjectionType projectionType = this.projectionType;
            switch (projectionType)
            {
                case ProjectionType.OrthographicCuboid:
                {
                    float z = 0.5f;
                    // Shifts the unit cuboid half a unit along forward.
                    Vector3 scaleOffset = forward * z;
                    Vector3 scale = new Vector3(1f, 1f, 1f);
                    MeshHelper.GenerateCuboid(mesh, scale, scaleOffset, forward, "Projector Orthographic Cuboid");
                    break;
                }
                case ProjectionType.OrthographicCylinder:
                    MeshHelper.GenerateCylinder(mesh, 1f, 0.5f, this.numCircleSegments, Vector3.zero, forward, "Projector Orthographic Cylinder");
                    break;
                case ProjectionType.PerspectiveFrustum:
                    {
                        Angle fov = Angle.FromDegrees(this.perspectiveFov);
                        MeshHelper.GenerateFrustum(mesh, 0f, 1f, fov, Vector3.zero, forward, "Projector Perspective Frustum");
                        break;
                    }
                case ProjectionType.PerspectiveCone:
                {
                    float radius = 1f;
                    float num2 = 0f;
                    // The cone is built with a radius of 1 and depth 1, matching the unit sizes of
                    // the other shapes.
                    MeshHelper.GenerateCone(mesh, 0f, num2, 1f, radius, this.numCircleSegments, Vector3.zero, forward, "Projector Perspective Cone");
                    break;
                }
                default:
                    throw new System.ArgumentOutOfRangeException("projectionType", "Unexpected projectionType=" + this.projectionType);
            }
        }

        public void SetOrthographicSize(float size)
        {
            // Exact float comparison, so only a changed value triggers a refresh.
            if (orthographicSize != size)
            {
                orthographicSize = size;
                Refresh();
            }
        }

        public void SetPerspectiveFov(Angle fov)
        {
            // The fov is stored in degrees, so the stored value is turned into an Angle to compare
            // and the new Angle is turned back into degrees to store.
            if (Angle.FromDegrees(perspectiveFov) != fov)
            {
                perspectiveFov = fov.ToDegrees();
                Refresh();
            }
        }

        /// <summary>
        /// The mesh has to exist and be assigned before Refresh scales the transform and sets up
        /// the renderer.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            Mesh mesh = new Mesh();
            GenerateMesh(mesh);
            meshFilter.sharedMesh = mesh;
            Refresh();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
