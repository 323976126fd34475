/*
 * Plays an animation clip for each selector state and tells the selector when that state starts
 * and completes. Setup registers every state's clip, by its clip name, on either an Animation
 * component or a single-clip animator, preferring the Animation component. Refresh looks up the
 * state matching the selector's current string, reports its start, and either sets the single-clip
 * animator's clip and waits for its state-change event, or plays the clip on the Animation and
 * polls until playback stops.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace DallaVo.Ui
{
	public class UiSelectorPopulatorAnimation : UiSelectorPopulator
	{
		[SerializeField]
		private State[] stateList;
		[SerializeField]
		private Animation animationObject;
		[SerializeField]
		private UiAnimatePopulatorSingleClip animateSingleClip;
		State currentState;
		/// <summary>
		/// True while a clip started on the Animation component is running; Refresh polls it to
		/// report completion.
		/// </summary>
		bool playing;
		/// <summary>
		/// Detaches a pending completion handler when the state changes before that handler has
		/// fired.
		/// </summary>
		Action unsubscribeStateChanged;
		[SerializeField]
		private bool animateAtStartup = true;

		[Serializable]
		class State
		{
			[SerializeField]
			[UiDataStorageNodeSelector.State]
			public string state;
			[SerializeField]
			public AnimationClip animation;
		}

		public override void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList)
		{
		}

		override protected bool Setup()
		{
			// With neither animation target assigned, Setup fails even when a selector and state
			// list are present.
			if (base.Setup() && stateList != null)
			{
				if (animationObject != null)
				{
					foreach (var state in stateList)
					{
						animationObject.AddClip(state.animation, state.animation.name);
					}
					return true;
				}
				else if (animateSingleClip != null)
				{
					foreach (var state in stateList)
					{
						animateSingleClip.AddClip(state.animation, state.animation.name);
					}
					return true;
				}
			}
			return false;
		}

		protected override void Refresh()
		{
			var currentStateString = selectorData.CurrentStateString;
			// This comes down to currentState != null || animateAtStartup: only the very first
			// state can skip animating, and only when animateAtStartup is false.
			var shouldAnimate = currentState != null || (currentState == null && animateAtStartup);

			if (currentState == null || currentState.state != currentStateString)
			{
				if (unsubscribeStateChanged != null)
				{
					unsubscribeStateChanged();
					unsubscribeStateChanged = null;
				}
				// No match leaves currentState null, so the next refresh runs the lookup again.
				currentState = Array.Find(stateList, item => item.state == currentStateString);
				if (currentState != null)
				{
					selectorData.OnStateStarted(currentState.state);
					if (animateSingleClip != null)
					{
						animateSingleClip.SetClip(currentState.animation);
						Action<bool> stateChangedAction = null;
						var animationData = animateSingleClip.AnimationDataStorageNode;
						var startedState = currentState.state;
						// The handler reports the state it was created for, not whatever the
						// current state is when it fires, and removes itself after its first call.
						stateChangedAction = (inconsequential) => { selectorData.OnStateComplete(startedState); animationData.stateHasChangedEvent -= stateChangedAction;};
						animationData.stateHasChangedEvent += stateChangedAction;
						unsubscribeStateChanged = () => { animationData.stateHasChangedEvent -= stateChangedAction; };
					}
					else if (shouldAnimate)
					{
						animationObject.clip = currentState.animation;
						animationObject.Play(PlayMode.StopAll);
						playing = true;
					}
				}
				else
				{
					playing = false;
				}
			}

			// Completion on the Animation path is detected by polling: the first refresh after
			// playback stops reports the state as complete.
			if (playing && !animationObject.isPlaying)
			{
				selectorData.OnStateComplete(currentState.state);
				playing = false;
			}
		}
	}
}
