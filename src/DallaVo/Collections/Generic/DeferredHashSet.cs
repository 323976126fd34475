using System.Collections.Generic;

namespace DallaVo.Collections.Generic
{
    /// <summary>
    /// A set whose changes wait while it is acquired (by Acquire or by a foreach over it) and apply
    /// in order at the last Release.
    /// </summary>
    public class DeferredHashSet<T> : HashSet<T>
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

        public new void Add(T item)
        {
            changes.Apply(() => base.Add(item));
        }

        public new void Remove(T item)
        {
            changes.Apply(() => base.Remove(item));
        }

        public new IEnumerator<T> GetEnumerator()
        {
            return changes.Enumerate<T>((HashSet<T>)this).GetEnumerator();
        }
        #endregion
    }
}
