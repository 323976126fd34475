using System;
using System.Collections.Generic;

namespace DallaVo.Collections.Generic
{
    /// <summary>
    /// A list whose changes wait while it is acquired (by Acquire or by a foreach over it) and apply
    /// in order at the last Release.
    /// </summary>
    public class DeferredList<T> : List<T>
    {
        #region Private variables
        private readonly DeferredChanges changes = new DeferredChanges();
        #endregion

        #region Public methods
        public void Acquire()
        {
            changes.Acquire();
        }

        public void Release()
        {
            changes.Release();
        }

        /// <summary>
        /// Inserts the item at the index that indexCalculator gives for the list as it is when the
        /// insertion is applied.
        /// </summary>
        public void Insert(T item, Func<List<T>, T, int> indexCalculator)
        {
            changes.Apply(() => base.Insert(indexCalculator(this, item), item));
        }

        /// <summary>
        /// Returns whether the item is (or, while acquired, is still) in the list.
        /// </summary>
        public new bool Remove(T item)
        {
            bool contained = Contains(item);
            changes.Apply(() => base.Remove(item));
            return contained;
        }

        public new IEnumerator<T> GetEnumerator()
        {
            return changes.Enumerate<T>((List<T>)this).GetEnumerator();
        }
        #endregion
    }
}
