/*
 * Keeps a ScrollViewSelector showing the view named by the selector node's current state string.
 * Setup subscribes to the node's stateSetAction and Shutdown unsubscribes. The handler clears the
 * cached state, so the next Refresh selects again even if the string is unchanged.
 */
using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Ui populator to set the active scrollView in a <see cref="ScrollViewSelector"/>
    /// </summary>
    public class UiSelectorPopulatorScrollView : UiSelectorPopulator
    {
        // Serialised variables 
        [SerializeField]
        private ScrollViewSelector scrollViewSelector;
        
        // Private variables 
        private string previousState;

        protected override bool Setup()
        {
            // The handler is attached only when the base setup succeeds and a selector is
            // assigned.
            if (base.Setup() && scrollViewSelector != null)
            {
                selectorData.stateSetAction += OnStateSet;
                return true;
            }

            return false;
        }

        protected override void Shutdown()
        {
            selectorData.stateSetAction -= OnStateSet;
        }

        private void OnStateSet()
        {
            previousState = null;
        }

        // Called to refresh the selector
        protected override void Refresh()
        {
            string state = selectorData.CurrentStateString;

            // Select is skipped while the state matches the last successful one. A failed Select
            // leaves previousState unchanged, so later refreshes retry.
            if (state != previousState)
            {
                if (scrollViewSelector.Select(state))
                {
                    previousState = state;
                }
            }
        }
    }
}
