/*
 * Represents a point on the SteadyTime clock as one private TimeSpan, so all arithmetic and
 * comparison on time points becomes the same operation on that span. Values come from a fresh
 * clock reading through now, from a UnixTime mapped through SteadyTime.FromUnixTime, from raw
 * ticks through the nested Manipulator, or by copying another value. Add and Subtract return new
 * values and leave the receiver unchanged. The difference between two points is a plain TimeSpan,
 * positive when the first point is the later one. DebugInfo shows a captured value as text.
 */
#pragma warning disable 1591

using System;

namespace DallaVo.Timing
{
    public struct MonotonicTime : IComparable
    {
        #region Private methods
        /// <summary>
        /// The public ways to make a value (now, FromUnix, Manipulator.FromTicks, Add, Subtract)
        /// all build through this constructor. default(MonotonicTime) holds a zero span.
        /// </summary>
        private MonotonicTime(TimeSpan timespanValue)
        {
            timespan = timespanValue;
        }
        #endregion

        #region Public methods
        // copy constructor...
        public MonotonicTime(MonotonicTime other)
        {
            this.timespan = other.timespan;
        }

        /// <summary>
        /// A negative duration moves the point earlier. TimeSpan.Add throws OverflowException if
        /// the result falls outside the TimeSpan range.
        /// </summary>
        public MonotonicTime Add(TimeSpan duration)
        {
            TimeSpan result = timespan.Add(duration);
            return new MonotonicTime(result);
        }

        public MonotonicTime Subtract(TimeSpan duration)
        {
            TimeSpan result = timespan.Subtract(duration);
            return new MonotonicTime(result);
        }

        /// <summary>
        /// Positive when this point is later: a point at 10 s with sinceTime at 4 s gives 6 s, and
        /// swapping them gives -6 s. The subtraction operator gives the same result.
        /// </summary>
        public TimeSpan TimeSince(MonotonicTime sinceTime)
        {
            TimeSpan sinceTimeValue = sinceTime.timespan;
            TimeSpan result = timespan.Subtract(sinceTimeValue);
            return result;
        }

        /// <summary>
        /// Reads the clock again on each call, so the result grows from one call to the next.
        /// </summary>
        public static TimeSpan TimeUntilNow(MonotonicTime sinceTime)
        {
            return now.TimeSince(sinceTime);
        }

        /// <summary>
        /// The Unix seconds go through SteadyTime.FromUnixTime into the steady clock's base before
        /// they are stored, so the result can be compared with now.
        /// </summary>
        public static MonotonicTime FromUnix(UnixTime unixTime)
        {
            TimeSpan result = TimeSpan.FromSeconds(SteadyTime.FromUnixTime(unixTime));
            return new MonotonicTime(result);
        }

        /// <summary>
        /// Returns the stored span's total seconds as a UnixTime directly, with no conversion
        /// through SteadyTime.
        /// </summary>
        public UnixTime ToUnix()
        {
            return UnixTime.FromSeconds(timespan.TotalSeconds);
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Treats SteadyTime.Now as seconds and reads it on every access. Capture the value once
        /// when several uses must agree on the same instant.
        /// </summary>
        public static MonotonicTime now
        {
            get
            {
                TimeSpan result = TimeSpan.FromSeconds(SteadyTime.Now);
                return new MonotonicTime(result);
            }
        }
        #endregion

        #region IComparable public methods
        /// <summary>
        /// Orders by the span, earliest first. TimingManager's comparer relies on this to sort
        /// timers by expiry.
        /// </summary>
        public int CompareTo(object obj)
        {
            TimeSpan value = ((MonotonicTime)obj).timespan;
            return timespan.CompareTo(value);
        }
        #endregion

        #region object overrides
        public override string ToString()
        {
            return timespan.ToString();
        }

        /// <summary>
        /// Hashes the span, so values that are equal under Equals and == share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return timespan.GetHashCode();
        }

        public override bool Equals(object otherObject)
        {
            TimeSpan value = ((MonotonicTime)otherObject).timespan;
            return timespan.Equals(value);
        }
        #endregion

        #region Operators
        // Subtraction operator to work out difference between two absolute times

        public static TimeSpan operator -(MonotonicTime time1, MonotonicTime time2)
        {
            TimeSpan time1value = time1.timespan;
            TimeSpan time2value = time2.timespan;
            return time1value.Subtract(time2value);
        }

        /// <summary>
        /// Equality and ordering compare the span alone, so two values built from the same tick
        /// count are equal.
        /// </summary>
        public static bool operator ==(MonotonicTime time1, MonotonicTime time2)
        {
            return time1.timespan == time2.timespan;
        }

        public static bool operator !=(MonotonicTime time1, MonotonicTime time2)
        {
            return time1.timespan != time2.timespan;
        }

        public static bool operator >(MonotonicTime time1, MonotonicTime time2)
        {
            return time1.timespan > time2.timespan;
        }
            
        public static bool operator <(MonotonicTime time1, MonotonicTime time2)
        {
            return time1.timespan < time2.timespan;
        }

        public static bool operator >=(MonotonicTime time1, MonotonicTime time2)
        {
            return time1.timespan >= time2.timespan;
        }

        public static bool operator <=(MonotonicTime time1, MonotonicTime time2)
        {
            return time1.timespan <= time2.timespan;
        }
        #endregion

        #region Public interface

        /// <summary>
        /// FromTicks(GetTicks(t)) equals t, because both read and build the span from TimeSpan
        /// ticks in 100 ns units.
        /// </summary>
        public static class Manipulator
        {
            #region Public Methods
            public static long GetTicks(MonotonicTime time)
            {
                return time.timespan.Ticks;
            }

            public static MonotonicTime FromTicks(long ticks)
            {
                return new MonotonicTime(TimeSpan.FromTicks(ticks));
            }
            #endregion
        }
        #endregion

        #region Debugging
        /// <summary>
        /// The owner is a struct taken by value, so now reports the span captured at construction
        /// and does not follow the clock.
        /// </summary>
        public class DebugInfo
        {
            public DebugInfo(MonotonicTime owner)
            {
                this.owner = owner;
            }

            public string now
            {
                get
                {
                    return owner.timespan.ToString();
                }
            }

            private MonotonicTime owner;
        }
        #endregion
        #region Private variables
        /// <summary>
        /// Sole instance state; every operator and method derives its result from this span.
        /// </summary>
        private TimeSpan timespan;
        #endregion
    }
}
