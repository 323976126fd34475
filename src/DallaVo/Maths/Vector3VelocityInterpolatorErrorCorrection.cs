/*
 * Fades out offsets for both parts of a position-velocity tuple over a fixed duration. Reset
 * records position and velocity differences as interpolatedData minus correctedData. Apply adds
 * both differences scaled by the same 1 − t weight, where t runs across the window from the reset
 * time to the reset time plus errorCorrectionDuration. Once t reaches 1 it passes data through
 * unchanged and reports completion, so the base class disables it. With the shared debug flag on,
 * Reset draws the initial position error as an arrow and Apply draws the remaining correction each
 * call.
 */
using DallaVo.Collections.Generic;
using DallaVo.Helper;
using UnityEngine;

namespace DallaVo.Maths
{
    public class Vector3VelocityInterpolatorErrorCorrection : BaseInterpolatorErrorCorrection<MonotonicInterpolationTime, Tuple<Vector3, Vector3>>
    {
        private Vector3 valueDifference;
        private Vector3 velocityDifference;

        private System.TimeSpan errorCorrectionDuration;
        public Vector3VelocityInterpolatorErrorCorrection(System.TimeSpan errorCorrectionDuration)
        {
            this.errorCorrectionDuration = errorCorrectionDuration;
        }

        #region BaseInterpolatorErrorCorrection<MonotonicInterpolationTime,Tuple<Vector3,Vector3>> Implementation
        protected override bool Apply(MonotonicInterpolationTime currentTime, Tuple<Vector3, Vector3> currentData, out Tuple<Vector3, Vector3> correctedData)
        {
            float normalisedT = CalculateNormalisedTime(currentTime).normalisedValue;
            // Reporting true lets the base Apply clear isEnabled.
            if (normalisedT >= 1.0f)
            {
                correctedData = currentData;
                return true;
            }

            // Position and velocity share one weight, so at t=0.5 both offsets are halved.
            var normalisedErrorCorrection = 1.0f - normalisedT;

            var errorCorrection = this.valueDifference * normalisedErrorCorrection;
            var velocityCorrection = this.velocityDifference * normalisedErrorCorrection;

            var correctedValue = currentData.item1 + errorCorrection;
            var correctedVelocity = currentData.item2 + velocityCorrection;

            if (renderDebugLines)
            {
                // Arrow drawn from the corrected position to the raw position, showing the part of
                // the offset that is still applied.
                DebugHelper.DrawArrow(correctedValue, currentData.item1, currentErrorDebugLineAttributes);
            }

            correctedData = new Tuple<Vector3, Vector3>(correctedValue, correctedVelocity);
            return false;
        }

        protected override MonotonicInterpolationTime CalculateEndTime(MonotonicInterpolationTime startTime)
        {
            return startTime.Add(errorCorrectionDuration);
        }
        #endregion

        #region BaseInterpolatorErrorCorrection<MonotonicInterpolationTime,Tuple<Vector3,Vector3>> Descendants
        public override void Reset(MonotonicInterpolationTime startTime, Tuple<Vector3, Vector3> interpolatedData, Tuple<Vector3, Vector3> correctedData)
        {
            base.Reset(startTime, interpolatedData, correctedData);
            if (renderDebugLines)
            {
                DebugHelper.DrawArrow(interpolatedData.item1, correctedData.item1, initialErrorDebugLineAttributes);
            }

            // Both differences use the same sign convention as the Vector3 correction.
            this.valueDifference = interpolatedData.item1 - correctedData.item1;
            this.velocityDifference = interpolatedData.item2 - correctedData.item2;
        }
        #endregion
    }
}
