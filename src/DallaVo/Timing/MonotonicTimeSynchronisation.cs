/*
 * Holds one offset from the local steady clock to another time source, and now returns the local
 * steady time shifted by that offset. Until ResynchroniseMonotonicNow is first called, the offset
 * is zero and now equals MonotonicTime.now.
 */
#pragma warning disable 1591

using System;

namespace DallaVo.Timing
{
    // provides a monotonic time source, but synchronisable with some other absolute time
    // not a monobehaviour
    public class MonotonicTimeSynchronisation
    {
        #region Public methods
        public void ResynchroniseMonotonicNow(MonotonicTime syncTime)
        {
            MonotonicTime ourTime = MonotonicTime.now;

            // If syncTime is 100 s and the local reading is 40 s, the stored offset is 60 s, so a
            // later local reading of 45 s reads as 105 s.
            synchronisedTimeDifference = syncTime.TimeSince(ourTime);
        }
        #endregion

        #region Public properties
        public MonotonicTime now
        {
            get
            {
                MonotonicTime ourTime = MonotonicTime.now;
                return ourTime.Add(synchronisedTimeDifference);
            }
        }
        #endregion

        #region Private variables
        private TimeSpan synchronisedTimeDifference;
        #endregion
    }
}
