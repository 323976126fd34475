/*
 * Keeps a small time-sorted list of time/data samples and turns a query time into a value, leaving
 * the actual blend to subclasses. AddDataPoint inserts each sample in time order using a binary
 * search. It then drops the earliest entries until no more than three remain. Interpolate uses the
 * single sample's extrapolation hook when there is only one sample, and otherwise passes the two
 * latest samples to the subclass's Interpolate. Subclasses usually turn those two samples into a
 * fraction through CalculateNormalisedTime. Reset clears the list back to one sample.
 */
using System.Collections.Generic;
using ArgumentOutOfRangeException = System.ArgumentOutOfRangeException;
using Conditional = System.Diagnostics.ConditionalAttribute;
using IComparable = System.IComparable;

namespace DallaVo.Maths
{
    public abstract class BaseInterpolator<TTime, TData> : BaseInterpolator, IInterpolator<TTime, TData> where TTime : IInterpolationTime
    {
        /// <summary>
        /// Kept in ascending time order. The constructor and Reset leave one entry, and
        /// AddDataPoint caps it at maxDataPoints. RemoveFirst can empty it, after which Interpolate
        /// throws.
        /// </summary>
        private readonly List<TimeDataPair> dataToInterpolate;
        private const int maxDataPoints = 3;
        protected BaseInterpolator(TTime initialTime, TData initialData)
        {
            var initialPair = new TimeDataPair(initialTime, initialData);
            this.dataToInterpolate = new List<TimeDataPair> { initialPair };
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to Log are compiled only where
        /// ENABLE_DEBUG_LOG is defined, and their arguments are not evaluated otherwise.
        /// </summary>
        [Conditional("ENABLE_DEBUG_LOG")]
        protected abstract void Log(string message);

        [Conditional("ENABLE_DEBUG_LOG")]
        protected void LogIfDifferent(TData @from, TData to, TTime time)
        {
            // Equal endpoints are skipped, so only samples that actually change get logged.
            if (@from.Equals(to))
            {
                return;
            }

            Log($"{GetType().Name}: {@from} -> {to} ({time});");
        }

        [Conditional("ENABLE_DEBUG_LOG")]
        protected void LogIfDifferent(TData @from, TData to, INormalisedTime time, TData result, float actualT)
        {
            if (@from.Equals(to))
            {
                return;
            }

            Log($"{GetType().Name}: {@from} -> {to} ({time}/{actualT}); = {result}");
        }

        /// <summary>
        /// BinarySearch uses TimeDataPair's IComparable, so it compares times only. A hit inserts
        /// before the existing entry with the same time, so both are kept. A miss returns the
        /// complement of the next larger index: with times [1,3] and new time 2 it returns ~1,
        /// which becomes 1 and gives [1,2,3].
        /// </summary>
        private void InsertDataPoint(TimeDataPair newPair)
        {
            int newIndex = dataToInterpolate.BinarySearch(newPair);
            if (newIndex >= 0)
            {
                //exact match - excellent.
                dataToInterpolate.Insert(newIndex, newPair);
                return;
            }

            int count = dataToInterpolate.Count;
            newIndex = ~newIndex;
            if (newIndex >= count)
            {
                //add to end.
                dataToInterpolate.Add(newPair);
                return;
            }

            dataToInterpolate.Insert(newIndex, newPair);
        }

        public void Reset(TTime initialTime, TData initialData)
        {
            var initialPair = new TimeDataPair(initialTime, initialData);
            dataToInterpolate.Clear();
            dataToInterpolate.Add(initialPair);
        }

        public void AddDataPoint(TTime time, TData data)
        {
            var newPair = new TimeDataPair(time, data);
            InsertDataPoint(newPair);

            // Trimming from index 0 removes the earliest times, not the earliest added. A point
            // older than every entry in a full list is therefore discarded right after insertion.
            while (dataToInterpolate.Count > maxDataPoints)
            {
                dataToInterpolate.RemoveAt(0);
            }
        }

        /// <summary>
        /// List.RemoveAt throws ArgumentOutOfRangeException when the list is already empty.
        /// </summary>
        public void RemoveFirst()
        {
            dataToInterpolate.RemoveAt(0);
        }

        /// <summary>
        /// With three samples only the last two are blended, and the earliest is just kept in the
        /// list. With zero samples the method falls through to the exception.
        /// </summary>
        public TData Interpolate(TTime time)
        {
            int count = dataToInterpolate.Count;
            if (count == 1)
            {
                var onlyPoint = dataToInterpolate[0];
                return ExtrapolateFromSinglePoint(onlyPoint, time);
            }

            if (count == 2)
            {
                var from = dataToInterpolate[0];
                var to = dataToInterpolate[1];
                return Interpolate(from, to, time);
            }

            if (count > 2)
            {
                var from = dataToInterpolate[count - 2];
                var to = dataToInterpolate[count - 1];
                return Interpolate(from, to, time);
            }

            throw new ArgumentOutOfRangeException($"Unexpected numer of data-points for interpolation.");
        }

        /// <summary>
        /// The earlier sample's time builds the fraction toward the later one. What it means at and
        /// beyond the samples is decided by the time type; MonotonicInterpolationTime returns a
        /// constant 1 for equal times.
        /// </summary>
        protected INormalisedTime CalculateNormalisedTime(TimeDataPair from, TimeDataPair to, TTime currentTime)
        {
            var fromTime = from.time;
            var toTime = to.time;
            return fromTime.CreateNormalisedTime(toTime, currentTime);
        }

        protected float CalculateNormalisedTimeValue(TimeDataPair from, TimeDataPair to, TTime currentTime)
        {
            var normalisedT = CalculateNormalisedTime(@from, to, currentTime);
            return normalisedT.normalisedValue;
        }

        protected abstract TData Interpolate(TimeDataPair from, TimeDataPair to, TTime currentTime);

        /// <summary>
        /// By default a lone sample is held constant; subclasses can override this to project it
        /// forward.
        /// </summary>
        protected virtual TData ExtrapolateFromSinglePoint(TimeDataPair singlePoint, TTime currentTime)
        {
            return singlePoint.data;
        }

        /// <summary>
        /// Ordered by time alone, and the data plays no part. CompareTo casts its argument, so
        /// passing any other type throws InvalidCastException.
        /// </summary>
        protected class TimeDataPair : IComparable
        {
            public readonly TTime time;
            public readonly TData data;
            public TimeDataPair(TTime time, TData data)
            {
                this.time = time;
                this.data = data;
            }

            #region IComparable Implementation
            public int CompareTo(object other)
            {
                var otherTime = ((TimeDataPair) other).time;
                return time.CompareTo(otherTime);
            }
            #endregion
        }
    }
}
