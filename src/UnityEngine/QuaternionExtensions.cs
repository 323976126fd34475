using UnityEngine;
using DallaVo.Maths;

namespace UnityEngine
{
    /// <summary>
    /// A collection of extension methods related to Quaternion.
    /// </summary>
    public static class QuaternionExtensions
    {
        /// <summary>
        /// Transforms the forward world space axis by the quaternion, returning a normal.
        /// </summary>
        public static Normal GetForward(this Quaternion quaternion)
        {
            return quaternion * Normal.forward;
        }

        /// <summary>
        /// Transforms the right world space axis by the quaternion, returning a normal.
        /// </summary>
        public static Normal GetRight(this Quaternion quaternion)
        {
            return quaternion * Normal.right;
        }
    }
}
