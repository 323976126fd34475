/*
 * Builds simple meshes in code: boxes, capped cones and their cylinder and frustum presets, tori
 * and spheres. Each shape is laid out in local space along the up axis. The private Transform
 * overloads then add origin to positions and rotate positions and normals onto the requested axis.
 * Normals are only rotated, since they are directions. Every shape has one variant that refills a
 * caller's Mesh and one that allocates a new Mesh and delegates to it.
 */
using DallaVo.Maths;
using UnityEngine;

namespace DallaVo.Helper
{
    public static class MeshHelper
    {
        /// <summary>
        /// Shapes are built along this axis, and Transform rotates from it to the caller's axis, so
        /// passing Normal.up leaves the geometry unrotated.
        /// </summary>
        public static readonly Normal defaultGenerationAxis = Normal.up;

        /// <summary>
        /// Translation only: returns a new array with origin added to each vector and leaves the
        /// input untouched; only the sphere uses it.
        /// </summary>
        private static Vector3[] Transform(Vector3[] vectors, Vector3 origin)
        {
            int numVectors = vectors.Length;
            Vector3[] resultVectors = new Vector3[numVectors];

            for (var vertexIndex = 0; vertexIndex < numVectors; vertexIndex++)
            {
                Vector3 transformedVertex = origin + vectors[vertexIndex];
                resultVectors[vertexIndex] = transformedVertex;
            }

            return resultVectors;
        }

        /// <summary>
        /// Rotation only, for normals: a direction must turn with the shape, but adding the origin
        /// offset to it would bend the lighting.
        /// </summary>
        private static Vector3[] Transform(Vector3[] vectors, Normal generationAxis)
        {
            int numVectors = vectors.Length;
            Vector3[] resultVectors = new Vector3[numVectors];
            Quaternion rotation = Quaternion.FromToRotation(defaultGenerationAxis, generationAxis);

            for (var vertexIndex = 0; vertexIndex < numVectors; vertexIndex++)
            {
                Vector3 transformedVertex = rotation * vectors[vertexIndex];
                resultVectors[vertexIndex] = transformedVertex;
            }

            return resultVectors;
        }

        /// <summary>
        /// Rotates about the local origin first and adds origin afterwards, so the shape turns in
        /// place; adding first would swing it around the world origin.
        /// </summary>
        private static Vector3[] Transform(Vector3[] vectors, Vector3 origin, Normal generationAxis)
        {
            int numVectors = vectors.Length;
            Vector3[] resultVectors = new Vector3[numVectors];
            Quaternion rotation = Quaternion.FromToRotation(defaultGenerationAxis, generationAxis);

            for (var vertexIndex = 0; vertexIndex < numVectors; vertexIndex++)
            {
                Vector3 transformedVertex = origin + (rotation * vectors[vertexIndex]);
                resultVectors[vertexIndex] = transformedVertex;
            }

            return resultVectors;
        }

