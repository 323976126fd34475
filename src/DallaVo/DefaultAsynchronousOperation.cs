/*
 * Provides struct implementations of the asynchronous operation callbacks: one without a result
 * and one carrying a TData result. Each holds four delegate events, for completion, failure,
 * exception and cancellation. Constructors either take a completion callback alone or copy
 * handlers from another operation, binding delegates to that operation's methods so that calls are
 * forwarded to it. A failure with no handler is logged through the error, while an exception or
 * cancellation with no handler does nothing.
 */
using System;

namespace DallaVo
{
    /// <summary>
    /// Default implementation of <see cref="IAsynchronousOperation"/>. Publically modifiable events.
    /// </summary>
    public struct DefaultAsynchronousOperation : IAsynchronousOperation, IAsynchronousOperationFailure
    {
        /// <summary>
        /// Because this is a struct, each copy holds its own delegate fields. Subscribing on a copy
        /// does not change the original, and the original keeps the handlers it had when it was
        /// copied.
        /// </summary>
        public event Action completionAction;
        public event Action<IError> failedAction;
        public event Action<Exception> exceptionAction;
        public event Action cancelAction;

        public DefaultAsynchronousOperation(Action onCompletion)
        {
            completionAction = onCompletion;
            failedAction = null;
            exceptionAction = null;
            cancelAction = null;
        }

        /// <summary>
        /// Each handler becomes a delegate bound to a method of other, so this operation forwards
        /// every callback to other, including other's own defaults such as logging failures.
        /// </summary>
        public DefaultAsynchronousOperation(IAsynchronousOperation other)
        {
            completionAction = other.OnComplete;
            failedAction = other.OnFailed;
            exceptionAction = other.OnException;
            cancelAction = other.OnCancel;
        }

        /// <summary>
        /// Only the completion callback is replaced; failure, exception and cancellation still
        /// forward to other.
        /// </summary>
        public DefaultAsynchronousOperation(Action onCompletion, IAsynchronousOperationFailure other)
        {
            completionAction = onCompletion;
            failedAction = other.OnFailed;
            exceptionAction = other.OnException;
            cancelAction = other.OnCancel;
        }

        public void OnComplete() { completionAction?.Invoke(); }
        public void OnFailed(IError error) { if (failedAction == null) error.Log(); else failedAction(error); }
        public void OnException(Exception exception) { if (exceptionAction != null) { try { exceptionAction(exception); } catch(Exception) { throw; } } }
        public void OnCancel() { if (cancelAction != null) { cancelAction(); } }
    }

    /// <summary>
    /// Default implementation of <see cref="IAsynchronousOperation{TData}"/>. Publically modifiable events.
    /// </summary>
    public struct DefaultAsynchronousOperation<TData> : IAsynchronousOperation<TData>, IAsynchronousOperationFailure
    {
        public event Action<TData> completionAction;
        public event Action<IError> failedAction;
        public event Action<Exception> exceptionAction;
        public event Action cancelAction;

        public DefaultAsynchronousOperation(Action<TData> onCompletion)
        {
            completionAction = onCompletion;
            failedAction = null;
            exceptionAction = null;
            cancelAction = null;
        }

        /// <summary>
        /// Forwards exactly like the non-generic copy constructor, except that completion passes
        /// the TData result through.
        /// </summary>
        public DefaultAsynchronousOperation(IAsynchronousOperation<TData> other)
        {
            completionAction = other.OnComplete;
            failedAction = other.OnFailed;
            exceptionAction = other.OnException;
            cancelAction = other.OnCancel;
        }

        public DefaultAsynchronousOperation(Action<TData> onCompletion, IAsynchronousOperationFailure other)
        {
            completionAction = onCompletion;
            failedAction = other.OnFailed;
            exceptionAction = other.OnException;
            cancelAction = other.OnCancel;
        }

        public void OnComplete(TData data) { completionAction?.Invoke(data); }
        public void OnFailed(IError error) { if (failedAction == null) error.Log(); else failedAction(error); }
        public void OnException(Exception exception) { if (exceptionAction != null) { try { exceptionAction(exception); } catch (Exception) { throw; } } }

        public void OnCancel()
        {
            if (cancelAction != null)
            {
                cancelAction();
            }
        }
    }
}
