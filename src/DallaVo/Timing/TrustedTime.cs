#pragma warning disable 1591

using DallaVo.Debugging;

namespace DallaVo.Timing
{
	public class TrustedTime : IMonotonicTimeSynchronisation, IDebugLogType
	{
		#region Private methods
		private void EndAcquisition(double startSteadyTime, double acquiredRemoteTime)
		{
			lock (this)
			{
				// aquisition complete to our high level server, work out our actual steady time synchronised with the remote time...

				double steadyEndTime = SteadyTime.Now;
				double timeTakenToAquire = steadyEndTime - startSteadyTime;

				// try to validate the acquired time and check it against our steady time origin
				if (timeTakenToAquire <= MaximumAcquistionDuration)
				{
					// calculate acceptable round trip time
					double currentOffset = timeTakenToAquire / 2f;

					// calculate drift maximum for the acceptable offset
					double stepsSinceLastAcquisition = steadyEndTime - minimumAcquisitionOffsetSteadyTime;
					double driftAmount = MaximumDriftRate * stepsSinceLastAcquisition;
					var offsetAdjustedForDrift = minimumAcquisitionOffset + driftAmount;

					if (currentOffset < offsetAdjustedForDrift)
					{
						// calculate the actual remote time at the point we received the last message, and update our difference...
						double realCurrentRemoteTime = (acquiredRemoteTime + currentOffset);

						// we've got a new lowest RTT
						SteadyDifference = realCurrentRemoteTime - steadyEndTime;
						minimumAcquisitionOffset = currentOffset;
						minimumAcquisitionOffsetSteadyTime = steadyEndTime;
					}
				}

				if (TryGetRealTime(out double realTime))
				{
					var synchronisationPoint = MonotonicTime.FromUnix(UnixTime.FromSeconds(realTime));
					monotonicTimeSynchronisation.ResynchroniseMonotonicNow(synchronisationPoint);
				}
			}
		}
		#endregion

		#region Public methods

		public IAcquisition StartAcquisition()
		{
			return new AcquisitionHandle(this, SteadyTime.Now);
		}

		public bool TryGetRealTime(out double realTime)
		{
			if (minimumAcquisitionOffsetSteadyTime > 0f)
			{
				// now is an imprecise reading of 'steady time' now, use an estimate...
				double now = SteadyTime.Now;

				// apply the steady difference to get an approximation of real now...
				realTime = now + SteadyDifference;
				return true;
			}
			else
			{
				// don't return a valid value, we don't know
				realTime = 0f;
				return false;
			}
		}
		#endregion

		#region IMonotonicTimeSynchronisation interface implementation

		public MonotonicTime synchronisedMonotonicNow
		{
			get
			{
				return monotonicTimeSynchronisation.now;
			}
		}
		#endregion

		#region Public properties
		public double SteadyDifference
		{
			get; private set;
		}
		#endregion

		#region Private classes
		private class AcquisitionHandle : IAcquisition
		{
			public readonly TrustedTime Owner;
			public readonly double Time;

			#region IAcquisition interface implementation
			public void Complete(double acquiredTime)
			{
				Owner.EndAcquisition(Time, acquiredTime);
			}
			#endregion

			#region constructors
			public AcquisitionHandle(TrustedTime trustedTime, double startTime)
			{
				Time = startTime;
				Owner = trustedTime;
			}
			#endregion
		}

		public interface IAcquisition
		{
			void Complete(double endTime);
		}
		#endregion

		#region Private variables

		// this margin represents a bound for how fast we believe our
		// local clock is drifting versus the monotonic one.
		const double MaximumDriftRate = 6.944444444444444e-05D;

		const double MaximumAcquistionDuration = 30.0D;

		double minimumAcquisitionOffset = double.PositiveInfinity;
		double minimumAcquisitionOffsetSteadyTime;

		// separated out for implementation reasons:
		MonotonicTimeSynchronisation monotonicTimeSynchronisation = new MonotonicTimeSynchronisation();
		#endregion
	}
}
