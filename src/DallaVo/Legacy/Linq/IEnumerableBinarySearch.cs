using System;
using System.Collections.Generic;
using System.Linq;

namespace DallaVo.Legacy.Linq
{
    public static class IEnumerableBinarySearch
    {
        public static int BinarySearch<TElement, TKey>(this IEnumerable<TElement> elements, TKey key, int minIndex,
            int maxIndex, Func<TKey, TElement, int> comparer)
        {
            if (minIndex > maxIndex)
            {
                throw new ArgumentOutOfRangeException("Cannot perform a binary-search when maxIndex < minIndex, minIndex=" + minIndex +
                                                      ", maxIndex=" + maxIndex);
            }

            var minValue = elements.ElementAt(minIndex);

            var compareWithMin = comparer.Invoke(key, minValue);

            // Key is outside lower boundary of array
            if (compareWithMin < 0)
            {
                return ~minIndex;
            }

            var maxValue = elements.ElementAt(maxIndex);

            var compareWithMax = comparer.Invoke(key, maxValue);

            // Key is outside upper boundary of array
            if (compareWithMax > 0)
            {
                return ~(maxIndex + 1);
            }

            while (minIndex <= maxIndex)
            {
                // Don't forget to protect against potential integer overflow, typically this
                // is safe because we limit array sizes to Int32.MaxValue. A good binary search
                // implementation would check for possible overflow: stackoverflow.com/q/26500293
                int midIndex = (minIndex + maxIndex) / 2;

                var midValue = elements.ElementAt(midIndex);

                var compareMid = comparer.Invoke(key, midValue);

                // Key is lesser than element at current iteration
                if (compareMid < 0)
                {
                    maxIndex = midIndex - 1;
                }
                // Key is greater than element at current iteration
                else if (compareMid > 0)
                {
                    minIndex = midIndex + 1;
                }
                // Key is equal to element at current iteration
                else
                {
                    return midIndex;
                }
            }

            // Couldn't find the key in the array, return the insert point as a bitwise complement
            // so that element-lookup and index-insert-based methods have persistent interfaces.
            return ~minIndex;
        }

        public static int BinarySearch<TData, TKey>(this IEnumerable<TData> inputArray, TKey key,
            Func<TKey, TData, int> comparer)
        {
            var size = inputArray.Count();
            if (size == 0)
            {
                return -1;
            }

            var maxIndex = size - 1;
            return inputArray.BinarySearch(key, 0, maxIndex, comparer);
        }
    }
}
