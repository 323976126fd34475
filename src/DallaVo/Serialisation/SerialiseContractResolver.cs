/*
 * Replaces Json.NET's member selection with the Serialise* attribute rules: the selected fields
 * come first, then the selected non-indexer properties, each marked readable or writable by what
 * the member allows. Instance is one shared resolver that JsonDotNetHelper puts in its settings.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DallaVo.Serialisation
{
    /// <summary>
    /// A Json.NET contract that serialises the members the Serialise* attributes select (see
    /// System.TypeExtensions.GetSerialisableFields and GetSerialisableProperties).
    /// </summary>
    public class SerialiseContractResolver : DefaultContractResolver
    {
        public static readonly SerialiseContractResolver Instance = new SerialiseContractResolver();

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var properties = new List<JsonProperty>();

            foreach (FieldInfo field in type.GetSerialisableFields())
            {
                JsonProperty property = CreateProperty(field, memberSerialization);
                property.Readable = true;
                // Readonly fields are still written to JSON but never set when reading.
                property.Writable = !field.IsInitOnly;
                properties.Add(property);
            }

            foreach (PropertyInfo propertyInfo in type.GetSerialisableProperties())
            {
                // Indexers take arguments, so they have no single value to serialise.
                if (propertyInfo.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                JsonProperty property = CreateProperty(propertyInfo, memberSerialization);
                // A get-only property is written but never read back; a set-only one is read but
                // never written.
                property.Readable = propertyInfo.GetMethod != null;
                property.Writable = propertyInfo.SetMethod != null;
                properties.Add(property);
            }

            return properties;
        }
    }
}
