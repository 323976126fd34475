/*
 * Calls an UpdateDelegate through the execution handler, registered under the chosen UpdateType,
 * until the delegate returns Finished or the executor is cancelled. Instances come from Create,
 * which sets callbacks and update type. BeginExecution registers HandleUpdate, and EndExecution,
 * reached through OnComplete or OnCancel, unregisters it. The last state returned, kept in
 * currentUpdateState, is what IsExecuting reports.
 */
using DallaVo.Profiling;
using System;
using UnityEngine;

namespace DallaVo.Execution
{
  public class UpdateExecutor : BaseExecutor<UpdateExecutor>
  {
    public class Callbacks : BaseExecutor<UpdateExecutor>.Callbacks
    {
      readonly ProfilerSample profiler;

      public readonly UpdateDelegate onUpdate;
      public Callbacks(UpdateDelegate onUpdate)
      {
        this.onUpdate = onUpdate;
      }

      internal UpdateState HandleUpdate()
      {
        UpdateState state = onUpdate();
        return state;
      }
    }

    private UpdateType updateType;

    protected UpdateExecutor() { }

    protected UpdateState HandleUpdate()
    {
      // The cast relies on callbacks being this class's Callbacks, which both Create overloads
      // supply.
      currentUpdateState = (callbacks as Callbacks).HandleUpdate();

      // OnComplete runs EndExecution, which removes this delegate before Finished is returned to
      // the caller.
      if (currentUpdateState == UpdateState.Finished)
      {
        OnComplete();
      }

      return currentUpdateState;
    }

    protected override string debugInfo { get { return (callbacks as Callbacks).onUpdate.ToString(); } }

    private UpdateState currentUpdateState;
    public override bool IsExecuting { get { return currentUpdateState == UpdateState.Updating; } }

    protected override void BeginExecution(UnityAsyncExecution executionHandler)
    {
      base.BeginExecution(executionHandler);

      executionHandler.AddUpdateDelegate(HandleUpdate, updateType);
    }

    protected override void EndExecution()
    {
      // A fresh delegate from the same method group compares equal to the one added, since
      // delegate equality checks target and method.
      executionHandler.RemoveUpdateDelegate(HandleUpdate, updateType);

      base.EndExecution();
    }

    public override bool Cancel()
    {
      if (IsExecuting)
      {
        // Set before OnCancel so IsExecuting is already false while cancel subscribers run.
        currentUpdateState = UpdateState.Finished;
        OnCancel();
        return true;
      }

      throw new System.InvalidOperationException("Cannot cancel an update-executor that isn't currently executing.");
    }

    public override void Dispose()
    {
      if (IsExecuting)
        Cancel();

      base.Dispose();
    }

    public static UpdateExecutor Create(Callbacks callbacks, UpdateType updateType = UpdateType.Update)
    {
      var updateExecutor = ScriptableObject.CreateInstance<UpdateExecutor>();

      updateExecutor.callbacks = callbacks;
      updateExecutor.updateType = updateType;

      return updateExecutor;
    }

    public static UpdateExecutor Create(UpdateDelegate updateDelegate, UpdateType updateType = UpdateType.Update)
    {
      return Create(new Callbacks(updateDelegate), updateType);
    }
  }
}
