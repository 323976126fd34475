/*
 * Reflection helpers over System.Type that find fields, properties, attributes and types. Six
 * private predicates test whether a type, field or property carries an attribute, and the public
 * filters apply them lazily to whatever GetFields or GetProperties returns. GetSerialisableFields
 * and GetSerialisableProperties combine those filters: a type marked SerialiseOptInAttribute keeps
 * only public members marked SerialiseIncludeAttribute, any other type keeps public members not
 * marked SerialiseIgnoreAttribute, and in both cases non-public members marked
 * SerialiseIncludeAttribute are appended. The remaining methods scan loaded assemblies for
 * assignable types, check for concrete implementations or an exact interface, and return typed
 * attributes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DallaVo;

namespace System
{
    /// <summary>
    /// A collection of extension methods related to Type.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// Determines whether this type has the specified attribute type.
        /// </summary>
        private static bool WithAttribute(
            System.Type attributeType,
            System.Type objectType)
        {
            // Passing true asks reflection for inherited attributes too; the result is true as
            // soon as at least one instance is found.
            return objectType.GetCustomAttributes(attributeType, true).Length > 0;
        }

        /// <summary>
        /// Determines whether this type has the specified attribute type.
        /// </summary>
        private static bool WithAttribute(
            System.Type attributeType,
            FieldInfo field)
        {
            return field.GetCustomAttributes(attributeType, true).Length > 0;
        }

        /// <summary>
        /// Determines whether this type has the specified attribute type.
        /// </summary>
        private static bool WithAttribute(
            System.Type attributeType,
            PropertyInfo property)
        {
            return property.GetCustomAttributes(attributeType, true).Length > 0;
        }

        /// <summary>
        /// Determines whether this type doesn't have the specified attribute type.
        /// </summary>
        private static bool WithoutAttribute(
            System.Type attributeType,
            System.Type objectType)
        {
            // Negation of the matching WithAttribute overload; the Without filters use it to drop
            // marked members.
            return !WithAttribute(attributeType, objectType);
        }

        /// <summary>
        /// Determines whether this type doesn't have the specified attribute type.
        /// </summary>
        private static bool WithoutAttribute(
            System.Type attributeType,
            FieldInfo field)
        {
            return !WithAttribute(attributeType, field);
        }

        /// <summary>
        /// Determines whether this type doesn't have the specified attribute type.
        /// </summary>
        private static bool WithoutAttribute(
            System.Type attributeType,
            PropertyInfo property)
        {
            return !WithAttribute(attributeType, property);
        }

        /// <summary>
        /// Gets the matching attributes by field info.
        /// </summary>
        public static IDictionary<FieldInfo, TAttribute[]> GetMatchingAttributesByFieldInfo<TAttribute>(
            this System.Type objectType,
            BindingFlags bindingFlags) where TAttribute : System.Attribute
        {
            // Fields come from one GetFields call, so bindingFlags alone decide whether static,
            // non-public or inherited fields are considered.
            var fields = objectType.GetFields(bindingFlags);

            IDictionary<FieldInfo, TAttribute[]> matchingAttributes =
                new Dictionary<FieldInfo, TAttribute[]>();

            foreach (var field in fields)
            {
                var attributes = field.GetCustomAttributes(typeof(TAttribute), true);
                // Fields with no matching attribute get no key at all, so callers test membership
                // rather than look for an empty array; a field with two matching attributes maps
                // to a two-element array.
                if (attributes.Length > 0)
                {
                    // Cast array of object to TAttribute
                    TAttribute[] typedAttributes = (TAttribute[])attributes;

                    matchingAttributes.Add(field, typedAttributes);
                }
            }

            // An empty dictionary, not null, comes back when no field matches.
            return matchingAttributes;
        }

        /// <summary>
        /// Gets the matching attributes by property info.
        /// </summary>
        public static IDictionary<PropertyInfo, TAttribute[]> GetMatchingAttributesByPropertyInfo<TAttribute>(
            this System.Type objectType,
            BindingFlags bindingFlags) where TAttribute : System.Attribute
        {
            // Mirrors the field version for properties, with the same rule that unmatched members
            // get no key.
            var properties = objectType.GetProperties(bindingFlags);

            IDictionary<PropertyInfo, TAttribute[]> matchingAttributes =
                new Dictionary<PropertyInfo, TAttribute[]>();

            foreach (var property in properties)
            {
                var attributes = property.GetCustomAttributes(typeof(TAttribute), true);
                if (attributes.Length > 0)
                {
                    // Cast array of object to TAttribute
                    TAttribute[] typedAttributes = (TAttribute[])attributes;

                    matchingAttributes.Add(property, typedAttributes);
                }
            }

            return matchingAttributes;
        }

        public static IEnumerable<FieldInfo> GetFieldsWithAttribute(
            this System.Type objectType,
            System.Type attributeType,
            BindingFlags bindingFlags)
        {
            var fields = objectType.GetFields(bindingFlags);

            // Where is deferred, so the attribute test runs each time the result is enumerated,
            // against the fields array fetched here.
            return fields.Where(field => WithAttribute(attributeType, field));
        }

        public static IEnumerable<FieldInfo> GetFieldsWithAttribute<TAttribute>(
            this System.Type objectType,
            BindingFlags bindingFlags) where TAttribute : System.Attribute
        {
            var attributeType = typeof(TAttribute);

            // The generic overloads only turn TAttribute into a Type and forward, so they behave
            // exactly like passing typeof(TAttribute).
            return GetFieldsWithAttribute(objectType, attributeType, bindingFlags);
        }

        public static IEnumerable<FieldInfo> GetFieldsWithoutAttribute(
            this System.Type objectType,
            System.Type attributeType,
            BindingFlags bindingFlags)
        {
            var fields = objectType.GetFields(bindingFlags);

            // Complement of GetFieldsWithAttribute for the same flags: each fetched field lands in
            // exactly one of the two results.
            return fields.Where(field => WithoutAttribute(attributeType, field));
        }

        public static IEnumerable<FieldInfo> GetFieldsWithoutAttribute<TAttribute>(
            this System.Type objectType,
            BindingFlags bindingFlags) where TAttribute : System.Attribute
        {
            var attributeType = typeof(TAttribute);

            return GetFieldsWithoutAttribute(objectType, attributeType, bindingFlags);
        }

        public static IEnumerable<PropertyInfo> GetPropertiesWithAttribute(
            this System.Type objectType,
            System.Type attributeType,
            BindingFlags bindingFlags)
        {
            var properties = objectType.GetProperties(bindingFlags);

            // Same deferred filtering as the field version, applied to the GetProperties results.
            return properties.Where(property => WithAttribute(attributeType, property));
        }

        public static IEnumerable<PropertyInfo> GetPropertiesWithAttribute<TAttribute>(
            this System.Type objectType,
            BindingFlags bindingFlags) where TAttribute : System.Attribute
        {
            var attributeType = typeof(TAttribute);

            return GetPropertiesWithAttribute(objectType, attributeType, bindingFlags);
        }

        public static IEnumerable<PropertyInfo> GetPropertiesWithoutAttribute(
            this System.Type objectType,
            System.Type attributeType,
            BindingFlags bindingFlags)
        {
            var properties = objectType.GetProperties(bindingFlags);

            return properties.Where(property => WithoutAttribute(attributeType, property));
        }

        public static IEnumerable<PropertyInfo> GetPropertiesWithoutAttribute<TAttribute>(
            this System.Type objectType,
            BindingFlags bindingFlags) where TAttribute : System.Attribute
        {
            var attributeType = typeof(TAttribute);

            return GetPropertiesWithoutAttribute(objectType, attributeType, bindingFlags);
        }

        /// <summary>
        /// Chooses the fields to serialise. Example: with no opt-in marker, public a, public b
        /// marked ignore and private c marked include give a then c; with the opt-in marker and
        /// only c marked include, the result is just c.
        /// </summary>
        public static IEnumerable<FieldInfo> GetSerialisableFields(
            this System.Type objectType,
            BindingFlags extraBindingFlags)
        {
            // extraBindingFlags is ORed into both lookups, so adding Static, for example, widens
            // the public and the non-public search alike.
            var normalBindingFlags = BindingFlags.Instance |
                                     BindingFlags.Public |
                                     extraBindingFlags;
            var nonPublicBindingFlags = BindingFlags.Instance |
                                        BindingFlags.NonPublic |
                                        extraBindingFlags;

            IEnumerable<FieldInfo> fields;
            // The opt-in marker, read from objectType or its ancestors, flips the public rule from
            // excluding marked fields to including only marked ones.
            if (WithAttribute(typeof(SerialiseOptInAttribute), objectType))
                fields = objectType.GetFieldsWithAttribute<SerialiseIncludeAttribute>(normalBindingFlags);
            else
                fields = objectType.GetFieldsWithoutAttribute<SerialiseIgnoreAttribute>(normalBindingFlags);

            // Non-public fields are never picked by default; only an explicit include marker
            // brings them in, whatever the opt-in setting.
            var nonPublicFields = objectType.GetFieldsWithAttribute<SerialiseIncludeAttribute>(nonPublicBindingFlags);
            // Count() runs the lazy non-public query once to test for results, and building the
            // list below runs it and the public query again.
            if (nonPublicFields.Count() > 0)
            {
                // Public fields come first, then the marked non-public ones, so the order follows
                // that split rather than declaration order.
                var allFields = new List<FieldInfo>(fields);
                allFields.AddRange(nonPublicFields);

                return allFields;
            }

            // With no marked non-public fields the lazy public query is returned as is, so callers
            // get a deferred sequence here and a List in the other case.
            return fields;
        }

        public static IEnumerable<FieldInfo> GetSerialisableFields(this System.Type objectType)
        {
            // Instance is already in both flag sets, so this overload searches with the defaults
            // only.
            return objectType.GetSerialisableFields(BindingFlags.Instance);
        }

        /// <summary>
        /// Property counterpart of GetSerialisableFields, with the same opt-in, ignore and include
        /// rules and the same public-then-non-public order.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetSerialisableProperties(
            this System.Type objectType,
            BindingFlags extraBindingFlags)
        {
            var normalBindingFlags = BindingFlags.Instance |
                                     BindingFlags.Public |
                                     extraBindingFlags;
            var nonPublicBindingFlags = BindingFlags.Instance |
                                        BindingFlags.NonPublic |
                                        extraBindingFlags;

            IEnumerable<PropertyInfo> properties;
            if (WithAttribute(typeof(SerialiseOptInAttribute), objectType))
            {
                properties = objectType.GetPropertiesWithAttribute<SerialiseIncludeAttribute>(
                    normalBindingFlags);
            }
            else
            {
                properties = objectType.GetPropertiesWithoutAttribute<SerialiseIgnoreAttribute>(
                    normalBindingFlags);
            }

            var nonPublicProperties =
                objectType.GetPropertiesWithAttribute<SerialiseIncludeAttribute>(nonPublicBindingFlags);
            if (nonPublicProperties.Count() > 0)
            {
                var allProperties = new List<PropertyInfo>(properties);
                allProperties.AddRange(nonPublicProperties);

                return allProperties;
            }

            return properties;
        }

        public static IEnumerable<PropertyInfo> GetSerialisableProperties(
            this System.Type objectType)
        {
            // BindingFlags.Default is zero, so like the field overload this adds nothing to the
            // public and non-public instance flags.
            return objectType.GetSerialisableProperties(BindingFlags.Default);
        }

        /// <summary>
        /// Builds an eager list from every type of every assembly loaded in the current domain at
        /// call time, so assemblies loaded later are not covered.
        /// </summary>
        public static IEnumerable<System.Type> GetTypesAssignableFrom(this System.Type objectType, System.Predicate<System.Type> predicate = null)
        {
            var result = new List<System.Type>();

            var assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                // If GetTypes throws for any assembly, the exception leaves this method and no
                // partial list is returned.
                var assemblyTypes = assembly.GetTypes();
                foreach (var type in assemblyTypes)
                {
                    // IsAssignableFrom is true for objectType itself and for abstract classes and
                    // interfaces derived from it, so these are included unless the predicate
                    // removes them.
                    if (objectType.IsAssignableFrom(type))
                    {
                        // A null predicate keeps every assignable type; otherwise it runs only on
                        // types that passed the assignability test.
                        if (predicate == null || predicate(type))
                        {
                            result.Add(type);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Tells whether objectType is instantiable and derives from baseType, where baseType may
        /// be an open generic definition such as List&lt;&gt;.
        /// </summary>
        public static bool IsConcreteImplementation(this System.Type objectType, System.Type baseType, bool includeGenerics)
        {
            // Qualifying types are non-abstract classes, generic ones only when includeGenerics is
            // set, and any value type; interfaces and abstract classes give false.
            if ((objectType.IsClass && (!objectType.IsAbstract) && (includeGenerics || !objectType.IsGenericType)) || objectType.IsValueType)
            {
                bool result = false;

                // Generic bases need a base-class walk because IsAssignableFrom does not relate a
                // constructed type to an open generic definition.
                if (baseType.IsGenericType)
                {
                    var inheritanceChainType = objectType;

                    // The walk starts at objectType's parent, so objectType itself is never
                    // compared and interfaces are not checked. Example: for class Foo : Bar<int>
                    // and baseType Bar<>, the first step reaches Bar<int>, whose definition equals
                    // Bar<>, giving true.
                    while (inheritanceChainType.BaseType != null)
                    {
                        inheritanceChainType = inheritanceChainType.BaseType;
                        // The second equality matches a closed base given exactly, such as
                        // Bar<int>; a struct only reaches ValueType and Object, so it is false
                        // here.
                        if (inheritanceChainType.IsGenericType && (inheritanceChainType.GetGenericTypeDefinition() == baseType || inheritanceChainType == baseType))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // For a non-generic base this also accepts interfaces and the type itself, so
                    // Foo checked against Foo is true.
                    result = baseType.IsAssignableFrom(objectType);
                }
                return result;
            }
            return false;
        }

        /// <summary>
        /// Uses exact equality per implemented interface, so IList&lt;int&gt; matches only that
        /// instantiation, and an interface type does not count as implementing itself.
        /// </summary>
        public static bool ImplementsInterface<TInterface>(this System.Type objectType)
        {
            System.Type[] interfaces = objectType.GetInterfaces();

            foreach (var iface in interfaces)
            {
                if (iface == typeof(TInterface))
                {
                    return true;
                }
            }

            return false;
        }

        public static IEnumerable<TAttribute> GetCustomAttributes<TAttribute>(this System.Type objectType, bool inherit) where TAttribute : System.Attribute
        {
            var attributeType = typeof(TAttribute);
            // Cast is lazy, so each attribute is converted to TAttribute as the result is
            // enumerated; inherit is passed through unchanged.
            var customAttributes = objectType.GetCustomAttributes(attributeType, inherit).Cast<TAttribute>();

            return customAttributes;
        }
    }
}
