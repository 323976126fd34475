/*
 * Runs an IEnumerator as a Unity coroutine, unrolling nested enumerators on its own stack and
 * reporting through the base callbacks. Create stores the enumerator and callbacks. BeginExecution
 * asks the handler for a coroutine over UpdateEnumeratorCoroutine, which calls OnComplete when its
 * stack empties or OnException when a step throws. Either path ends in EndExecution, which asks
 * the handler to cancel this executor's coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using DallaVo.Profiling;
using UnityEngine;

namespace DallaVo.Execution
{
  public class CoroutineExecutor : BaseExecutor<CoroutineExecutor>
  {
    private Coroutine unityCoroutine = null;

    private IEnumerator initialEnumerator = null;

    public override bool IsExecuting { get { return unityCoroutine != null; } }

    protected override void BeginExecution(UnityAsyncExecution executionHandler)
    {
      try
      {
        // UpdateEnumeratorCoroutine is an iterator, so this call runs none of its body; failures
        // caught below come from scheduling, not from the wrapped enumerator.
        var coroutine = UpdateEnumeratorCoroutine();

        base.BeginExecution(executionHandler);

        unityCoroutine = executionHandler.CreateCoroutineForExecutor(coroutine, this);
      }
      catch (System.Exception e)
      {
        OnException(e);

        unityCoroutine = null;
      }
    }

    protected override void EndExecution()
    {
      executionHandler.CancelCoroutineExecutor(this);

      base.EndExecution();

      unityCoroutine = null;
    }

    public class Callbacks : BaseExecutor<CoroutineExecutor>.Callbacks { }

    /// <returns>A coroutine that is details with enumerating the yield statements within the enumerator created within this instantiation.</returns>
    private IEnumerator UpdateEnumeratorCoroutine()
    {
      // Nested enumerators run to the end before their parent resumes: if the outer yields an
      // inner that yields a WaitForSeconds and then ends, the inner is pushed, the WaitForSeconds
      // goes to Unity, the finished inner is popped, and the outer continues.
      Stack<IEnumerator> currentEnumerators = new Stack<IEnumerator>();

      currentEnumerators.Push(initialEnumerator);

      while (currentEnumerators.Count > 0)
      {
        IEnumerator current = currentEnumerators.Peek();

        bool moved;
        try
        {
          // Kept in its own try because C# forbids yield return inside a try block that has a
          // catch clause.
          moved = current.MoveNext();
        }
        catch (System.Exception e)
        {
          OnException(e);

          unityCoroutine = null;

          yield break;
        }

        if (moved)
        {
          object yieldedObject = current.Current;

          YieldInstruction instruction = yieldedObject as YieldInstruction;

          if (instruction != null)
          {
            yield return instruction;
          }
          else
          {
            IEnumerator nextEnumerator = yieldedObject as IEnumerator;
            if (nextEnumerator != null)
            {
              // No frame is yielded on a push, so the inner enumerator takes its first step in the
              // same frame.
              currentEnumerators.Push(nextEnumerator);
            }
            else
            {
              yield return null;
            }
          }
        }
        else
        {
          currentEnumerators.Pop();
        }
      }

      OnComplete();
    }

    public override void Dispose()
    {
      // Guarded because Cancel throws when nothing is executing.
      if (IsExecuting)
        Cancel();

      base.Dispose();
    }

    public override bool Cancel()
    {
      if (IsExecuting)
      {
        OnCancel();

        unityCoroutine = null;

        return true;
      }

      throw new System.InvalidOperationException("Cannot cancel a coroutine that isn't currently executing.");
    }

    public static CoroutineExecutor Create(IEnumerator enumerator, CoroutineExecutor.Callbacks callbacks)
    {
      var coroutine = ScriptableObject.CreateInstance<CoroutineExecutor>();

      coroutine.callbacks = callbacks;
      coroutine.initialEnumerator = enumerator;

      return coroutine;
    }

    protected override string debugInfo { get { return initialEnumerator.ToString(); } }
  }
}
