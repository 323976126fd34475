/*
 * Reports the fraction of the way from a start time to an end time at a given current time. The
 * constructor requires start to be strictly before end and throws ArgumentException otherwise. The
 * current time is not checked against the window. The value is recomputed from elapsed spans every
 * time normalisedValue is read.
 */
using System;

namespace DallaVo.Maths
{
    public struct NormalisedMonotonicTime : INormalisedTime
    {
        private readonly MonotonicInterpolationTime startTime;
        private readonly MonotonicInterpolationTime currentTime;
        private readonly MonotonicInterpolationTime endTime;
        public NormalisedMonotonicTime(MonotonicInterpolationTime startTime, MonotonicInterpolationTime currentTime, MonotonicInterpolationTime endTime)
        {
            int comparison = startTime.CompareTo(endTime);
            if (comparison < 0)
            {
                this.startTime = startTime;
                this.currentTime = currentTime;
                this.endTime = endTime;
            }
            else if (comparison > 0)
            {
                throw new ArgumentException("Start-time is greater than the end-time.");
            }
            else
            {
                throw new ArgumentException("Start and end-time are identical - cannot create a normalised time from this.");
            }
        }

        #region INormalisedTime Implementation
        public float normalisedValue
        {
            get
            {
                // Both spans are measured from startTime: the total span runs to endTime and the
                // elapsed span runs to currentTime, and CalculateParametric combines the two.
                var totalTime = endTime.TimeSince(startTime);
                return currentTime.TimeSince(startTime).CalculateParametric(totalTime);
            }
        }
        #endregion

        public override string ToString()
        {
            return $"{{startTime={startTime}, currentTime={currentTime}, endTime={endTime}, normalisedValue={normalisedValue}}}";
        }
    }
}
