/*
 * Fades out a position offset over a fixed duration. Reset records interpolatedData minus
 * correctedData. Apply adds that difference scaled by 1 − t, where t is the normalised time from
 * the reset time to the reset time plus errorCorrectionDuration. Once t reaches 1 it passes values
 * through unchanged and reports that it is finished, and the base class then clears isEnabled.
 */
using System;
using UnityEngine;

namespace DallaVo.Maths
{
    public class Vector3InterpolatorErrorCorrection : BaseInterpolatorErrorCorrection<MonotonicInterpolationTime, Vector3>
    {
        private Vector3 difference;

        private TimeSpan errorCorrectionDuration;
        public Vector3InterpolatorErrorCorrection(TimeSpan errorCorrectionDuration)
        {
            this.errorCorrectionDuration = errorCorrectionDuration;
        }

        #region BaseInterpolatorErrorCorrection<MonotonicInterpolationTime,Vector3> Implementation
        protected override bool Apply(MonotonicInterpolationTime currentTime, Vector3 currentData, out Vector3 correctedData)
        {
            float normalisedT = CalculateNormalisedTime(currentTime).normalisedValue;
            // Returning true makes the base Apply clear isEnabled, so the owner stops calling it.
            if (normalisedT >= 1.0f)
            {
                correctedData = currentData;
                return true;
            }

            // A difference of (2,0,0) at t=0.25, for example, adds (1.5,0,0).
            var normalisedErrorCorrection = 1.0f - normalisedT;
            var errorCorrection = this.difference * normalisedErrorCorrection;
            correctedData = currentData + errorCorrection;
            return false;
        }

        protected override MonotonicInterpolationTime CalculateEndTime(MonotonicInterpolationTime startTime)
        {
            return startTime.Add(errorCorrectionDuration);
        }
        #endregion

        #region BaseInterpolatorErrorCorrection<MonotonicInterpolationTime,Vector3> Descendants
        /// <summary>
        /// The base Reset sets up the window and the enabled flag; the offset is recorded here.
        /// </summary>
        public override void Reset(MonotonicInterpolationTime startTime, Vector3 interpolatedData, Vector3 correctedData)
        {
            base.Reset(startTime, interpolatedData, correctedData);
            this.difference = interpolatedData - correctedData;
        }
        #endregion
    }
}
