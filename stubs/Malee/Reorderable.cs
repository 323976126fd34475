// Stands in for Malee's reorderable list (namespace Malee): ReorderableAttribute only marks a field for the
// editor's list drawer; ReorderableArray<T> is a serialized list of elements.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Malee
{
    /// <summary>Draws the marked array as a reorderable list in the editor.</summary>
    public class ReorderableAttribute : PropertyAttribute
    {
        public ReorderableAttribute(string headerName, string elementNameProperty, string elementIconPath)
        {
        }
    }

    /// <summary>A serialized list of elements.</summary>
    [Serializable]
    public abstract class ReorderableArray<T>
    {
        [SerializeField]
        protected List<T> array = new List<T>();

        public T this[int index] { get { return array[index]; } set { array[index] = value; } }

        public int Count { get { return array.Count; } }
    }
}
