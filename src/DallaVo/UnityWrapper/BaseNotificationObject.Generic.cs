/*
 * Typed-proxy version of BaseNotificationObject. Create<TController>(initialiser, proxy) makes the
 * instance through CreateInstance and calls the two-argument Setup, which runs the base setup and
 * then stores the proxy. The one-argument Setup is sealed and throws so the proxy cannot be
 * skipped. Dispose clears the proxy before the base disposal.
 */
#pragma warning disable 1591

using System;
using DallaVo.Hierarchy;
using DallaVo.Pattern;
using UnityEngine;

namespace DallaVo.UnityWrapper
{
    public abstract class BaseNotificationObject<TProxy> : BaseNotificationObject
       where TProxy : IProxy
    {
        #region Private methods
        private static TObject Create<TObject>(IInitialiser initialiser) where TObject : BaseNotificationObject
        {
            throw new InvalidOperationException("Call Create(initialiser, proxy) instead.");
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Sealed, so subclasses cannot bring back a setup without a proxy.
        /// </summary>
        protected sealed override void Setup(IInitialiser initialiser)
        {
            throw new InvalidOperationException("Incorrect version of Setup() called.");
        }
        #endregion

        #region Public methods
        public virtual void Setup(IInitialiser initialiser, TProxy proxy)
        {
            base.Setup(initialiser);
            this.proxy = proxy;
        }

        public override void Dispose()
        {
            proxy = default(TProxy);
            base.Dispose();
        }

        public static TController Create<TController>(IInitialiser initialiser, TProxy proxy) where TController : BaseNotificationObject<TProxy>
        {
            var instance = CreateInstance<TController>();

            instance.Setup(initialiser, proxy);

            return instance;
        }
        #endregion

        #region Protected variables
        protected TProxy proxy { get; private set; }
        #endregion
    }
}
