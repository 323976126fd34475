/*
 * Counts setup registrations. It allows one RegisterSetup before each UnregisterSetup, throws
 * InvalidOperationException on any other order, and keeps the registered type for messages.
 * Validate throws when validation is on and no setup is registered.
 */
#pragma warning disable 1591

using DallaVo.Hierarchy;
using System;

namespace DallaVo.UnityWrapper
{
    /// <summary>
    /// A mutable struct, so it must be kept in a field and called in place; a copy would keep its
    /// own count.
    /// </summary>
    public struct BehaviourSetupHandler
    {
        #region Public methods
        public void RegisterSetup(IInitialiser initialiser, Type type)
        {
            if (setupCount == 0)
            {
                this.type = type;
                setupCount++;
                return;
            }

            throw new InvalidOperationException("Cannot call Setup() more than once for " + type + ".");
        }

        public void UnregisterSetup()
        {
            if (setupCount == 1)
            {
                type = null;
                setupCount--;
                return;
            }

            throw new InvalidOperationException("Cannot call Shutdown() while not initialised");
        }

        public void Validate(string objectName)
        {
            if (enableValidation && setupCount == 0)
            {
                throw new InvalidOperationException("Setup() hasn't been called for " + type + " with name " + objectName + ".");
            }
        }
        #endregion

        #region Public variables
        /// <summary>
        /// Static, so turning it off disables the check for every handler at once.
        /// </summary>
        public static bool enableValidation = true;
        #endregion

        #region Private variables
        private Type type;
        private int setupCount;
        #endregion
    }
}