        /// <summary>
        /// Centred box with 24 vertices, four per face, so each face keeps its own flat normal and
        /// a full UV square instead of sharing corners. For size (2, 4, 6) the corners run from
        /// (-1, -2, -3) to (1, 2, 3) before origin is added.
        /// </summary>
        public static void GenerateCuboid(Mesh mesh, Vector3 size, Vector3 origin, Normal generationAxis, string name = "Cube")
        {
            var min = size * -0.5f;
            var max = size * 0.5f;

            // a..d are the bottom corners (min y), and e..h are the top corners directly above
            // them, in the same order.
            var a = new Vector3(min.x, min.y, max.z);
            var b = new Vector3(max.x, min.y, max.z);
            var c = new Vector3(max.x, min.y, min.z);
            var d = new Vector3(min.x, min.y, min.z);
            var e = new Vector3(min.x, max.y, max.z);
            var f = new Vector3(max.x, max.y, max.z);
            var g = new Vector3(max.x, max.y, min.z);
            var h = new Vector3(min.x, max.y, min.z);

            // Faces come in the order bottom, left, forward, back, right, top; the normals array
            // must follow the same order index for index.
            var vertices = new[]
            {
                a, b, c, d, h,
                e, a, d, e, f,
                b, a, g, h, d,
                c, f, g, c, b,
                h, g, f, e
            };

            var up = Vector3.up;
            var down = Vector3.down;
            var forward = Vector3.forward;
            var back = Vector3.back;
            var left = Vector3.left;
            var right = Vector3.right;

            var normals = new[]
            {
                down, down, down, down, left,
                left, left, left, forward, forward,
                forward, forward, back, back, back,
                back, right, right, right, right,
                up, up, up, up
            };

            var aa = new Vector2(0f, 0f);
            var bb = new Vector2(1f, 0f);
            var cc = new Vector2(0f, 1f);
            var dd = new Vector2(1f, 1f);

            // Each face maps its four vertices to (1,1), (0,1), (0,0), (1,0) in turn, so every
            // face shows one whole copy of the texture.
            var uv = new[]
            {
                dd, cc, aa, bb,
                dd, cc, aa, bb,
                dd, cc, aa, bb,
                dd, cc, aa, bb,
                dd, cc, aa, bb,
                dd, cc, aa, bb
            };

            // Face k uses vertices 4k..4k+3 as two triangles, (4k+3, 4k+1, 4k) and (4k+3, 4k+2,
            // 4k+1); for the top face that is 23,21,20 and 23,22,21. The winding sets which side
            // Unity treats as the front.
            var triangles = new[]
            {
                3, 1, 0,
                3, 2, 1,
                7, 5, 4,
                7, 6, 5,
                11, 9, 8,
                11, 10, 9,
                15, 13, 12,
                15, 14, 13,
                19, 17, 16,
                19, 18, 17,
                23, 21, 20,
                23, 22, 21
            };

            // Clear runs first so triangles left from an earlier, larger shape cannot index past
            // the new vertex array; for the same reason, vertices are set before triangles.
            mesh.Clear();
            mesh.name = name;
            mesh.vertices = Transform(vertices, origin, generationAxis);
            mesh.normals = Transform(normals, generationAxis);
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
        }

        public static Mesh GenerateCuboid(Vector3 size, Vector3 origin, Normal generationAxis, string name = "Cube")
        {
            var mesh = new Mesh();
            GenerateCuboid(mesh, size, origin, generationAxis, name);
            return mesh;
        }

