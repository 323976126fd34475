/*
 * Checks camera and geometry helpers against values worked out by hand. It covers where
 * SphericalCameraControl places its camera and how it projects the pivot, the size and shape of
 * MeshHelper meshes, and when ColliderHelper reports two rotated box colliders as intersecting.
 */
using DallaVo;
using DallaVo.CameraManagement;
using DallaVo.Helper;
using DallaVo.Maths;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>What the camera and geometry helpers compute: camera placement, procedural meshes, box intersection.</summary>
    public class GeometryTests
    {
        [Fact]
        public void TheSphericalCameraSitsOnItsSphereLookingAtThePivot()
        {
            World.Fresh();
            UnityEngine.Screen.width = 1080;
            UnityEngine.Screen.height = 1920;
            var control = new GameObject("Rig").AddComponent<SphericalCameraControl>();
            Vector3 pivot = new Vector3(0f, 2f, 0f);

            // The camera sits 10 units back from the pivot along the view direction. With (0,-1,1)
            // normalised: (0,2,0) - (0,-0.707,0.707)*10 = (0, 9.07, -7.07).
            control.UpdateCamera(pivot, Normal.FromNonNormalisedVector(new Vector3(0f, -1f, 1f)), 10f, Angle.FromDegrees(40f));

            Vector3 expected = pivot - new Vector3(0f, -1f, 1f).normalized * 10f;
            Assert.True((control.cameraPosition - expected).magnitude < 1e-3f);
            Assert.Equal(40f, control.cameraComponent.fieldOfView, 3);
            // The pivot lies on the view axis, so it projects to the screen centre: half of 1080
            // by 1920.
            Vector3 centre = control.WorldSpaceToScreenSpace(pivot);
            Assert.Equal(540f, centre.x, 1);
            Assert.Equal(960f, centre.y, 1);
        }

        [Fact]
        public void ProceduralMeshesHaveTheirShapeAndSize()
        {
            Mesh cuboid = MeshHelper.GenerateCuboid(new Vector3(2f, 4f, 6f), Vector3.zero, Normal.up);
            Assert.Equal(0, cuboid.triangles.Length % 3);
            Assert.True(cuboid.triangles.Length >= 36);
            // Centred at the origin, the bounds equal the given size. 36 indices are twelve
            // triangles, two for each of six faces.
            Assert.Equal(new Vector3(2f, 4f, 6f), cuboid.bounds.size);

            Mesh sphere = MeshHelper.GenerateSphere(3f, Vector3.zero);
            foreach (Vector3 vertex in sphere.vertices)
            {
                Assert.Equal(3f, vertex.magnitude, 3);
            }

            Mesh cylinder = MeshHelper.GenerateCylinder(5f, 1f, 12, Vector3.zero, Normal.up);
            Assert.Equal(5f, cylinder.bounds.size.y, 3);
            // The test takes 5 as the height along Normal.up and 1 as the radius, so the width
            // across x is 2.
            Assert.Equal(2f, cylinder.bounds.size.x, 2);
        }

        [Fact]
        public void RotatedBoxesIntersectOnlyWhenTheirVolumesMeet()
        {
            World.Fresh();
            BoxCollider a = new GameObject("A").AddComponent<BoxCollider>();
            BoxCollider b = new GameObject("B").AddComponent<BoxCollider>();
            a.size = b.size = new Vector3(2f, 2f, 2f);
            b.transform.rotation = Quaternion.Euler(0f, 45f, 0f);

            // Along the diagonal joining the centres, a reaches √2 ≈ 1.41 (its corner) and the
            // rotated b reaches 1 (its face), 2.41 together. The centres are 2.83 apart at
            // (2,0,2), leaving a gap, and 2.12 apart at (1.5,0,1.5), where they overlap.
            b.transform.position = new Vector3(2f, 0f, 2f);
            Assert.False(ColliderHelper.BoxCollidersIntersect(a, b));

            b.transform.position = new Vector3(1.5f, 0f, 1.5f);
            Assert.True(ColliderHelper.BoxCollidersIntersect(a, b));
        }
    }
}
