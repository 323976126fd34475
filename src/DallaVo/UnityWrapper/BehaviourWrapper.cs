/*
 * Extends ObjectWrapper for MonoBehaviour owners with a flag that becomes true when
 * OnApplicationQuit is passed to it and is never cleared.
 */
using System;
using UnityEngine;

namespace DallaVo.UnityWrapper
{
    internal class BehaviourWrapper<TBehaviour> : ObjectWrapper<TBehaviour>, IDisposable
        where TBehaviour : MonoBehaviour, IBehaviourWrapperEvents
    {
        #region Public methods
        public BehaviourWrapper(TBehaviour owner) : base(owner)
        {
        }
        #endregion

        #region Implemented interface IBehaviourWrapperEvents
        public bool isQuittingApplication
        {
            get;
            private set;
        }

        public void OnApplicationQuit()
        {
            isQuittingApplication = true;
        }
        #endregion
    }
}
