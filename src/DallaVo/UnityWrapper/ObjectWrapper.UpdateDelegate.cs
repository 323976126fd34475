/*
 * Maps an update phase to the owner's matching update method, as a delegate bound to that
 * instance.
 */
using System;
using DallaVo.Execution;

namespace DallaVo.UnityWrapper
{
    internal partial class ObjectWrapper<TObject>
    {
        #region Private methods
        /// <summary>
        /// The owner's update method for the phase.
        /// </summary>
        private static UpdateDelegate GetUpdateDelegate(UpdateType updateType, TObject instance)
        {
            switch (updateType)
            {
                case UpdateType.Update:
                    // The delegate is bound to instance, so calling it runs that owner's override.
                    return instance.OnUpdate;
                case UpdateType.LateUpdate:
                    return instance.OnLateUpdate;
                case UpdateType.FixedUpdate:
                    return instance.OnFixedUpdate;
                default:
                    // Any value outside the three phases throws instead of returning no delegate.
                    throw new ArgumentOutOfRangeException("updateType", updateType, "Unknown update type.");
            }
        }
        #endregion
    }
}
