/*
 * Checks DeferredList, DeferredHashSet and DeferredDictionary. While a collection is acquired,
 * inserts, adds and removes leave its visible contents unchanged until the last Release. Removing
 * during a foreach takes effect once the loop ends.
 */
using System.Collections.Generic;
using System.Linq;
using DallaVo.Collections.Generic;
using Xunit;

namespace Tests
{
    /// <summary>Deferred collections: changes made while acquired (or while enumerated) apply at the last release.</summary>
    public class DeferredCollectionTests
    {
        [Fact]
        public void ChangesWhileAcquiredWaitForTheLastRelease()
        {
            var list = new DeferredList<int> { 1, 3 };
            list.Acquire();
            list.Acquire();
            // The index function returns the sorted insertion point. BinarySearch returns the
            // bitwise complement of that point when the item is missing, so for 2 in [1, 3] it
            // returns ~(~1) = 1.
            list.Insert(2, (items, item) => items.BinarySearch(item) < 0 ? ~items.BinarySearch(item) : items.BinarySearch(item));
            // Remove reports true at once, yet 1 stays visible until both acquisitions are
            // released, which leaves [2, 3].
            Assert.True(list.Remove(1));
            list.Release();
            Assert.Equal(new[] { 1, 3 }, list.ToArray());
            list.Release();
            Assert.Equal(new[] { 2, 3 }, list.ToArray());

            var set = new DeferredHashSet<string> { "a" };
            set.Acquire();
            set.Add("b");
            set.Remove("a");
            Assert.Equal(new[] { "a" }, set.ToArray());
            set.Release();
            Assert.Equal(new[] { "b" }, set.ToArray());
        }

        [Fact]
        public void RemovingWhileEnumeratingIsSafeAndAppliesAfterTheLoop()
        {
            var dictionary = new DeferredDictionary<string, int> { { "a", 1 }, { "b", 2 }, { "c", 3 } };
            var seen = new List<string>();
            foreach (string key in dictionary.Keys)
            {
                seen.Add(key);
                dictionary.Remove(key);
                // The removed key is still present inside the loop; all three removals apply after
                // it.
                Assert.True(dictionary.ContainsKey(key));
            }
            Assert.Equal(3, seen.Count);
            Assert.Empty(dictionary);

            var list = new DeferredList<int> { 1, 2 };
            foreach (int item in list)
            {
                list.Remove(item);
            }
            Assert.Empty(list);
        }
    }
}
