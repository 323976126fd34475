/*
 * Manager that owns an ExecutionQueue, created in Awake, processed once per Unity Update and shut
 * down in OnShutdown before the base shutdown. The Enqueue overloads wrap plain actions, with or
 * without a data argument, in private IExecutable classes so everything passes through the same
 * queue.
 */
using UnityEngine;

namespace DallaVo.Execution
{
  public class ExecutionManager : Manager
  {
    private ExecutionQueue executionQueue;

    public override void Awake()
    {
      base.Awake();

      executionQueue = new ExecutionQueue();
    }

    protected void Update()
    {
      executionQueue.Process();
    }

    public void EnqueueExecution(IExecutable execution)
    {
      executionQueue.Enqueue(execution);
    }

    public void EnqueueExecution(System.Action executionAction)
    {
      executionQueue.Enqueue(new ExecutableAction(executionAction));
    }

    /// <summary>
    /// The data is fixed at enqueue time and passed to the action when it runs.
    /// </summary>
    public void EnqueueExecution<TData>(TData data, System.Action<TData> executionAction)
    {
      executionQueue.Enqueue(new ExecutableAction<TData>(data, executionAction));
    }

    /// <summary>
    /// Needs the same IExecutable instance that was enqueued; the wrappers made by the Action
    /// overloads are never returned, so those entries cannot be removed this way.
    /// </summary>
    public void RemoveExecution(IExecutable execution)
    {
      executionQueue.Remove(execution);
    }

    /// <summary>
    /// Called as the managed transitions from <see cref="Status.Active" /> to <see cref="Status.Shutting_Down" />.
    /// Put here any logic that must be executed prior to deactivating the manager.
    /// </summary>
    protected override void OnShutdown()
    {
      executionQueue.Shutdown();

      base.OnShutdown();
    }

    private class ExecutableAction : IExecutable
    {
      public readonly System.Action Action;

      public ExecutableAction(System.Action executeAction)
      {
        Action = executeAction;
      }
      public void Execute()
      {
        Action();
      }
    }

    private class ExecutableAction<TData> : IExecutable
    {
      public readonly TData Data;
      public readonly System.Action<TData> Action;

      public ExecutableAction(TData data, System.Action<TData> executeAction)
      {
        Data = data;

        Action = executeAction;
      }
      public void Execute()
      {
        Action(Data);
      }
    }
  }
}
