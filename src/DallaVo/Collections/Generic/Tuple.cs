/*
 * An immutable pair with value equality, usable as a dictionary key or in comparisons: Equals and
 * GetHashCode both go through the default comparers of the two element types.
 */
using System.Collections.Generic;

namespace DallaVo.Collections.Generic
{
    /// <summary>
    /// An immutable pair that compares by value, so interpolated snapshots can be compared.
    /// </summary>
    public class Tuple<T1, T2>
    {
        #region Public variables
        public readonly T1 item1;
        public readonly T2 item2;
        #endregion

        #region Public methods
        public Tuple(T1 item1, T2 item2)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Tuple<T1, T2>;
            return other != null
                && EqualityComparer<T1>.Default.Equals(item1, other.item1)
                && EqualityComparer<T2>.Default.Equals(item2, other.item2);
        }

        public override int GetHashCode()
        {
            // Combines the two hashes as h1 * 31 + h2, so equal pairs hash alike and swapped
            // elements usually differ; overflow wraps in the default unchecked context.
            return EqualityComparer<T1>.Default.GetHashCode(item1) * 31 + EqualityComparer<T2>.Default.GetHashCode(item2);
        }

        public override string ToString()
        {
            return "(" + item1 + ", " + item2 + ")";
        }
        #endregion
    }
}
