/*
 * Wraps a MonotonicTime so it can serve as an interpolation time that compares against others of
 * its own kind. CreateNormalisedTime returns a constant 1 when start and end are equal. That
 * avoids NormalisedMonotonicTime, which rejects equal times. In every other case it casts the
 * other times to this type. Add and TimeSince provide the duration arithmetic used by the error
 * corrections and by single-point extrapolation.
 */
using System;
using DallaVo.Timing;

namespace DallaVo.Maths
{
    public class MonotonicInterpolationTime : IInterpolationTime, IComparable
    {
        private readonly MonotonicTime monotonicTime;
        public MonotonicInterpolationTime(MonotonicTime initialTime)
        {
            this.monotonicTime = initialTime;
        }

        #region IInterpolationTime Implementation
        public INormalisedTime CreateNormalisedTime(IInterpolationTime endTime, IInterpolationTime currentTime)
        {
            // The IInterpolationTime argument resolves to CompareTo(object), which casts it, so a
            // time of another type throws InvalidCastException.
            if (CompareTo(endTime) == 0)
            {
                return new ConstantNormalisedTime(1.0f);
            }

            // A start later than the end reaches NormalisedMonotonicTime, which throws
            // ArgumentException.
            var endTimeMono = (MonotonicInterpolationTime)endTime;
            var currentTimeMono = (MonotonicInterpolationTime)currentTime;
            return new NormalisedMonotonicTime(this, currentTimeMono, endTimeMono);
        }
        #endregion

        /// <summary>
        /// Elapsed span from startTime to this time, as MonotonicTime.TimeSince computes it.
        /// </summary>
        public TimeSpan TimeSince(MonotonicInterpolationTime startTime)
        {
            var startTimeMonotonic = startTime.monotonicTime;
            return monotonicTime.TimeSince(startTimeMonotonic);
        }

        public MonotonicInterpolationTime Add(TimeSpan duration)
        {
            return new MonotonicInterpolationTime(this.monotonicTime.Add(duration));
        }

        #region IComparable Implementation
        public int CompareTo(MonotonicInterpolationTime otherTime)
        {
            var otherTimeMonotonic = otherTime.monotonicTime;
            return monotonicTime.CompareTo(otherTimeMonotonic);
        }

        public int CompareTo(object other)
        {
            var otherMonotonicTime = (MonotonicInterpolationTime)other;
            return this.CompareTo(otherMonotonicTime);
        }
        #endregion

        public override string ToString()
        {
            return monotonicTime.ToString();
        }
    }
}