        /// <summary>
        /// Builds a capped cone along local y from height near to far, with one radius at each end.
        /// Caps and sides get separate vertices, so the caps keep flat normals. For numSides 4 the
        /// layout is: near centre 0 with ring 1..4, far centre 5 with ring 6..9, side pairs 10..17
        /// and a closing pair 18..19, which is 4 × numSides + 4 vertices.
        /// </summary>
        public static void GenerateCone(Mesh mesh, float near, float nearRadius, float far, float farRadius, int numSides, Vector3 origin, Normal generationAxis, string name = "Cone")
        {
            int nbFaces = numSides;

            // Near index
            int nbCirclePoints = numSides + 1;

            // Far index
            int nbCirclePointsTotal = nbCirclePoints + nbCirclePoints;

            // Near segment index
            int nbCircleSidePoints = nbFaces * 1 * 2;

            // Sides meet at a ring of vertices and +2 is for the other 2 cap vertices
            int totalCount = nbCirclePointsTotal + nbCircleSidePoints + 2;

            var vertices = new Vector3[totalCount];

            int vertIndex = 0;
            float _2pi = Mathf.PI * 2;

            //Near cap verts
            vertices[vertIndex++] = new Vector3(0.0f, near, 0.0f);
            // Ring step i sits at i/numSides of a full turn, and step numSides lands back on angle
            // 0, so the ring covers every corner exactly once.
            for (; vertIndex <= numSides; vertIndex++)
            {
                float arcSegment = ((float) vertIndex / numSides) * _2pi;
                vertices[vertIndex] = new Vector3(Mathf.Cos(arcSegment) * nearRadius, near, Mathf.Sin(arcSegment) * nearRadius);
            }

            //Far cap verts
            vertices[vertIndex++] = new Vector3(0.0f, far, 0.0f);
            // Subtracting numSides + 1 gives the far ring the same angles as the near ring,
            // keeping the two rings aligned.
            for (; vertIndex <= numSides * 2 + 1; vertIndex++)
            {
                float arcSegment = ((float) (vertIndex - numSides - 1) / (float) numSides) * _2pi;
                vertices[vertIndex] = new Vector3(Mathf.Cos(arcSegment) * farRadius, far, Mathf.Sin(arcSegment) * farRadius);
            }

            //Generate quad strips for the sides of the cone
            for (int i = 0; vertIndex <= vertices.Length - 4; i++)
            {
                // Each pass writes one pair at the same angle: the far vertex at an even offset,
                // the near vertex at the next index.
                float arcSegment = ((float) i / numSides) * _2pi;
                vertices[vertIndex] = new Vector3(Mathf.Cos(arcSegment) * farRadius, far, Mathf.Sin(arcSegment) * farRadius);
                vertices[vertIndex + 1] = new Vector3(Mathf.Cos(arcSegment) * nearRadius, near, Mathf.Sin(arcSegment) * nearRadius);
                vertIndex += 2;
            }

            // Closes the strip by copying the angle-0 pair into the last two slots; the copy later
            // gets u = 1 instead of 0, so the texture does not run back across the seam.
            vertices[vertIndex] = vertices[numSides * 2 + 2];
            vertices[vertIndex + 1] = vertices[numSides * 2 + 3];

            var normals = new Vector3[vertices.Length];
            vertIndex = 0;

            //Near cap normals 
            for (; vertIndex <= numSides; vertIndex++)
                normals[vertIndex] = Vector3.down;

            //Far cap normals
            for (; vertIndex <= numSides * 2 + 1; vertIndex++)
                normals[vertIndex] = Vector3.up;

            // Generate quad strip normals for the sides of the cone
            for (int normalIndex = 0; vertIndex <= vertices.Length - 4; normalIndex++)
            {
                // Side normals point straight out from the axis as (cos, 0, sin) of the segment
                // angle, and both vertices of a pair share one normal whatever the two radii are.
                float arcSegment = ((float) normalIndex / numSides) * _2pi;
                float ns = Mathf.Cos(arcSegment);
                float nc = Mathf.Sin(arcSegment);
                normals[vertIndex] = new Vector3(ns, 0, nc);
                normals[vertIndex + 1] = normals[vertIndex];
                vertIndex += 2;
            }

            normals[vertIndex] = normals[numSides * 2 + 2];
            normals[vertIndex + 1] = normals[numSides * 2 + 3];

            var uvs = new Vector2[vertices.Length];
            int uvIndex = 0;

            //Near cap UVs
            uvs[uvIndex++] = new Vector2(0.5f, 0.5f);
            // Cap UVs place the ring on a circle of radius 0.5 around (0.5, 0.5), with the centre
            // vertex in the middle of the texture.
            for (; uvIndex <= numSides; uvIndex++)
            {
                float arcSegment = ((float) uvIndex / numSides) * _2pi;
                uvs[uvIndex] = new Vector2((Mathf.Cos(arcSegment) * 0.5f) + 0.5f, (Mathf.Sin(arcSegment) * 0.5f) + 0.5f);
            }

            //Far cap UVs
            uvs[uvIndex++] = new Vector2(0.5f, 0.5f);	
            for (; uvIndex <= numSides * 2 + 1; uvIndex++)
            {
                float arcSegment = ((float) uvIndex / numSides) * _2pi;
                uvs[uvIndex] = new Vector2((Mathf.Cos(arcSegment) * 0.5f) + 0.5f, (Mathf.Sin(arcSegment) * 0.5f) + 0.5f);
            }

            // Generate UVs for the sides of the cone.
            for (int sideIndex = 0; uvIndex <= uvs.Length - 4; sideIndex++)
            {
                // The far vertex gets v = 1 and the near vertex v = 0, while u steps by 1/numSides
                // per pair; with 4 sides u is 0, 0.25, 0.5, 0.75, and the closing pair gets 1.
                float t = (float) sideIndex / numSides;
                uvs[uvIndex] = new Vector3(t, 1);
                uvs[uvIndex + 1] = new Vector3(t, 0);
                uvIndex += 2;
            }

            uvs[uvIndex] = new Vector2(1.0f, 1.0f);
            uvs[uvIndex + 1] = new Vector2(1.0f, 0.0f);

            int nbTriangles = nbFaces + nbFaces + nbCircleSidePoints;
            var triangles = new int[nbTriangles * 3 + 3];
            int triangleIndex = 0;
            vertIndex = 0;

            // The near cap fans around centre 0 as (0, i+1, i+2), and the triangle after the loop
            // closes the circle; with 4 sides this gives (0,1,2), (0,2,3), (0,3,4), (0,4,1).
            while (vertIndex < nbFaces - 1)
            {
                triangles[triangleIndex + 0] = 0;
                triangles[triangleIndex + 1] = vertIndex + 1;
                triangles[triangleIndex + 2] = vertIndex + 2;
                vertIndex++;
                triangleIndex += 3;
            }

            //Add final triangle connecting to index 1
            triangles[triangleIndex + 0] = 0;
            triangles[triangleIndex + 1] = vertIndex + 1;
            triangles[triangleIndex + 2] = 1;
            vertIndex++;
            triangleIndex += 3;

            // The far fan lists its ring indices in the opposite order to the near fan, so this
            // cap faces the other way.
            while (vertIndex < nbFaces * 2)
            {
                triangles[triangleIndex + 0] = vertIndex + 2;
                triangles[triangleIndex + 1] = vertIndex + 1;
                triangles[triangleIndex + 2] = nbCirclePoints;
                vertIndex++;
                triangleIndex += 3;
            }

            //Add final triangle connecting to index first index of sides
            triangles[triangleIndex + 0] = nbCirclePoints + 1;
            triangles[triangleIndex + 1] = vertIndex + 1;
            triangles[triangleIndex + 2] = nbCirclePoints;
            vertIndex++;
            triangleIndex += 3;
            // Moves to 2 × numSides + 2, the first side pair, where the side loop expects to
            // start.
            vertIndex++;

            // Generate triangles for sides
            while (vertIndex <= nbTriangles) 
            {
                // With s = vertIndex, the quad is far s, near s+1, next far s+2 and next near s+3,
                // split into (s+2, s+1, s) and (s+2, s+3, s+1). For 4 sides the first quad is
                // (12,11,10) and (12,13,11); the last quad uses the closing pair.
                triangles[triangleIndex + 0] = vertIndex + 2;
                triangles[triangleIndex + 1] = vertIndex + 1;
                triangles[triangleIndex + 2] = vertIndex + 0;
                vertIndex++;
                triangleIndex += 3;

                triangles[triangleIndex + 0] = vertIndex + 1;
                triangles[triangleIndex + 1] = vertIndex + 2;
                triangles[triangleIndex + 2] = vertIndex + 0;
                vertIndex++;
                triangleIndex += 3;
            }

            mesh.Clear();
            mesh.name = name;
            mesh.vertices = Transform(vertices, origin, generationAxis);
            mesh.normals = Transform(normals, generationAxis);
            mesh.uv = uvs;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
        }

