/*
 * Fixes the position-velocity linear interpolator to monotonic times so that, with only one
 * sample, position moves forward at that sample's velocity instead of staying where it was.
 */
using DallaVo.Collections.Generic;
using UnityEngine;

namespace DallaVo.Maths
{
    public class Vector3VelocityLinearMonotonicTimeInterpolator : Vector3VelocityLinearInterpolator<MonotonicInterpolationTime>
    {
        public Vector3VelocityLinearMonotonicTimeInterpolator(MonotonicInterpolationTime initialTime, Tuple<Vector3, Vector3> initialData) : base(initialTime, initialData)
        {
        }

        #region Vector3VelocityLinearInterpolator<MonotonicInterpolationTime> Implementation
        /// <summary>
        /// Moves the position by the sampled velocity for the elapsed time and keeps the velocity
        /// unchanged. Position (0,0,0) with velocity (1,0,0), 0.5 s after the sample, gives
        /// (0.5,0,0).
        /// </summary>
        protected override Tuple<Vector3, Vector3> ExtrapolateFromSinglePoint(TimeDataPair singlePoint, MonotonicInterpolationTime currentTime)
        {
            var timePointPair = singlePoint.time;
            var timeSince = currentTime.TimeSince(timePointPair);
            var deltaTime = (float)timeSince.TotalSeconds;
            var velocity = singlePoint.data.item2;
            return new Tuple<Vector3, Vector3>(singlePoint.data.item1 + (velocity * deltaTime), velocity);
        }
        #endregion
    }
}
