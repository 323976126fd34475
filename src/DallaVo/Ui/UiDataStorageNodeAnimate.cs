/*
 * Holds a normalised playback time that a coroutine on the Manager moves towards 1 or 0 each frame
 * while AnimateState is Forward or Backward, and raises the end or start events once it gets
 * there. Setting Start puts the time back to 0 and lets a running coroutine stop on its next frame
 * without raising any event.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DallaVo.Ui
{
	/// <summary>
	/// A playback running from 0 to 1 (Forward) or back to 0 (Backward) over its duration, driven by
	/// the UiManager each frame; the animate populators show the normalised time.
	/// </summary>
	public class UiDataStorageNodeAnimate : UiDataStorageNode
	{
		public enum State
		{
			Start,
			Forward,
			Backward
		}

		[SerializeField]
		private float duration = 1.0f;

		private State state;
		private Coroutine playback;

		public float NormalizedPlaybackTime { get; private set; }

		/// <summary>
		/// Raised when the playback comes to rest: true at its end, false at its start.
		/// </summary>
		public event Action<bool> stateHasChangedEvent;
		public event Action reachedStartOfPlaybackEvent;
		public event Action reachedEndOfPlaybackEvent;

		public State AnimateState
		{
			get { return state; }
			set
			{
				state = value;

				if (state == State.Start)
				{
					NormalizedPlaybackTime = 0.0f;
				}
				else if (playback == null)
				{
					// Only one coroutine runs at a time. Turning from Forward to Backward part way
					// keeps the same coroutine, since Play reads state on every frame.
					playback = Manager.StartCoroutine(Play());
				}
			}
		}

		public void SetAnimationTimeValues(float animationDuration)
		{
			duration = animationDuration;
		}

		public void ReachedStartOfPlayback()
		{
			StopPlayback();
			NormalizedPlaybackTime = 0.0f;

			reachedStartOfPlaybackEvent?.Invoke();
			stateHasChangedEvent?.Invoke(false);
		}

		private void ReachedEndOfPlayback()
		{
			StopPlayback();
			NormalizedPlaybackTime = 1.0f;

			reachedEndOfPlaybackEvent?.Invoke();
			stateHasChangedEvent?.Invoke(true);
		}

		private IEnumerator Play()
		{
			while (state != State.Start)
			{
				yield return null;

				// With a duration of 0.5 and a frame time of 0.02 the step is 0.04, so going from
				// 0 to 1 takes 25 frames. A duration of zero or less reaches the end in one frame.
				float step = duration > 0.0f ? Manager.DeltaTime / duration : 1.0f;

				if (state == State.Forward)
				{
					NormalizedPlaybackTime = Mathf.Min(NormalizedPlaybackTime + step, 1.0f);
					if (NormalizedPlaybackTime >= 1.0f)
					{
						// Cleared first so that StopPlayback, called from the handler, does not
						// stop the coroutine that is calling it.
						playback = null;
						ReachedEndOfPlayback();
						yield break;
					}
				}
				else if (state == State.Backward)
				{
					NormalizedPlaybackTime = Mathf.Max(NormalizedPlaybackTime - step, 0.0f);
					if (NormalizedPlaybackTime <= 0.0f)
					{
						playback = null;
						ReachedStartOfPlayback();
						yield break;
					}
				}
			}

			playback = null;
		}

		private void StopPlayback()
		{
			if (playback != null)
			{
				Manager.StopCoroutine(playback);
				playback = null;
			}
		}

		public override void OnShutdown()
		{
			StopPlayback();
			base.OnShutdown();
		}
	}
}
