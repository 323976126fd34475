using System.Diagnostics;

namespace DallaVo.Timing
{
    /// <summary>
    /// A clock that never jumps: seconds since the Unix epoch as read once at start-up, advanced
    /// by a monotonic stopwatch from then on, so changes to the device clock do not move it.
    /// </summary>
    public static class SteadyTime
    {
        #region Private variables
        private static readonly double originUnixSeconds = UnixTime.FromDateTime(System.DateTime.UtcNow).TotalSeconds;
        private static readonly Stopwatch stopwatch = Stopwatch.StartNew();
        #endregion

        #region Public properties
        public static double Now
        {
            get { return originUnixSeconds + stopwatch.Elapsed.TotalSeconds; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// The steady time that corresponds to a Unix time. Both count from the Unix epoch, so
        /// this is the Unix time's seconds.
        /// </summary>
        public static double FromUnixTime(UnixTime unixTime)
        {
            return unixTime.TotalSeconds;
        }
        #endregion
    }
}
