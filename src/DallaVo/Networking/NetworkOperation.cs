/*
 * Holds callback sets for network operations: two event-based structs for operations that report a
 * status, optionally with data, and a class that also times a session message. Each On method
 * invokes its event when it has a subscriber and does nothing otherwise. SessionResponseOperation
 * is the type that CommandSession's send methods take: it is begun before the message is processed
 * and sent, and its timing ends in OnComplete, reached directly or through OnResponse, or in
 * OnError.
 */
using System;
using DallaVo.Helper;
using DallaVo.Networking.Rest;

namespace DallaVo.Networking
{
    /// <summary>
    /// Being a struct, each copy carries its own copy of the delegate fields, so a handler added to
    /// a copy is not seen by the original and vice versa.
    /// </summary>
    public struct DefaultNetworkOperation<TStatus> : INetworkOperation<TStatus>
    {
        public event Action<TStatus> completeAction;
        public event Action<TStatus> incompleteAction;
        public event Action timeoutAction;
        public event Action<IError> failedAction;
        public event Action<Exception> exceptionAction;
        public event Action cancelAction;
        
        public void OnComplete(TStatus status)
        {
            if (completeAction != null)
            {
                completeAction(status);
            }
        }

        public void OnIncomplete(TStatus status)
        {
            if (incompleteAction != null)
            {
                incompleteAction(status);
            }
        }

        public void OnTimeout()
        {
            if (timeoutAction != null)
            {
                timeoutAction();
            }
        }

        public void OnFailed(IError error)
        {
            if (failedAction != null)
            {
                failedAction(error);
            }
        }

        public void OnException(Exception exception)
        {
            if (exceptionAction != null)
            {
                // A handler's exception is rethrown unchanged; with no subscriber the given
                // exception is dropped.
                try
                {
                    exceptionAction(exception);
                }
                catch (Exception)
                {
                    throw; 
                }
                
            }
        }

        public void OnCancel()
        {
            if (cancelAction != null)
            {
                cancelAction();
            }
        }
    }

    /// <summary>
    /// Same as the single-parameter form, except that completion also delivers the data payload.
    /// </summary>
    public struct DefaultNetworkOperation<TStatus, TData> : INetworkOperation<TStatus, TData>
    {
        public event Action<TStatus, TData> completeAction;
        public event Action<TStatus> incompleteAction;
        public event Action timeoutAction;
        public event Action<IError> failedAction;
        public event Action<Exception> exceptionAction;
        public event Action cancelAction;
        
        public void OnComplete(TStatus status, TData data)
        {
            if (completeAction != null)
            {
                completeAction(status, data);
            }
        }

        public void OnIncomplete(TStatus status)
        {
            if (incompleteAction != null)
            {
                incompleteAction(status);
            }
        }

        public void OnTimeout()
        {
            if (timeoutAction != null)
            {
                timeoutAction();
            }
        }

        public void OnFailed(IError error)
        {
            if (failedAction != null)
            {
                failedAction(error);
            }
        }

        public void OnException(Exception exception)
        {
            if (exceptionAction != null)
            {
                try
                {
                    exceptionAction(exception);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public void OnCancel()
        {
            if (cancelAction != null)
            {
                cancelAction();
            }
        }
    }

    public class SessionResponseOperation<TMessage, TMessageResponse, TTransportResponse> 
        where TMessage : ISessionMessage 
        where TMessageResponse : ISessionMessageResponse
        where TTransportResponse : ITransportResponse
    {
        public event Action<TMessage, TTransportResponse> completeAction;
        public event Action<TMessage, TTransportResponse, TMessageResponse> responseAction;
        public event Func<TMessage, TTransportResponse,bool> errorHandler;

        /// <summary>
        /// Only one handle is kept, so a second Begin before completion replaces the first timing.
        /// </summary>
        private IPerformanceCounterHandle performanceCounterHandle;
        public void Begin(TMessage message)
        {
            // The label is built from the message's runtime type, so timings are grouped per
            // message class.
            performanceCounterHandle = PerformanceCounterHelper.BeginTiming("SessionCommand(" + message.GetType()+")");
        }
        
        public void OnComplete(TMessage message, TTransportResponse transportResponse)
        {
            if (completeAction != null)
            {
                completeAction(message, transportResponse);
            }
            PerformanceCounterHelper.EndTiming(performanceCounterHandle);
        }

        public void OnResponse(TMessage message, TTransportResponse transportResponse, TMessageResponse response)
        {
            if (responseAction != null)
            {
                responseAction(message, transportResponse, response);
            }
            // Completion, and with it the end of timing, follows the response handler, so one
            // OnResponse call ends the timing once.
            OnComplete(message, transportResponse);
        }

        public bool OnError(TMessage message, TTransportResponse transportResponse)
        {
            // Timing ends before the handler runs, whatever the handler returns.
            PerformanceCounterHelper.EndTiming(performanceCounterHandle);
            
            // Without a handler the error counts as unhandled (false); with several subscribers,
            // the last one's result is returned, as for any multicast Func.
            return errorHandler != null && errorHandler(message, transportResponse);
        }
    }

    /// <summary>
    /// Fixes the type arguments to the base interfaces so that CommandSession's send methods can
    /// take one operation type for any message.
    /// </summary>
    public class SessionResponseOperation : SessionResponseOperation<ISessionMessage, ISessionMessageResponse, 
        ITransportResponse>
        
    {
    }
}
