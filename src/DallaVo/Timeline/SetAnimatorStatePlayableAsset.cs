/*
 * Holds a serialized list of animator state entries with exposed Animator references. When the
 * playable is built, it resolves them into the runtime AnimatorState array for
 * SetAnimatorStatePlayable. OnAfterDeserialize records the list size once, and OnValidate compares
 * against it to spot growth of the list. When the list grows, any entry whose animator reference
 * repeats the one before it has that reference cleared.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using System.Collections.Generic;


namespace DallaVo.Timeline
{
    public class SetAnimatorStatePlayableAsset : PlayableAsset, ISerializationCallbackReceiver
	{
		[Serializable]
		public struct AnimatorStateReference
		{
			[HideInInspector]
			public bool error;

			public ExposedReference<Animator> animator;

			public int layer;

			public string stateName;

            public bool setAndDisable;
		}

		[SerializeField]
		public List<AnimatorStateReference> animatorStates;

		private bool initialised;

		private int arraySize;

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			var playable = ScriptPlayable<SetAnimatorStatePlayable>.Create(graph);

            if (this.animatorStates != null && this.animatorStates.Count > 0)
            {
                // An empty or null list skips Setup, so the playable changes no Animator. An
                // unresolved reference gives a null animator, which the playable skips.
                SetAnimatorStatePlayable.AnimatorState[] states = new SetAnimatorStatePlayable.AnimatorState[animatorStates.Count];
                IExposedPropertyTable exposedReferenceResolver = graph.GetResolver();
                for (int i = 0; i < this.animatorStates.Count; ++i)
                {
                    AnimatorStateReference stateRef = this.animatorStates[i];
                    states[i].animator = stateRef.animator.Resolve(exposedReferenceResolver);
                    states[i].layer = this.animatorStates[i].layer;
                    states[i].stateName = this.animatorStates[i].stateName;
                    states[i].setAndDisable = this.animatorStates[i].setAndDisable;
                }
                playable.GetBehaviour().Setup(states);
            }

			return playable;
		}

        #region boilerplate

        public void OnBeforeSerialize()
        {
            
        }

        public void OnAfterDeserialize()
        {
            // Only the first deserialization records the count. initialised is a private field
            // Unity does not serialize, so this runs once per instance.
            if (!initialised)
            {
                initialised = true;
                arraySize = animatorStates.Count;
            }
        }

		private void OnValidate()
		{
			if (initialised && arraySize != animatorStates.Count)
			{
				if (animatorStates.Count > arraySize)
				{
					int i = animatorStates.Count;
                    // Walks from the last entry down to the second, clearing any entry's exposed
                    // name that equals the one before it. Growing [A, B] to [A, B, B] clears the
                    // third entry's reference.
                    while (--i >= 1)
                    {
                        var previous = animatorStates[i];
						if (animatorStates[i].animator.exposedName == animatorStates[i - 1].animator.exposedName)
                        {
                            previous.animator.exposedName = null;
						}
					    animatorStates[i] = previous;
					}
				}
			   	// The size is recorded after shrinking too, so the next validation compares
			   	// against the current count.
			   	arraySize = animatorStates.Count;
			}
		}

        #endregion
	}
}
