/*
 * Adds a typed proxy to the notification behaviour. The one-argument Setup is sealed and throws,
 * which forces callers to use Setup(initialiser, proxy); that overload runs the base setup and
 * then stores the proxy. OnDestroy clears the proxy before the base teardown.
 */
#pragma warning disable 1591

using DallaVo.Hierarchy;
using DallaVo.Pattern;
using System;

namespace DallaVo.UnityWrapper
{
    public abstract class BaseNotificationBehaviour<TProxy> : BaseNotificationBehaviour
        where TProxy : IProxy
    {
        #region Public methods
        public sealed override void Setup(IInitialiser initialiser)
        {
            throw new InvalidOperationException("Incorrect version of Setup() called on " + GetType());
        }

        public virtual void Setup(IInitialiser initialiser, TProxy proxy)
        {
            base.Setup(initialiser);
            this.proxy = proxy;
        }

        public override void OnDestroy()
        {
            proxy = default(TProxy);
            base.OnDestroy();
        }
        #endregion

        #region Protected variables
        protected TProxy proxy
        {
            get;
            private set;
        }
        #endregion
    }
}
