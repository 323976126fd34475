 /*
  * Timers that run on the steady clock. Start records a start point and sets expiryTime to start
  * plus duration. An outside driver checks the expiry and calls HandleExpiry through the internal
  * Manipulator, and the return value says whether the timer finished or restarted. The generic
  * layer holds a Callbacks object whose events pass the concrete timer type, and each concrete
  * timer nests its own Callbacks subclass so its constructor takes the matching events. Repeating
  * timers schedule the next expiry from the previous one, so handling a timer late does not shift
  * the following expiries. UpdateDependentTimer counts against Unity's Time.time instead, and it
  * can pause.
  */
 #pragma warning disable 1591

using System;
using DallaVo.Helper;
using DallaVo.Pattern;
using DallaVo.Serialisation;

namespace DallaVo.Timing.Timer
{
    public abstract class BaseTimer : ITimer, IHandle
    {
        #region Protected variables
        /// <summary>
        /// Set by Start. Repeating timers move it to the old expiry each time they restart.
        /// </summary>
        protected MonotonicTime startTime;
        #endregion

        #region Protected methods
        /// <summary>
        /// Runs once for each expiry that has passed. Restarting means expiryTime has been moved
        /// forward; Finished means the timer is done.
        /// </summary>
        protected abstract TimerState HandleExpiry();
        #endregion

        #region Public methods
        public abstract bool Cancel();
        #endregion

        #region Protected constructors
        protected BaseTimer(TimeSpan duration)
        {
            this.duration = duration;
        }
        #endregion

        #region Protected interface
        /// <summary>
        /// Protected, so outside code starts a timer through Manipulator.StartTimer. Calling it
        /// again restarts the timer from the current clock reading.
        /// </summary>
        protected virtual void Start()
        {
            startTime = MonotonicTime.now;

            // A timer started at 10 s with a 3 s duration expires at 13 s.
            expiryTime = this.startTime.Add(duration);
        }
        #endregion

        #region Implemented interface IBaseTimer
        public virtual MonotonicTime expiryTime
        {
            get;
            protected set;
        }

        public TimeSpan duration
        {
            get;
            protected set;
        }

        /// <summary>
        /// Expiry minus now with no clamp, so the result is negative once the expiry has passed.
        /// </summary>
        public virtual TimeSpan timeRemaining {
            get {
                var now = MonotonicTime.now;
                return expiryTime.TimeSince(now);
            }
        }

        ///<summary>
        ///Time elapsed as a 0.0-1.0 float (i.e. 75% through is 0.75).
        ///</summary>

        [SerialiseIgnore]
        public float NormalizedTime
        {
            // Computes (duration - remaining) / duration in milliseconds. With a 4000 ms duration
            // and 1000 ms left, it returns 3000 / 4000 = 0.75. A difference of zero or less
            // returns 0. At 500 ms past expiry, remaining is -500 and the result is 4500 / 4000 =
            // 1.125.
            get
            {
                var durationInMilliseconds = duration.TotalMilliseconds;
                var timeRemainingInMillisecons = timeRemaining.TotalMilliseconds;
                var difference = durationInMilliseconds - timeRemainingInMillisecons;
                   
                if (difference > 0)
                {
                    return (float) (difference / durationInMilliseconds);
                }

                return 0.0f;
            }
        }
        #endregion

        #region object overrides
        public override string ToString()
        {
            return TypeHelper.GetStringForSerialisableData(this);
        }
        #endregion

        #region internal classes
        /// <summary>
        /// Gives TimingManager access to the protected Start and HandleExpiry without making them
        /// public.
        /// </summary>
        internal class Manipulator
        {
            public void StartTimer(BaseTimer timer)
            {
                timer.Start();
            }

            public TimerState HandleTimerExpiry(BaseTimer timer)
            {
                return timer.HandleExpiry();
            }
        }
        #endregion
    }

