/*
 * Base for asynchronous jobs built as ScriptableObjects, typed on their own subclass so every
 * callback receives the concrete executor. A UnityAsyncExecution handler starts one through
 * Manipulator.BeginExecution, which stores the handler for the subclass to schedule work on.
 * Whichever of OnComplete, OnFailed, OnException or OnCancel ends the job raises the matching
 * Callbacks event, then calls EndExecution, which clears the handler. callbacks must be assigned
 * before any of those On methods runs, as the subclass Create methods do.
 */
using UnityEngine;

namespace DallaVo.Execution
{
  public abstract class BaseExecutor<TExecutor> : UnityScriptableObject, IAsyncExecutor where TExecutor : BaseExecutor<TExecutor>
  {
    /// <summary>
    /// Each Handle method checks for subscribers first, so raising an event nobody listens to does
    /// nothing.
    /// </summary>
    public class Callbacks : IAsyncExecutorCallbacks<TExecutor>
    {
      public event System.Action<TExecutor> onCancel;
      public event System.Action<TExecutor> onComplete;

      public event System.Action<TExecutor, IError> onFailed;

      public event System.Action<TExecutor, System.Exception> onException;

      internal void HandleComplete(TExecutor executor)
      {
        if (onComplete != null)
          onComplete(executor);
      }

      internal void HandleCancel(TExecutor executor)
      {
        if (onCancel != null)
          onCancel(executor);
      }

      internal void HandleFailed(TExecutor executor, IError error)
      {
        if (onFailed != null)
          onFailed(executor, error);
      }

      internal void HandleException(TExecutor executor, System.Exception exception)
      {
        if (onException != null)
          onException(executor, exception);
      }
    }

    public Callbacks callbacks { get; protected set; }
    protected abstract string debugInfo { get; }
    public abstract bool IsExecuting { get; }

    protected UnityAsyncExecution executionHandler { get; private set; }

    /// <summary>
    /// Lets outside code start an executor, since BeginExecution itself is protected.
    /// </summary>
    public class Manipulator
    {
      public BaseExecutor<TExecutor> executor;

      public Manipulator(BaseExecutor<TExecutor> executor)
      {
        this.executor = executor;
      }

      public void BeginExecution(UnityAsyncExecution coroutineSpawner)
      {
        executor.BeginExecution(coroutineSpawner);
      }
    }

    protected virtual void BeginExecution(UnityAsyncExecution executionHandler)
    {
      this.executionHandler = executionHandler;
    }

    protected virtual void EndExecution()
    {
      executionHandler = null;
    }

    /// <summary>
    /// Subscribers run before EndExecution, while the execution handler is still set.
    /// </summary>
    public void OnComplete()
    {
      callbacks.HandleComplete(this as TExecutor);

      EndExecution();
    }

    public void OnFailed(IError error)
    {
      callbacks.HandleFailed(this as TExecutor, error);

      EndExecution();
    }

    public void OnException(System.Exception exception)
    {
      callbacks.HandleException(this as TExecutor, exception);

      EndExecution();
    }

    public void OnCancel()
    {
      callbacks.HandleCancel(this as TExecutor);

      EndExecution();
    }

    public abstract bool Cancel();

    public class DebugInfo
    {
      public BaseExecutor<TExecutor> executor;

      public DebugInfo(BaseExecutor<TExecutor> executor)
      {
        this.executor = executor;
      }

      public string info { get { return executor.debugInfo; } }
    }

    /// <summary>
    /// Hides ScriptableObject.CreateInstance when reached through an executor type; the subclasses'
    /// Create methods call ScriptableObject.CreateInstance directly instead.
    /// </summary>
    public static new TScriptable CreateInstance<TScriptable>() where TScriptable : ScriptableObject
    {
      throw new System.InvalidOperationException("Cannot instantiate using this method.");
    }
  }
}
