/*
 * Drives timers from Unity's Update. Timers sit in a list sorted by expiryTime, earliest first.
 * UpdateTimers walks the list from the front, fires expiries through BaseTimer.Manipulator, and
 * stops at the first timer that is not yet due. StartTimer starts a timer, inserts it by binary
 * search and subscribes to its onCancel so that cancelling removes it. A timer that restarts is
 * removed and inserted again at its new position. Awake creates the list and the manipulator, so
 * it must run before any other call. DebugInfo exposes the counters and the list.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using DallaVo.Collections.Generic;
using DallaVo.Helper;
using DallaVo.Timing.Timer;

namespace DallaVo.Timing
{
    public class TimingManager: Manager
    {
        #region comparers...
        /// <summary>
        /// Compares expiries with MonotonicTime.CompareTo, so timers with equal expiries compare as
        /// 0.
        /// </summary>
        struct CompareTimersByExpiryTimeEarliestFirst: IComparer<ITimer>
        {
            #region IComparer interface implementation
            public int Compare(ITimer timer1, ITimer timer2)
            {
                var expiry1 = timer1.expiryTime;
                var expiry2 = timer2.expiryTime;
                return expiry1.CompareTo(expiry2);
            }
            #endregion
        }
        #endregion

        #region public methods
        public override void Awake()
        {
            base.Awake();

            timersByExpiryTime = new DeferredList<ITimer>();
            manipulator = new BaseTimer.Manipulator();
        }

        protected void Update()
        {
            var time = MonotonicTime.now;

            UpdateTimers(time);
        }

        /// <summary>
        /// BinarySearch returns the index of a matching element, or the bitwise complement of the
        /// insertion point when there is no match. ~ turns -3 back into 2, which keeps the list
        /// sorted. When the expiry is equal to an existing one, the timer goes in at the matching
        /// index.
        /// </summary>
        private int CalculateInsertionIndex(List<ITimer> list, ITimer timer)
        {
            var index = timersByExpiryTime.BinarySearch(timer, compareTimersByExpiryTimeEarliestFirst);
            if (index >= 0)
                return index;
            else
                return ~index;   
        }

        private void InsertTimer(ITimer timer)
        {
            timersByExpiryTime.Insert(timer, CalculateInsertionIndex);

            // maxTimers keeps the highest list size seen. totalTimers counts every insertion,
            // including each insertion again after a restart.
            if (maxTimers < timersByExpiryTime.Count)
            {
                maxTimers = timersByExpiryTime.Count;
            }

            totalTimers++;
        }

        private bool RemoveTimer(ITimer timer)
        {
            return timersByExpiryTime.Remove(timer);
        }

        public void StartTimer<TTimer>(TTimer timer) where TTimer : BaseTimer<TTimer>
        {
            manipulator.StartTimer(timer);

            InsertTimer(timer);

			// Subscribed so that calling Cancel on the timer removes it from the list.
			timer.callbacks.onCancel += UnregisterTimer<TTimer>;
        }

        void UnregisterTimer<TTimer>(TTimer timer) where TTimer:ITimer
        {
            RemoveTimer(timer);
        }

        bool CheckForTimerExpiry(MonotonicTime currentTime, BaseTimer timer)
        {
            var expiry = timer.expiryTime;

            // Returns false for a timer that is not yet due, which tells UpdateTimers that every
            // later entry in the sorted list is not due either.
            if (currentTime >= expiry)
            {
                // Catches up on several missed periods in one pass. A 1 s repeating timer that is
                // 3.5 s overdue fires four times and ends with its next expiry 0.5 s ahead.
                do
                {
                    var state = manipulator.HandleTimerExpiry(timer);

                    switch (state)
                    {
                        case TimerState.Finished:
                            RemoveTimer(timer);
                            return true;

                        case TimerState.Restarting:
                            // Removed and inserted again so the list stays sorted by the new
                            // expiry.
                            RemoveTimer(timer);
                            InsertTimer(timer);
                            expiry = timer.expiryTime;
                            break;

                        default:
                            throw new InvalidOperationException("Timer cannot be in this state once it's expired. state=" + state);
                    }

                } while (currentTime >= expiry);

                // Returning true continues the scan, because the next timer may also be due.
                return true;
            }

            return false;
        }

        void UpdateTimers(MonotonicTime currentTime)
        {
            // Depends on the sort order, since the first timer that is not yet due ends the scan.
            foreach (BaseTimer timer in timersByExpiryTime)
            {
                var continueChecking = CheckForTimerExpiry(currentTime, timer);
                if (continueChecking == false)
                    break;
            }
        }
        #endregion

        #region Public types
        public class DebugInfo
        {
            public DebugInfo(TimingManager owner)
            {
                this.owner = owner;
            }

            public int maxTimers { get { return owner.maxTimers; } }
            public int totalTimers { get { return owner.totalTimers; } }
            public IEnumerable<ITimer> timersByExpiryTime { get { return owner.timersByExpiryTime; } }

            private TimingManager owner;
        }
        #endregion

        #region Private variables
        CompareTimersByExpiryTimeEarliestFirst compareTimersByExpiryTimeEarliestFirst;
        BaseTimer.Manipulator manipulator;
        DeferredList<ITimer> timersByExpiryTime;
        int maxTimers;
        int totalTimers;
        #endregion
    }
}
