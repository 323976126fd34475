using System.Collections.Generic;

namespace DallaVo.Collections.Generic
{
    /// <summary>
    /// A dictionary whose changes wait while it is acquired (by a foreach over it, its Keys or
    /// its Values) and apply in order at the last Release. Reads always see the
    /// applied contents.
    /// </summary>
    public class DeferredDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        #region Private variables
        private readonly DeferredChanges changes = new DeferredChanges();
        #endregion

        #region Public properties
        public new TValue this[TKey key]
        {
            get { return base[key]; }
            set { changes.Apply(() => base[key] = value); }
        }

        public new IEnumerable<TKey> Keys
        {
            get { return changes.Enumerate<TKey>(base.Keys); }
        }

        public new IEnumerable<TValue> Values
        {
            get { return changes.Enumerate<TValue>(base.Values); }
        }
        #endregion

        #region Public methods
        public new void Add(TKey key, TValue value)
        {
            changes.Apply(() => base.Add(key, value));
        }

        public new void Remove(TKey key)
        {
            changes.Apply(() => base.Remove(key));
        }

        public new void Clear()
        {
            changes.Apply(() => base.Clear());
        }

        public new IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return changes.Enumerate<KeyValuePair<TKey, TValue>>((Dictionary<TKey, TValue>)this).GetEnumerator();
        }
        #endregion
    }
}
