// Stands in for UnityEngine.PropertyName, UnityEngine.ExposedReference<T>, UnityEngine.IExposedPropertyTable
// and UnityEngine.Playables.PlayableDirector: an exposed reference names an object that a resolver table
// (a director, set on a graph with SetResolver) maps to a scene object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct PropertyName : IEquatable<PropertyName>
    {
        /// <summary>
        /// Unity's PropertyName keeps only an integer id made from the string and compares those
        /// ids. This stub keeps and compares the text itself.
        /// </summary>
        readonly string text;
        public PropertyName(string name) { text = name ?? ""; }

        public static implicit operator PropertyName(string name) { return new PropertyName(name); }
        public static bool operator ==(PropertyName a, PropertyName b) { return a.Equals(b); }
        public static bool operator !=(PropertyName a, PropertyName b) { return !a.Equals(b); }
        public bool Equals(PropertyName other) { return (text ?? "") == (other.text ?? ""); }
        public override bool Equals(object other) { return other is PropertyName p && Equals(p); }
        public override int GetHashCode() { return (text ?? "").GetHashCode(); }
        public override string ToString() { return text ?? ""; }
    }

    public interface IExposedPropertyTable
    {
        Object GetReferenceValue(PropertyName id, out bool idValid);
    }

    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public PropertyName exposedName;
        public Object defaultValue;

        /// <summary>The object the resolver holds under exposedName, else defaultValue.</summary>
        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                var v = resolver.GetReferenceValue(exposedName, out bool valid);
                if (valid) return v as T;
            }
            return defaultValue as T;
        }
    }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        readonly Dictionary<PropertyName, Object> references = new Dictionary<PropertyName, Object>();

        public void SetReferenceValue(PropertyName id, Object value) { references[id] = value; }
        public Object GetReferenceValue(PropertyName id, out bool idValid) { idValid = references.TryGetValue(id, out var v); return v; }
    }
}
