/*
 * Shows one panel per named selector state and slides between them. Setup builds a name-to-panel
 * map and hides every panel. Each Refresh then does one of two things. When no transition is
 * running, it picks up the selector's current state string; otherwise it advances the running
 * transition by the manager's frame time. During a transition the outgoing panel slides away by
 * the offset while the incoming panel slides in from the offset, and the selector is told when a
 * transition starts and when it completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExtendedSerialisationBehaviour;


namespace DallaVo.Ui
{
    public class UiSelectorPopulatorSlide : UiSelectorPopulator
    {
        /// <summary>
        /// Pairs a state name with the panel shown for it, and remembers the panel's resting
        /// position so sliding can return to it.
        /// </summary>
        [Serializable]
        private class State
        {
            [SerializeField, UiDataStorageNodeSelector.State] public string state;
            [SerializeField] public RectTransform transform;
            private Vector3 origin;
            private bool hasOrigin;
            
            public bool Active
            {
                get
                {
                    return transform.gameObject.activeSelf;
                }

                // The resting position is captured on activation and restored on deactivation, so
                // a panel hidden mid-slide comes back at its rest spot. Setting the same value
                // again does nothing, which keeps the captured origin stable while Refresh
                // re-activates the panel every frame.
                set
                {
                    if (Active != value)
                    {
                        if (value)
                        {
                            origin = transform.localPosition;
                            hasOrigin = true;
                        }
                        else if (hasOrigin)
                        {
                            transform.localPosition = origin;
                        }
                        
                        transform.gameObject.SetActive(value);
                    }
                }
            }

            /// <summary>
            /// Alpha 0 puts the panel at its resting position and alpha 1 at the resting position
            /// plus the offset.
            /// </summary>
            public void Offset(Vector3 offset, float alpha)
            {
                transform.localPosition = Vector3.Lerp(origin, origin + offset, alpha);
            }
        }
        
        [SerializeField] private State[] stateList;
        [SerializeField] private float duration = 1.0f;
        [SerializeField] private Vector3 offset;
        
        private Dictionary<string, State> stateMap;
        /// <summary>
        /// previousState equals currentState when no transition is running; they differ for as long
        /// as a slide is in progress.
        /// </summary>
        private State previousState;
        private State currentState;
        private string currentNode;
        private float timer;
        
        protected override bool Setup()
        {
            if (base.Setup() && stateList != null)
            {
                stateMap = new Dictionary<string, State>();
                
                foreach(var state in stateList)
                {
                    // A later entry with the same name replaces an earlier one.
                    stateMap[state.state] = state;
                    state.Active = false;
                }
                
                return true;
            }
            
            return false;
        }
        
        protected override void Refresh()
        {
            // A new target is only read between transitions, so a state change made mid-slide is
            // taken up after the current slide completes. A name with no panel leaves currentState
            // null.
            if (currentState == previousState)
            {
                var node = selectorData.CurrentStateString;
                stateMap.TryGetValue(node, out currentState);
                currentNode = node;
                timer = 0.0f;
                
                if (previousState != currentState)
                {
                    selectorData.OnStateStarted(node);
                }
            }
            
            if (previousState != currentState)
            {
                if (currentState != null)
                {
                    currentState.Active = true;
                }
                
                timer += selectorData.Manager.DeltaTime;
                
                if (timer < duration)
                {
                    // With duration 1 and timer 0.25, the outgoing panel sits a quarter of the way
                    // toward minus offset, and the incoming panel sits three quarters of the way
                    // from plus offset back to rest.
                    var alpha = timer / duration;
                                        
                    if (previousState != null)
                    {
                        previousState.Offset(-offset, alpha);
                    }
                    
                    if (currentState != null)
                    {
                        currentState.Offset(offset, 1.0f - alpha);
                    }
                }
                else
                {
                    // Once the timer reaches duration (on the first frame if duration is zero or
                    // less), the incoming panel snaps to rest and the outgoing one is hidden,
                    // which restores its position. The two fields are then made equal so the next
                    // Refresh looks for a new state.
                    if (currentState != null)
                    {
                        currentState.Offset(offset, 0.0f);
                    }
                    
                    if (previousState != null)
                    {
                        previousState.Active = false;
                    }

                    previousState = currentState;
                    selectorData.OnStateComplete(currentNode);
                }
            }
        }
    }
}
