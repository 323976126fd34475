/*
 * Snaps a list of Animators to chosen states when its timeline clip starts, activating each
 * Animator's GameObject first.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace DallaVo.Timeline
{
    [Serializable]
	public class SetAnimatorStatePlayable : PlayableBehaviour
	{
		public AnimatorState[] states;

		public void Setup(AnimatorState[] states)
		{
			this.states = states;
		}

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
			if (this.states != null)
			{
				foreach (var animState in states)
				{
					if (animState.animator != null)
					{
					    animState.animator.gameObject.SetActive(true);
						// Normalized time 1 jumps to the end of the state, and Update applies it
						// at once. In play mode, setAndDisable then turns the Animator off so it
						// stops advancing.
						animState.animator.Play(animState.stateName, animState.layer, 1f);
						animState.animator.Update(1f);

						if (Application.isPlaying && animState.setAndDisable)
						{
							animState.animator.enabled = false;
						}
					}
				}
			}
        }

        public struct AnimatorState
		{
			public Animator animator;

			public int layer;

			public string stateName;

            public bool setAndDisable;
		}
	}
}
