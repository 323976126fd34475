/*
 * Enumeration selector that reacts to state notifications. On start or completion it parses the
 * state string and plays every configured audio trigger that matches that phase and state. On
 * completion it also runs the registered callbacks, and any callback that returns ActionState.Stop
 * is removed after it runs, so a callback can stay for a single completion or for many.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DallaVo.Ui
{
    public abstract class UiDataStorageNodeSelectorAnimationEnumeration<TEnumeration> : UiDataStorageNodeSelectorEnumeration<TEnumeration>
    {
        public class BaseAudio
        {
            public enum Phase
            {
                Started,
                Complete,
            }

            public Phase phase;
            public UiDataStorageNodeAudioClip clip;
            public TEnumeration state;
            public float delay;
        }

        /// <summary>
        /// Subclasses override this to supply triggers; the default null means no audio plays.
        /// </summary>
        protected virtual BaseAudio[] BaseAudioTriggers
        {
            get { return null; }
        }

        private List<Func<TEnumeration, ActionState>> completeActionList = new List<Func<TEnumeration, ActionState>>();
        private List<Func<TEnumeration, ActionState>> completeActionIterateList = new List<Func<TEnumeration, ActionState>>();

        public void AddStateCompleteAction(Func<TEnumeration, ActionState> action)
        {
            completeActionList.Add(action);
        }

        private void TriggerAudio(BaseAudio.Phase phase, TEnumeration state)
        {
            if (BaseAudioTriggers != null)
            {
                foreach (var baseAudioTrigger in BaseAudioTriggers)
                {
                    if (phase == baseAudioTrigger.phase)
                    {
                        // Equals is used because TEnumeration is unconstrained, so the == operator
                        // is not available for it.
                        if (state.Equals(baseAudioTrigger.state))
                        {
                            var eventData = new NotificationPlayAudioClip(baseAudioTrigger.clip.audioClipProperties, null, 0f);
                            eventData.properties.spatialBlend = 0f;
                            Manager.Trigger(eventData);
                        }
                    }
                }
            }
        }

        public override void OnStateStarted(string stateString)
        {
            base.OnStateStarted(stateString);

            var checkState = GetState(stateString);

            TriggerAudio(BaseAudio.Phase.Started, checkState);
        }

        public override void OnStateComplete(string stateString)
        {
            base.OnStateComplete(stateString);

            // Clone list as might be modified whilst enumerating
            completeActionIterateList.Clear();
            completeActionIterateList.AddRange(completeActionList);

            // The state string must be a TEnumeration name, because GetState uses Enum.Parse,
            // which throws ArgumentException otherwise.
            var checkState = GetState(stateString);

            TriggerAudio(BaseAudio.Phase.Complete, checkState);

            // Callbacks added while this loop runs only take effect on the next completion,
            // because the loop iterates the copy made above.
            foreach (var action in completeActionIterateList)
            {
                var actionState = action(checkState);

                if (actionState == ActionState.Stop)
                {
                    // Removal targets the live list, so a callback that returned Stop is not
                    // called again.
                    completeActionList.Remove(action);
                }
            }
        }

        public override void OnShutdown()
        {
            completeActionList = null;
            completeActionIterateList = null;

            base.OnShutdown();
        }
    }
}
