/*
 * Cubic Hermite curve between the two latest samples, each holding a position in item1 and a
 * tangent in item2. Interpolate turns the query time into a normalised t. It returns the curve
 * point built from the four Hermite basis functions together with the derivative of that curve.
 * The tangents are used without scaling by the interval length, so they act per unit of t and the
 * returned velocity is a derivative with respect to t.
 */
using DallaVo.Collections.Generic;
using UnityEngine;

namespace DallaVo.Maths
{
    public class Vector3CubicHermiteInterpolator<TTime> : BaseInterpolator<TTime, Tuple<Vector3, Vector3>> where TTime : IInterpolationTime
    {
        public Vector3CubicHermiteInterpolator(TTime initialTime, Tuple<Vector3, Vector3> initialData) : base(initialTime, initialData)
        { }

        #region BaseInterpolator<TTime,Tuple<Vector3,Vector3>> Implementation
        protected override void Log(string message)
        {
        }

        /// <summary>
        /// At t=0 only h00 is nonzero, so the result is p0. At t=1 only h01 is nonzero (h00 = 2−3+1
        /// = 0, h10 = 1−2+1 = 0, h11 = 0), so the result is p1.
        /// </summary>
        private Vector3 CalculateValue(Tuple<Vector3, Vector3> snapshot0, Tuple<Vector3, Vector3> snapshot1, float t)
        {
            var tSq = t * t;
            var tCubed = tSq * t;

            var twoTCubed = 2.0f * tCubed;
            var threeTSq = 3.0f * tSq;

            var h00 = twoTCubed - threeTSq + 1.0f;
            var h10 = tCubed - 2.0f * tSq + t;
            var h01 = -2.0f * tCubed + threeTSq;
            var h11 = tCubed - tSq;

            var p0 = snapshot0.item1;
            var p1 = snapshot1.item1;
            var m0 = snapshot0.item2;
            var m1 = snapshot1.item2;

            return (p0 * h00) + (m0 * h10) + (p1 * h01) + (m1 * h11);
        }

        /// <summary>
        /// These are the t-derivatives of the basis above. At t=0 the result is m0, and at t=1,
        /// where dh10 = 3−4+1 = 0 and dh11 = 1, the result is m1.
        /// </summary>
        private Vector3 CalculateVelocity(Tuple<Vector3, Vector3> snapshot0, Tuple<Vector3, Vector3> snapshot1, float t)
        {
            var tSq = t * t;
            var sixTSq = 6.0f * tSq;
            var sixT = 6.0f * t;

            var dh00 = sixTSq - sixT;
            var dh10 = 3.0f * tSq - (4.0f * t) + 1.0f;
            var dh01 = -sixTSq + sixT;
            var dh11 = 3.0f * tSq - 2.0f * t;

            var p0 = snapshot0.item1;
            var p1 = snapshot1.item1;
            var m0 = snapshot0.item2;
            var m1 = snapshot1.item2;

            return (p0 * dh00) + (m0 * dh10) + (p1 * dh01) + (m1 * dh11);
        }

        protected override Tuple<Vector3, Vector3> Interpolate(TimeDataPair from, TimeDataPair to, TTime currentTime)
        {
            var fromValue = from.data;
            var toValue = to.data;
            var normalisedT = CalculateNormalisedTime(from, to, currentTime);
            var normalisedTValue = normalisedT.normalisedValue;
            var valueResult = CalculateValue(fromValue, toValue, normalisedTValue);
            var velocityResult = CalculateVelocity(fromValue, toValue, normalisedTValue);
            var interpolatedValue = new Tuple<Vector3, Vector3>(valueResult, velocityResult);
            return interpolatedValue;
        }
        #endregion
    }
}