        /// <summary>
        /// Both radii are the distance times fov.Sin(), so the two rings lie on one cone whose tip
        /// is at local height 0; if fov.Sin() is 0.5, near 2 and far 10 give radii 1 and 5.
        /// </summary>
        public static void GenerateCone(Mesh mesh, float near, float far, Angle fov, int numSides, Vector3 origin, Normal generationAxis, string name = "Cylinder")
        {
            var sinFov = fov.Sin();
            float nearRadius = near * sinFov;
            float farRadius = far * sinFov;
            GenerateCone(mesh, near, nearRadius, far, farRadius, numSides, origin, generationAxis, name);
        }

        public static Mesh GenerateCone(float near, float nearRadius, float far, float farRadius, int numSides, Vector3 origin, Normal generationAxis, string name = "Cone")
        {
            var mesh = new Mesh();
            GenerateCone(mesh, near, nearRadius, far, farRadius, numSides, origin, generationAxis, name);
            return mesh;
        }

        public static Mesh GenerateCone(float near, float far, Angle fov, int numSides, Vector3 origin, Normal generationAxis, string name = "Cylinder")
        {
            var mesh = new Mesh();
            GenerateCone(mesh, near, far, fov, numSides, origin, generationAxis, name);
            return mesh;
        }

        /// <summary>
        /// A cone with equal end radii from height 0 to height, so the cylinder starts at origin
        /// and extends along the axis rather than being centred on it.
        /// </summary>
        public static void GenerateCylinder(Mesh mesh, float height, float radius, int nbSides, Vector3 origin, Normal generationAxis, string name = "Cylinder")
        {
            GenerateCone(mesh, 0f, radius, height, radius, nbSides, origin, generationAxis, name);
        }

        /// <summary>
        /// Four sides give a square cross-section whose ring vertices fall at 90, 180, 270 and 360
        /// degrees, so its corners lie on the local x and z axes.
        /// </summary>
        public static void GenerateFrustum(Mesh mesh, float near, float far, Angle fov, Vector3 origin, Normal generationAxis, string name = "Frustum")
        {
            GenerateCone(mesh, near, far, fov, 4, origin, generationAxis, name);
        }

        public static Mesh GenerateCylinder(float height, float radius, int nbSides, Vector3 origin, Normal generationAxis, string name = "Cylinder")
        {
            return GenerateCone(0f, radius, height, radius, nbSides, origin, generationAxis, name);
        }

