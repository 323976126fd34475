/*
 * The acquisition counter shared by the Deferred* collections. While a collection is acquired, its
 * changes are queued here and run in their order when the last Release brings the count to zero.
 */
using System;
using System.Collections.Generic;

namespace DallaVo.Collections.Generic
{
    internal class DeferredChanges
    {
        #region Private variables
        private int acquireCount;
        private readonly List<Action> pendingChanges = new List<Action>();
        #endregion

        #region Public methods
        public void Acquire()
        {
            acquireCount++;
        }

        public void Release()
        {
            if (acquireCount == 0)
            {
                throw new InvalidOperationException("Release called without a matching Acquire.");
            }

            if (--acquireCount == 0)
            {
                // A change may itself acquire and release the collection, so the queue is walked by index.
                for (int i = 0; i < pendingChanges.Count; i++)
                {
                    pendingChanges[i]();
                }

                pendingChanges.Clear();
            }
        }

        /// <summary>
        /// Runs the change now when not acquired, otherwise queues it.
        /// </summary>
        public void Apply(Action change)
        {
            if (acquireCount == 0)
            {
                change();
            }
            else
            {
                pendingChanges.Add(change);
            }
        }

        /// <summary>
        /// Enumerates the items with the collection acquired, so changes made by the loop body wait
        /// until the loop has ended.
        /// </summary>
        public IEnumerable<T> Enumerate<T>(IEnumerable<T> items)
        {
            Acquire();
            try
            {
                foreach (T item in items)
                {
                    yield return item;
                }
            }
            finally
            {
                Release();
            }
        }
        #endregion
    }
}
