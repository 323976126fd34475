/*
 * Linearly interpolates position-velocity tuples between the two latest samples at the base
 * class's normalised time. Position and velocity are blended independently, and unclamped, so
 * times beyond the pair extrapolate. With the inherited debug flag on, each result position is
 * marked with a crosshair. The result is passed to LogIfDifferent, which only runs under
 * ENABLE_DEBUG_LOG.
 */
using DallaVo.Collections.Generic;
using DallaVo.Helper;
using UnityEngine;

namespace DallaVo.Maths
{
    public class Vector3VelocityLinearInterpolator<TTime> : BaseInterpolator<TTime, Tuple<Vector3, Vector3>> where TTime : IInterpolationTime
    {
        public Vector3VelocityLinearInterpolator(TTime initialTime, Tuple<Vector3, Vector3> initialData) : base(initialTime, initialData)
        { }

        #region BaseInterpolator<TTime,Tuple<Vector3,Vector3>> Implementation
        protected override void Log(string message)
        {
        }

        protected override Tuple<Vector3, Vector3> Interpolate(TimeDataPair from, TimeDataPair to, TTime currentTime)
        {
            var fromValue = from.data;
            var toValue = to.data;
            var normalisedT = CalculateNormalisedTime(from, to, currentTime);
            var normalisedTValue = normalisedT.normalisedValue;
            var valueResult = Vector3.LerpUnclamped(fromValue.item1, toValue.item1, normalisedTValue);
            // Velocity is interpolated between the sampled velocities, not derived from the change
            // in position.
            var velocityResult = Vector3.LerpUnclamped(fromValue.item2, toValue.item2, normalisedTValue);
            var interpolatedValue = new Tuple<Vector3, Vector3>(valueResult, velocityResult);
            if (renderDebugLines)
            {
                DallaVo.Helper.DebugHelper.DrawCrosshair(valueResult, 0.05f, resultDebugLineAttributes);
            }

            // Removed at compile time unless ENABLE_DEBUG_LOG is defined; even when compiled, Log
            // here is empty.
            LogIfDifferent(fromValue, toValue, normalisedT, interpolatedValue, normalisedTValue);
            return interpolatedValue;
        }
        #endregion
    }
}
