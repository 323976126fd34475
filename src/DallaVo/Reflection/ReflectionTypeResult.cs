/*
 * Holds the output of a reflection query: the inspected type with its matching fields and
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DallaVo.Reflection
{
    public class ReflectionTypeResult : IReflectionTypeResult
    {
        public Type objectType { get; private set; }
        public IEnumerable<FieldInfo> fields { get; private set; }
        public IEnumerable<PropertyInfo> properties { get; private set; }
        
        public ReflectionTypeResult(Type objectType, IEnumerable<FieldInfo> fields, IEnumerable<PropertyInfo> properties)
        {
            this.objectType = objectType;
            this.fields = fields;
            this.properties = properties;
        }

        /// <summary>
        /// Runs onField once per entry in fields, in enumeration order; the sequence is enumerated
        /// again on every call.
        /// </summary>
        public void ForeachField(Action<FieldInfo> onField)
        {
            foreach (var field in fields)
            {
                onField(field);
            }
        }

        /// <summary>
        /// Runs onProperty once per entry in properties, enumerating the stored sequence afresh on
        /// each call.
        /// </summary>
        public void ForeachProperty(Action<PropertyInfo> onProperty)
        {
            foreach (var property in properties)
            {
                onProperty(property);
            }
        }
    }
}
