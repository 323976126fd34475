using System.Collections.Generic;

namespace DallaVo.Execution
{
  /// <summary>
  /// A queue of work that any thread may add to and that the main thread runs through Process.
  /// After Shutdown nothing more is queued or run.
  /// </summary>
  public class ExecutionQueue
  {
    private readonly object queueLock = new object();
    private readonly List<IExecutable> queue = new List<IExecutable>();
    private bool shutdown;

    public void Enqueue(IExecutable execution)
    {
      lock (queueLock)
      {
        if (!shutdown)
        {
          queue.Add(execution);
        }
      }
    }

    public void Remove(IExecutable execution)
    {
      lock (queueLock)
      {
        queue.Remove(execution);
      }
    }

    /// <summary>
    /// Runs, in order, as many entries as were queued when the call began. Each is taken out under
    /// the lock just before it runs, so a Remove made meanwhile still takes effect.
    /// </summary>
    public void Process()
    {
      int count;
      lock (queueLock)
      {
        count = queue.Count;
      }

      for (int i = 0; i < count; i++)
      {
        IExecutable execution;
        lock (queueLock)
        {
          if (queue.Count == 0)
          {
            return;
          }

          execution = queue[0];
          queue.RemoveAt(0);
        }

        execution.Execute();
      }
    }

    public void Shutdown()
    {
      lock (queueLock)
      {
        shutdown = true;
        queue.Clear();
      }
    }
  }
}