        public static Mesh GenerateFrustum(float near, float far, Angle fov, Vector3 origin, Normal generationAxis, string name = "Frustum")
        {
            return GenerateCone(near, far, fov, 4, origin, generationAxis, name);
        }

        /// <summary>
        /// Fixed-size torus in the local xz plane with ring radius 1 and tube radius 0.3 (outer
        /// extent 1.3). It has 24 ring steps and 18 tube steps, laid out as a 25 × 19 grid of 475
        /// vertices at index u + v × 19. The last row and column repeat the first positions so the
        /// UVs can reach 1 at the seams.
        /// </summary>
        public static void GenerateTorus(Mesh mesh, Vector3 origin, Normal generationAxis, string name = "Torus")
        {
            const float rSmall = 0.3f;
            const float rBig = 1;
            const int numBigSide = 24;
            const int numSmallSide = 18;

            var vertices = new Vector3[(numBigSide + 1) * (numSmallSide + 1)];
            float segment360 = 2 * Mathf.PI;

            for (int v = 0; v <= numBigSide; v++)
            {
                float v1 = ((v == numBigSide) ? 0 : v) / (float) numBigSide;
                float phi = v1 * segment360;
                var bigCircle = new Vector3(Mathf.Cos(phi) * rBig, 0, Mathf.Sin(phi) * rBig);

                for (int u = 0; u <= numSmallSide; u++)
                {
                    float u1 = ((u == numSmallSide) ? 0 : u) / (float) numSmallSide;
                    float theta = u1 * segment360;
                    // Rotating by -phi about up turns local x onto the ring direction (cos phi, 0,
                    // sin phi), so each tube circle stands in the plane through the axis and that
                    // ring point.
                    var axis = Quaternion.AngleAxis(-phi * Mathf.Rad2Deg, Vector3.up);
                    var direction = axis * new Vector3(Mathf.Sin(theta) * rSmall, Mathf.Cos(theta) * rSmall); 
                    var smallCircle = bigCircle + direction;
                    int idx = u + v * (numSmallSide + 1);
                    vertices[idx] = smallCircle;
                }
            }

            var normals = new Vector3[vertices.Length];

            for (int v = 0; v <= numBigSide; v++)
            {
                float v1 = ((v == numBigSide) ? 0 : v) / (float) numBigSide;
                float phi = v1 * segment360;
                var bigCircle = new Vector3(Mathf.Cos(phi) * rBig, 0, Mathf.Sin(phi) * rBig);

                for (int u = 0; u <= numSmallSide; u++)
                {
                    int idx = u + v * (numSmallSide + 1);
                    // The recomputed bigCircle is the ring centre nearest each vertex, so the
                    // normal is the normalised tube offset.
                    var normal = (vertices[idx] - bigCircle).normalized;
                    normals[idx] = normal;
                }
            }

            var uvs = new Vector2[vertices.Length];

            for (int v = 0; v <= numBigSide; v++)
            {
                for (int u = 0; u <= numSmallSide; u++)
                {
                    int idx = u + v * (numSmallSide + 1);
                    uvs[idx] = new Vector2((float) v / numBigSide, (float) u / numSmallSide);
                }
            }

            var triangles = new int[vertices.Length * 2 * 3];
            int triangleIndex = 0;

            // Each cell becomes (v0, vn, vn+1) and (v0, vn+1, v0+1), where vn is the same tube
            // position one ring step on; on the last row vn wraps to row 0.
            for (int v = 0; v <= numBigSide; v++)
            {
                for (int u = 0; u <= numSmallSide - 1; u++)
                {
                    int v0 = u + v * (numSmallSide + 1);
                    int vn = u + ((v < numBigSide) ? ((v + 1) * (numSmallSide + 1)) : 0);

                    if (triangleIndex < triangles.Length - 6)
                    {
                        triangles[triangleIndex++] = v0;
                        triangles[triangleIndex++] = vn;
                        triangles[triangleIndex++] = vn + 1;
                        triangles[triangleIndex++] = v0;
                        triangles[triangleIndex++] = vn + 1;
                        triangles[triangleIndex++] = v0 + 1;
                    }
                }
            }

            mesh.Clear();
            mesh.name = name;
            mesh.vertices = Transform(vertices, origin, generationAxis);
            mesh.normals = Transform(normals, generationAxis);
            mesh.uv = uvs;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
        }

        public static Mesh GenerateTorus(Vector3 origin, Normal generationAxis, string name = "Torus")
        {
            var mesh = new Mesh();
            GenerateTorus(mesh, origin, generationAxis, name);
            return mesh;
        }

