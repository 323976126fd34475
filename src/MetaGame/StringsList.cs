/*
 * Asset holding an editable, reorderable list of strings, with random lookup and lookup by clamped
 * index.
 */
using System;
using Malee;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MetaGame
{
    [Serializable]
	public class StringsList : ScriptableObject {

        [Serializable]
        public class StringContainer
        {
            public string text;
        }

        [Serializable]
        public class StringsArray : ReorderableArray<StringContainer> { }

		[Reorderable(null, "String", null)]
        public StringsArray strings;

        public string GetRandomString()
        {
            // The integer Random.Range excludes its maximum, so any element can be picked. An
            // empty list gives index 0, which does not exist.
            return strings[Random.Range(0, strings.Count)].text;
        }

        public string GetString(int index)
        {
            // The index is clamped: -1 gives the first entry, and 10 in a four-item list gives the
            // last.
            return strings[Mathf.Clamp(index, 0, strings.Count - 1)].text;
        }
    }

	
}
