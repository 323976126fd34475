/*
 * Linearly blends the two latest Vector3 samples with LerpUnclamped at the base class's normalised
 * time, so times outside the pair extrapolate along the same line. When the inherited
 * renderDebugLines flag is set, each result is marked with a small crosshair.
 */
using UnityEngine;

namespace DallaVo.Maths
{
    public class Vector3LinearInterpolator<TTime> : BaseInterpolator<TTime, Vector3> where TTime : IInterpolationTime
    {
        public Vector3LinearInterpolator(TTime initialTime, Vector3 initialData) : base(initialTime, initialData)
        { }

        #region BaseInterpolator<TTime,Vector3> Implementation
        protected override void Log(string message)
        {
        }

        protected override Vector3 Interpolate(TimeDataPair from, TimeDataPair to, TTime currentTime)
        {
            var fromValue = from.data;
            var toValue = to.data;
            var normalisedT = CalculateNormalisedTime(from, to, currentTime);
            // From (0,0,0) to (2,0,0), t=1.5 gives (3,0,0).
            var result = Vector3.LerpUnclamped(fromValue, toValue, normalisedT.normalisedValue);
            if (renderDebugLines)
            {
                DallaVo.Helper.DebugHelper.DrawCrosshair(result, 0.05f, resultDebugLineAttributes);
            }

            return result;
        }
        #endregion
    }
}