        /// <summary>
        /// UV sphere of 24 sides by 16 rings, centred on origin and never rotated. Index 0 is the
        /// north pole and the last index is the south pole. Ring r, side s sits at s + r × 25 + 1,
        /// giving 402 vertices.
        /// </summary>
        public static void GenerateSphere(Mesh mesh, float radius, Vector3 origin, string name = "Sphere")
        {
            const int numSides = 24;
            const int numLayers = 16;

            var vertices = new Vector3[(numSides + 1) * numLayers + 2];
            const float pi = Mathf.PI;
            const float _2Pi = 2 * pi;
            vertices[0] = Vector3.up * radius;

            for (int layerIndex = 0; layerIndex < numLayers; layerIndex++)
            {
                // Rings split the pole-to-pole angle into 17 steps and skip both poles; ring 0
                // sits at pi/17 from the north pole.
                float angle1 = pi * (layerIndex + 1) / (numLayers + 1);
                float sin1 = Mathf.Sin(angle1);
                float cos1 = Mathf.Cos(angle1);

                for (int sideIndex = 0; sideIndex <= numSides; sideIndex++)
                {
                    float angle2 = _2Pi * ((sideIndex == numSides) ? 0 : sideIndex) / numSides;
                    float sin2 = Mathf.Sin(angle2);
                    float cos2 = Mathf.Cos(angle2);

                    vertices[sideIndex + layerIndex * (numSides + 1) + 1] = new Vector3(sin1 * cos2, cos1, sin1 * sin2) * radius;
                }
            }

            vertices[vertices.Length - 1] = Vector3.up * -radius;

            var normals = new Vector3[vertices.Length];

            // Normals come from positions before origin is added, and on a sphere about the local
            // origin the normalised position points outward.
            for (int n = 0; n < vertices.Length; n++)
            {
                normals[n] = vertices[n].normalized;
            }

            var uvs = new Vector2[vertices.Length];
            uvs[0] = Vector2.up;
            uvs[uvs.Length - 1] = Vector2.zero;

            for (int layerIndex = 0; layerIndex < numLayers; layerIndex++)
            {
                for (int sideIndex = 0; sideIndex <= numSides; sideIndex++)
                {
                    // v falls from 1 at the north pole by 1/17 per ring to 0 at the south pole,
                    // and u runs 0..1 around, with the duplicated seam column at 1.
                    uvs[sideIndex + layerIndex * (numSides + 1) + 1] = new Vector2((float) sideIndex / numSides, 1 - ((float)(layerIndex + 1)) / (numLayers + 1));
                }
            }

            var triangles = new int[vertices.Length * 2 * 3];
            int triangleIndex = 0;

            for (int sideIndex = 0; sideIndex < numSides; sideIndex++)
            {
                triangles[triangleIndex++] = sideIndex + 2;
                triangles[triangleIndex++] = sideIndex + 1;
                triangles[triangleIndex++] = 0;
            }

            // current and next are the same side on rings r and r+1, and each quad splits into
            // (current, current+1, next+1) and (current, next+1, next).
            for (int layerIndex = 0; layerIndex < numLayers - 1; layerIndex++)
            {
                for (int sideIndex = 0; sideIndex < numSides; sideIndex++)
                {
                    int current = sideIndex + layerIndex * (numSides + 1) + 1;
                    int next = current + numSides + 1;

                    triangles[triangleIndex++] = current;
                    triangles[triangleIndex++] = current + 1;
                    triangles[triangleIndex++] = next + 1;

                    triangles[triangleIndex++] = current;
                    triangles[triangleIndex++] = next + 1;
                    triangles[triangleIndex++] = next;
                }
            }

            // The south fan walks the last ring backwards from the array end: side 0 is (401, 399,
            // 400) and side 23 is (401, 376, 377).
            for (int sideIndex = 0; sideIndex < numSides; sideIndex++)
            {
                triangles[triangleIndex++] = vertices.Length - 1;
                triangles[triangleIndex++] = vertices.Length - (sideIndex + 2) - 1;
                triangles[triangleIndex++] = vertices.Length - (sideIndex + 1) - 1;
            }

            mesh.Clear();
            mesh.name = name;
            mesh.vertices = Transform(vertices, origin);
            mesh.normals = normals;
            mesh.uv = uvs;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
        }

        public static Mesh GenerateSphere(float radius, Vector3 origin, string name = "Sphere")
        {
            var mesh = new Mesh();
            GenerateSphere(mesh, radius, origin, name);
            return mesh;
        }
    }
}
