/*
 * Queues three pieces of work from a worker thread on the initialiser's ExecutionManager and
 * removes one before any frame runs. It then checks that the other two run in queue order, on the
 * main thread, during the next frame. Each entry logs its name with the current thread id, so a
 * match with the main thread id shows where it ran.
 */
using System.Collections.Generic;
using System.Threading;
using DallaVo.Execution;
using DallaVo.Hierarchy;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The execution queue: work queued from any thread runs on the main thread, in order, in a frame.</summary>
    public class ExecutionTests
    {
        private class ExecutionInitialiser : Initialiser { }

        private class Step : IExecutable
        {
            public readonly List<string> Log;
            public readonly string Name;
            public Step(List<string> log, string name) { Log = log; Name = name; }
            public void Execute() { Log.Add(Name + "@" + Thread.CurrentThread.ManagedThreadId); }
        }

        [Fact]
        public void WorkFromAWorkerThreadRunsInOrderOnTheMainThreadAtTheNextFrame()
        {
            World.Fresh();
            var initialiser = new GameObject("Initialiser").AddComponent<ExecutionInitialiser>();
            World.Frames(1);
            ExecutionManager manager = initialiser.ExecutionManager;
            int main = Thread.CurrentThread.ManagedThreadId;
            var log = new List<string>();
            var removed = new Step(log, "removed");

            var worker = new Thread(() =>
            {
                manager.EnqueueExecution(new Step(log, "a"));
                manager.EnqueueExecution(removed);
                manager.EnqueueExecution("b", name => log.Add(name + "@" + Thread.CurrentThread.ManagedThreadId));
            });
            worker.Start();
            worker.Join();
            // Join makes sure all three enqueues have finished; nothing has run yet because no
            // frame has passed.
            Assert.Empty(log);

            // Removed on the main thread before the frame, so "removed" never appears in the log.
            manager.RemoveExecution(removed);
            World.Frames(1);

            Assert.Equal(new[] { "a@" + main, "b@" + main }, log);
        }
    }
}
