/*
 * Subscribes to the AppDomain unhandled-exception event on construction and unsubscribes on
 * Dispose, so the subscription lasts as long as the object is alive and not disposed.
 */
using System;

namespace DallaVo
{
    public class UnhandledExceptionHandler : IDisposable
    {
        #region Logging Configuration
        [DebugLogging.Category]
        public static readonly string logCategory = "Unhandled Exception Handler";
        #endregion // Logging Configuration

        public UnhandledExceptionHandler()
        {
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        /// <summary>
        /// Dispose must be called to detach, because the event holds this instance through its
        /// delegate.
        /// </summary>
        public void Dispose()
        {
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
        }

        void OnUnhandledException(object sender, UnhandledExceptionEventArgs arguments)
        {
            var exception = arguments.ExceptionObject as Exception;
        }
    }
}
