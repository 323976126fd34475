/*
 * Tests whether two box colliders overlap by expressing each box's corners in the other collider's
 * local space, so the rotation and scale of both transforms are taken into account. A cheap
 * world-axis bounds test runs first. Then one box's corners and six of its edges are checked
 * against the other box, treated as an axis-aligned box in its own local space. The check then
 * runs again with the roles swapped. The corner array uses a fixed index layout that the edge
 * table depends on.
 */
using UnityEngine;

namespace DallaVo
{
    public static class ColliderHelper
    {
        public static Vector3[] GetBoxColliderWorldCorners(BoxCollider boxCollider)
        {
            var transform = boxCollider.transform;
            // Indices 0 to 3 lie on the +z face and 4 to 7 on the -z face, each face in the order
            // (+x,+y), (-x,+y), (-x,-y), (+x,-y). Corners 0 and 6 are therefore diagonally
            // opposite.
            var corners = new Vector3[8];

            var center = boxCollider.center;
            // Half the size in local units. For example, size (2,4,6) gives (1,2,3), so corner 0
            // is center + (1,2,3) before the transform is applied.
            var boundsCorner = boxCollider.size * 0.5f;

            corners[0] = transform.TransformPoint(center + boundsCorner);
            corners[1] = transform.TransformPoint(center + new Vector3(-boundsCorner.x, boundsCorner.y, boundsCorner.z));
            corners[2] = transform.TransformPoint(center + new Vector3(-boundsCorner.x, -boundsCorner.y, boundsCorner.z));
            corners[3] = transform.TransformPoint(center + new Vector3(boundsCorner.x, -boundsCorner.y, boundsCorner.z));

            corners[4] = transform.TransformPoint(center + new Vector3(boundsCorner.x, boundsCorner.y, -boundsCorner.z));
            corners[5] = transform.TransformPoint(center + new Vector3(-boundsCorner.x, boundsCorner.y, -boundsCorner.z));
            corners[6] = transform.TransformPoint(center - boundsCorner);
            corners[7] = transform.TransformPoint(center + new Vector3(boundsCorner.x, -boundsCorner.y, -boundsCorner.z));

            return corners;
        }

        public static Vector3[] GetBoxColliderRelativeCorners(BoxCollider boxCollider, Transform relativeTransform)
        {
            var corners = GetBoxColliderWorldCorners(boxCollider);

            // Overwrites the world corners in place with points in relativeTransform's local
            // space, where that transform's own collider is an axis-aligned box.
            for (int i = 0; i < 8; i++)
                corners[i] = relativeTransform.InverseTransformPoint(corners[i]);

            return corners;
        }

        /// <summary>
        /// Pairs a ray with the length of the edge it was built from, so a hit counts only if it
        /// lies on the edge and not further along the infinite ray.
        /// </summary>
        class EdgeRay
        {
            public readonly Ray Ray;
            public readonly float Distance;

            public EdgeRay(Ray edgeRay, float edgeLength)
            {
                Ray = edgeRay;
                Distance = edgeLength;
            }

            public EdgeRay(Vector3[] cornerList, int startVertex, int endVertex)
            {
                var direction = cornerList[endVertex] - cornerList[startVertex];
                Ray = new Ray(cornerList[startVertex], direction);
                Distance = direction.magnitude;
            }
        }

        static EdgeRay[] GetBoxColliderRays(Vector3[] corners)
        {
            // Covers only six of the twelve box edges: the three leaving corner 0 (to 1, 4 and 3)
            // and the three leaving the opposite corner 6 (to 2, 7 and 5).
            return new[]
            {
                new EdgeRay(corners, 0, 1),
                new EdgeRay(corners, 0, 4),
                new EdgeRay(corners, 0, 3),
                new EdgeRay(corners, 6, 2),
                new EdgeRay(corners, 6, 7),
                new EdgeRay(corners, 6, 5),
            };
        }

        static bool CheckBoundsIntersection(Bounds bounds, Vector3[] corners)
        {
            // First see if any points are completely inside the box
            foreach (var thisCorner in corners)
            {
                if (bounds.Contains(thisCorner) == true)
                    return true;
            }

            // Then see if any ray strafes the box
            foreach (var thisRay in GetBoxColliderRays(corners))
            {
                // Intersections occur when the ray along the target is less than (or equal to) the full length of the target
                float outRayLength;
                // Ray normalises its direction, so the reported entry distance is in the same
                // units as Distance. With an edge length of 2, a hit at 1.5 counts and a hit at
                // 2.5 does not.
                if (bounds.IntersectRay(thisRay.Ray, out outRayLength) && outRayLength <= thisRay.Distance)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool BoxCollidersIntersect(BoxCollider boxCollider, BoxCollider otherBoxCollider)
        {
            // Broad phase on world-space axis-aligned bounds. If those do not overlap the boxes
            // cannot either, so the detailed checks are skipped.
            if (boxCollider.bounds.Intersects(otherBoxCollider.bounds))
            {
                // Built from the collider's local center and size, which is why the other box's
                // corners are first converted into this collider's transform space.
                var bounds = new Bounds(boxCollider.center, boxCollider.size);
                var relativeCorners = GetBoxColliderRelativeCorners(otherBoxCollider, boxCollider.transform);

                if (CheckBoundsIntersection(bounds, relativeCorners))
                    return true;

                // Repeats the test with the roles swapped. This catches overlaps where none of the
                // first box's corners and none of its tested edges reach inside the other box.
                bounds = new Bounds(otherBoxCollider.center, otherBoxCollider.size);
                relativeCorners = GetBoxColliderRelativeCorners(boxCollider, otherBoxCollider.transform);

                if (CheckBoundsIntersection(bounds, relativeCorners))
                    return true;
            }

            return false;
        }
    }
}
