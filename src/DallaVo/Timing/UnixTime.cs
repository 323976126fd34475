/*
 * Holds seconds since the Unix epoch in UTC as a double. It is built from a DateTime or from raw
 * seconds and can be turned back into a UTC DateTime.
 */
#pragma warning disable 1591

using System;

namespace DallaVo.Timing
{
    public struct UnixTime
    {
        #region private variables
        private static readonly DateTime UnixStartTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        #endregion

        #region Private methods
        private UnixTime(double seconds)
        {
            secondsSinceStartTime = seconds;
        }
        #endregion

        #region public methods
        public static UnixTime FromDateTime(DateTime dateTime)
        {
            // DateTime subtraction ignores Kind, so a Local or Unspecified value is measured as if
            // it were UTC. A value one day after the epoch gives 86400.
            return new UnixTime(dateTime.Subtract(UnixStartTime).TotalSeconds);
        }

        public static UnixTime FromSeconds(double seconds)
        {
            return new UnixTime(seconds);
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Adding to the UTC epoch keeps its Kind, so the result is UTC.
        /// </summary>
        public DateTime DateTime
        {
            get
            {
                TimeSpan sinceStartTime = TimeSpan.FromSeconds(secondsSinceStartTime);
                return UnixStartTime.Add(sinceStartTime);
            }
        }

        public double TotalSeconds { get { return secondsSinceStartTime; } }

        #endregion

        #region Private variables
        double secondsSinceStartTime;
        #endregion
    }
}