    /// <summary>
    /// TTimer is the concrete timer class itself, so this can be cast to TTimer and callbacks
    /// receive the concrete type.
    /// </summary>
    public class BaseTimer<TTimer>: BaseTimer
        where TTimer : BaseTimer<TTimer>
    {
        #region Public variables
		/// <summary>
		/// Set once by the constructor; HandleExpiry and Cancel invoke through it.
		/// </summary>
		[SerialiseIgnore]
		public Callbacks callbacks
		{
			get;
			private set;
		}
		#endregion

		#region Public classes
		public class Callbacks: ITimerCallbacks<TTimer>
		{
            #region constructors
            /// <summary>
            /// Protected, so instances come from each timer's nested Callbacks subclass. onCancel
            /// may be left null.
            /// </summary>
            protected Callbacks(Action<TTimer> onExpiry, Action<TTimer> onCancel = null)
            {
                this.onExpiry = onExpiry;
                this.onCancel = onCancel;
            }
            #endregion

            /// <summary>
            /// These are events, so more handlers can be added after construction.
            /// TimingManager.StartTimer adds its unregister handler to onCancel.
            /// </summary>
            public event Action<TTimer> onExpiry;
			public event Action<TTimer> onCancel;

			/// <summary>
			/// The null-conditional invoke makes an expiry with no subscribers do nothing.
			/// </summary>
			internal void HandleExpiry(TTimer timer)
			{
				onExpiry?.Invoke(timer);
			}

			internal void HandleCancel(TTimer timer)
			{
				onCancel?.Invoke(timer);
			}
        }
        #endregion

        #region protected constructors
        protected BaseTimer(TimeSpan duration, Callbacks callbacks): base(duration)
		{
			this.callbacks = callbacks;
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Default single-expiry behaviour: fire onExpiry once and report Finished so the driver
		/// removes the timer.
		/// </summary>
		protected override TimerState HandleExpiry()
		{
			callbacks.HandleExpiry((TTimer)this);
			return TimerState.Finished;
		}

		/// <summary>
		/// Only notifies the onCancel subscribers, and this implementation returns true. Removal
		/// from the manager happens in the handler it subscribed.
		/// </summary>
		public override bool Cancel()
		{
			callbacks.HandleCancel((TTimer)this);
			return true;
		}
		#endregion
	}

	/// <summary>
	/// numRepeats counts the expiries after the first. With numRepeats 2, the first and second
	/// expiries drop repeatsRemaining to 1 and then 0 and restart; the third fires onExpiry, then
	/// onComplete, and finishes.
	/// </summary>
	public class FiniteRepeatTimer : BaseTimer<FiniteRepeatTimer>
	{
		#region public variables
		public int numRepeats
		{
			get;
			private set;
		}

		public int repeatsRemaining
		{
			get;
			private set;
        }
        #endregion

        #region public classes
        /// <summary>
        /// Hides the base Callbacks with new so the constructor requires this subclass, which makes
        /// the cast to Callbacks in HandleExpiry hold.
        /// </summary>
        new public class Callbacks: BaseTimer<FiniteRepeatTimer>.Callbacks
        {
            #region constructors
            public Callbacks(Action<FiniteRepeatTimer> onExpiry, Action<FiniteRepeatTimer> onComplete = null, Action<FiniteRepeatTimer> onCancel = null): base(onExpiry, onCancel)
            {
                this.onComplete = onComplete;
            }
            #endregion

            public event Action<FiniteRepeatTimer> onComplete;

			internal void HandleComplete(FiniteRepeatTimer timer)
			{
				onComplete?.Invoke(timer);
			}
        }
        #endregion

        #region public constructors
        public FiniteRepeatTimer(TimeSpan duration, int numRepeats, Callbacks callbacks): base(duration, callbacks)
        {
            this.numRepeats = numRepeats;
            repeatsRemaining = numRepeats;
        }
        #endregion

        #region protected methods
        protected override TimerState HandleExpiry()
        {
            // this needs to be done before we check for the last repeat, so that last repeat callback is the 'complete' callback
            base.HandleExpiry();

            if (repeatsRemaining > 0)
            {
                repeatsRemaining--;

                // The next expiry is the old expiry plus duration, not now plus duration. If
                // handling runs 50 ms late, the following expiry still keeps the original
                // schedule.
                startTime = expiryTime;
                expiryTime = expiryTime.Add(duration);

                return TimerState.Restarting;
            }
            else
            {
                ((Callbacks)callbacks).HandleComplete(this);
                return TimerState.Finished;
            }
        }
        #endregion
	}

	public class InfiniteRepeatTimer : BaseTimer<InfiniteRepeatTimer>
	{
        new public class Callbacks : BaseTimer<InfiniteRepeatTimer>.Callbacks
        {
            public Callbacks(Action<InfiniteRepeatTimer> onExpiry, Action<InfiniteRepeatTimer> onCancel = null) : base(onExpiry, onCancel)
            {
            }
        } 

		public InfiniteRepeatTimer(TimeSpan duration, Callbacks callbacks): base(duration, callbacks)
		{
		}

		/// <summary>
		/// Never reports Finished. Each expiry moves the schedule forward by one duration from the
		/// previous expiry.
		/// </summary>
		protected override TimerState HandleExpiry()
		{
			base.HandleExpiry();

			startTime = expiryTime;
			expiryTime = expiryTime.Add(duration);

			return TimerState.Restarting;
		}
	}
    
	/// <summary>
	/// Inherits the generic HandleExpiry, so it fires onExpiry once and finishes.
	/// </summary>
	public class OneShotTimer : BaseTimer<OneShotTimer>
	{
        new public class Callbacks : BaseTimer<OneShotTimer>.Callbacks
        {
            public Callbacks(Action<OneShotTimer> onExpiry, Action<OneShotTimer> onCancel = null) : base(onExpiry, onCancel)
            {
            }
        }

        public OneShotTimer(TimeSpan duration, Callbacks callbacks): base(duration, callbacks)
		{
		}
	}

	/// <summary>
	/// Remaining time is measured against UnityEngine.Time.time, which follows Unity's scaled frame
	/// time, not the steady clock.
	/// </summary>
	public class UpdateDependentTimer : BaseTimer<UpdateDependentTimer>
	{
		#region Public classes
        new public class Callbacks : BaseTimer<UpdateDependentTimer>.Callbacks
        {
            public Callbacks(Action<UpdateDependentTimer> onExpiry, Action<UpdateDependentTimer> onCancel = null) : base(onExpiry, onCancel)
            {
            }
        }
        #endregion
        #region Public constructors
        public UpdateDependentTimer(TimeSpan duration, Callbacks callbacks): base(duration, callbacks)
		{
			// Taken at construction and not in Start, so time that passes before the timer is
			// started already counts.
			timeStarted = UnityEngine.Time.time;
		}
		#endregion
        #region Public properties
        public override TimeSpan timeRemaining
		{
			get
			{
				if (IsPaused)
				{
					return timeRemainingOnPause;
				}
				else
				{
					// Remaining is start plus paused time plus duration minus Time.time. Started
					// at 10 s, with 3 s paused, a 5 s duration and now at 15 s, it gives 10 + 3 +
					// 5 - 15 = 3 s.
					return TimeSpan.FromSeconds(timeStarted + totalTimePaused + duration.TotalSeconds - UnityEngine.Time.time);
				}
			}
		}

		/// <summary>
		/// Recomputed on every read by laying the remaining Unity time onto the steady clock. While
		/// the timer is paused, remaining stays fixed and now advances, so the expiry moves later.
		/// </summary>
		public override MonotonicTime expiryTime
		{
			get
			{
				return MonotonicTime.now.Add(timeRemaining);
			} protected set
			{
				// just set the capability to disable a compiler warning, this is not used
				base.expiryTime = value;
			}
		}

		public bool IsPaused
		{
			get; private set;
		}
		#endregion
		#region Public methods
		/// <summary>
		/// A call with the current state returns early, so each pause and resume pair adds its
		/// paused time once.
		/// </summary>
		public void PauseTimer(bool pause)
		{
			if (pause == IsPaused)
			{
				return;
			}

			if (pause)
			{
				// Frozen so timeRemaining stays constant while the timer is paused.
				timeRemainingOnPause = timeRemaining;
				timeOnPause = UnityEngine.Time.time;
			}
			else
			{
				// Paused at 12 s and resumed at 15 s adds 3 s to the total.
				totalTimePaused += (UnityEngine.Time.time - timeOnPause);
			}

			IsPaused = pause;
		}
        #endregion
        #region Protected variables
        protected double timeStarted;
        #endregion

		#region Private variables
		TimeSpan timeRemainingOnPause;
		double timeOnPause;
		/// <summary>
		/// Adds up every pause over the timer's life and is never reset.
		/// </summary>
		double totalTimePaused;
		#endregion
	}
}
