/*
 * Moves one float toward a target at a fixed rate per second. Each Update advances CurrentValue
 * without overshooting. On the step that lands exactly on the target it runs onComplete and
 * reports Finished.
 */
using System;
using DallaVo.Execution;
using UnityEngine;

namespace DallaVo.AudioManagement
{
	public class ParameterTransition
	{
		public float CurrentValue
		{
			get;
			private set;
		}
		private readonly float deltaPerSecond;
		private readonly float targetValue;
		private event Action onComplete;

		public UpdateState Update(float timeStep)
		{
			// Example: at -80 with target 0, rate 40 and timeStep 0.5, the value becomes -60;
			// MoveTowards never passes the target, so the equality check below is exact.
			CurrentValue = Mathf.MoveTowards(CurrentValue, targetValue, deltaPerSecond * timeStep);

			if(CurrentValue == targetValue)
			{
				if(onComplete != null)
				{
					onComplete();
				}

				return UpdateState.Finished;
			}
			else
			{
				return UpdateState.Updating;
			}
		}

		public ParameterTransition(float setStartValue, float setTargetValue, float transitionDeltaPerSecond, Action setOnComplete)
		{
			CurrentValue = setStartValue;
			targetValue = setTargetValue;
			deltaPerSecond = transitionDeltaPerSecond;
			onComplete = setOnComplete;
		}
	}
}
