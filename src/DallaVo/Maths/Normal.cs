/*
 * Unit-length direction wrapping a Vector3. The private constructor normalises whatever it is
 * given, and every factory and operator that makes a new Normal goes through it.
 * FromNormalisedVector first checks that the input is already unit length within a tolerance and
 * throws if not, while FromNonNormalisedVector accepts any vector. Normal converts implicitly to
 * Vector3, and its equality uses Unity's Vector3 comparison.
 */
using System;
using UnityEngine;
namespace DallaVo.Maths
{
    public struct Normal
    {
        /// <summary>
        /// Built through the checking factory, so each preset is validated when the type is
        /// initialised.
        /// </summary>
        public static readonly Normal up = FromNormalisedVector(Vector3.up);
        public static readonly Normal down = FromNormalisedVector(Vector3.down);
        public static readonly Normal left = FromNormalisedVector(Vector3.left);
        public static readonly Normal right = FromNormalisedVector(Vector3.right);
        public static readonly Normal forward = FromNormalisedVector(Vector3.forward);
        public static readonly Normal back = FromNormalisedVector(Vector3.back);

        /// <summary>
        /// Unit length for constructed values; default(Normal) holds the zero vector.
        /// </summary>
        private Vector3 components;
        public float x => this.components.x;
        public float y => this.components.y;
        public float z => this.components.z;

        public Normal(Normal other)
        {
            this.components = other.components;
        }

        private Normal(Vector3 components)
        {
            this.components = components.normalized;
        }

        public static Normal FromNormalisedVector(Vector3 vector)
        {
            var magnitudeSquared = vector.sqrMagnitude;
            // The tolerance is on the squared length, 0.999 to 1.001, which is a length of roughly
            // 0.9995 to 1.0005. A vector that passes is still renormalised by the constructor.
            if ((magnitudeSquared < 0.999f) || (magnitudeSquared > 1.001f))
            {
                throw new ArgumentOutOfRangeException("magnitudeSquared", $"vector is non-normalised. magnitudeSquared={magnitudeSquared}");
            }

            return new Normal(vector);
        }

        public static Normal FromNormalisedVector(float x, float y, float z)
        {
            return FromNormalisedVector(new Vector3(x, y, z));
        }

        /// <summary>
        /// Unity's normalized returns the zero vector for near-zero input, so a zero vector, or
        /// equal points in FromVectorBetween, yields a zero Normal.
        /// </summary>
        public static Normal FromNonNormalisedVector(Vector3 vector)
        {
            var normalised = vector.normalized;
            return new Normal(normalised);
        }

        public static Normal FromNonNormalisedVector(float x, float y, float z)
        {
            return FromNonNormalisedVector(new Vector3(x, y, z));
        }

        public static Normal FromVectorBetween(Vector3 from, Vector3 to)
        {
            return FromNonNormalisedVector(to - from);
        }

        public Vector3 ToVector3()
        {
            return this.components;
        }

        #region Cast Operators

        public static implicit operator Vector3(Normal normal)
        {

            return normal.components;
        }

        #endregion Cast Operators

        #region Vector Operators
        public static Vector3 operator *(Normal normal, float scale)
        {
            return normal.components * scale;
        }

        public static Normal operator *(Quaternion rotation, Normal normal)
        {
            var rotated = rotation * normal.components;
            return new Normal(rotated);
        }
        #endregion // Vector Operators

        #region Conditional Operators
        /// <summary>
        /// Unity's Vector3 == treats vectors that differ by a very small amount as equal.
        /// </summary>
        public static bool operator ==(Normal normal1, Normal normal2)
        {
            return normal1.components == normal2.components;
        }

        public static bool operator !=(Normal normal1, Normal normal2)
        {
            return normal1.components != normal2.components;
        }

        public override int GetHashCode()
        {
            return this.components.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is Normal)
            {
                var normal = (Normal)obj;
                return (this == normal);
            }

            return false;
        }

        #endregion // Conditional Operators

        /// <summary>
        /// Vector3.Slerp clamps t to [0,1], and the result is renormalised.
        /// </summary>
        public static Normal Slerp(Normal a, Normal b, float t)
        {
            var result = Vector3.Slerp(a.components, b.components, t);
            return new Normal(result);
        }

        /// <summary>
        /// Unclamped, so t outside [0,1] keeps rotating past b or back before a.
        /// </summary>
        public static Normal SlerpUnclamped(Normal a, Normal b, float t)
        {
            var result = Vector3.SlerpUnclamped(a.components, b.components, t);
            return new Normal(result);
        }

        public static float Dot(Normal lhs, Normal rhs)
        {
            return Vector3.Dot(lhs.components, rhs.components);
        }

        /// <summary>
        /// The cross product of unit vectors has length sin(angle) and is rescaled here. Parallel
        /// inputs give the zero vector, which stays zero.
        /// </summary>
        public static Normal Cross(Normal lhs, Normal rhs)
        {
            var cross = Vector3.Cross(lhs.components, rhs.components);
            return new Normal(cross);
        }

        /// <summary>
        /// If direction is parallel to planeNormal, the projection is zero and the result is the
        /// zero vector.
        /// </summary>
        public static Normal ProjectOnPlane(Normal direction, Normal planeNormal)
        {
            return FromNonNormalisedVector(Vector3.ProjectOnPlane(direction.components, planeNormal.components));
        }

        /// <summary>
        /// For unit vectors the dot product is the cosine of the angle between them, which
        /// Angle.Acos turns back into an angle.
        /// </summary>
        public static Angle AngleBetween(Normal from, Normal to)
        {
            var dot = Normal.Dot(from, to);
            return Angle.Acos(dot);
        }

        public override string ToString()
        {
            return this.components.ToString();
        }
    }
}
