/*
 * Reflection tools for calling methods by name, creating instances through Activator, caching one
 * TypeImplementationHandler per type and turning objects into one-line strings. Strings are
 * quoted, dictionaries and other enumerables are listed through the Append helpers, and any other
 * object has its properties and fields read by name and printed as "[Type: name=value, ...]". Both
 * handler caches are static, shared by all callers and filled on the first request for each type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;

using Object = UnityEngine.Object;

namespace DallaVo.Helper
{
    public static class TypeHelper
    {
        #region Fields

        /// <summary>
        /// When true, GetDebugString prints member values, but only while no debugger is attached.
        /// </summary>
        public static bool serialisableDebugString = false;

        /// <summary>
        /// Handlers keyed by the requested type; entries are added once and never removed, and
        /// custom-attribute handlers live in a separate dictionary.
        /// </summary>
        private static Dictionary<Type, TypeImplementationHandler> concreteTypeImplementationHandlersByType = new Dictionary<Type, TypeImplementationHandler>();

        private static Dictionary<Type, TypeImplementationHandler> customAttrbuteTypeImplementationHandlersByType = new Dictionary<Type, TypeImplementationHandler>();

        #endregion Fields

        #region Public Methods

        /// <summary>
        /// Finds the method by name on the target's runtime type and lets the default binder choose
        /// an overload from the arguments. A null target throws at GetType, and exceptions raised
        /// inside the method arrive wrapped in TargetInvocationException.
        /// </summary>
        public static void InvokeMethod(object target, string methodName, object[] arguments)
        {
            Type classType = target.GetType();
            BindingFlags bindingFlags = BindingFlags.InvokeMethod;
            Binder binder = null;
            classType.InvokeMember(methodName, bindingFlags, binder, target, arguments);
        }

        #region Serialisation

        /// <summary>
        /// Each entry is held back until the next one arrives, so ", " is written only between
        /// entries: two entries print as [a: 1, b: 2], and an empty dictionary prints as []. Values
        /// go through ToString, so a null value throws.
        /// </summary>
        private static void AppendDictionary(StringBuilder builder, IDictionary dictionary)
        {
            string unfinishedPair = null;
            builder.Append("[");

            foreach (DictionaryEntry entry in dictionary)
            {
                if (unfinishedPair != null)
                {
                    builder.Append(unfinishedPair);
                    builder.Append(", ");
                }

                unfinishedPair = entry.Key.ToString() + ": " + entry.Value.ToString();
            }

            if (unfinishedPair != null)
            {
                builder.Append(unfinishedPair);
            }

            builder.Append("]");
        }

        /// <summary>
        /// Same held-back pattern as AppendDictionary; elements are printed with ToString only, not
        /// recursively, and a null element throws.
        /// </summary>
        private static void AppendEnumerable(StringBuilder builder, IEnumerable enumerable)
        {
            string unfinishedElement = null;
            builder.Append("[");

            foreach (object element in enumerable)
            {
                if (unfinishedElement != null)
                {
                    builder.Append(unfinishedElement);
                    builder.Append(", ");
                }

                unfinishedElement = element.ToString();
            }

            if (unfinishedElement != null)
            {
                builder.Append(unfinishedElement);
            }

            builder.Append("]");
        }

        /// <summary>
        /// The string test must come first because string is itself IEnumerable and would print as
        /// a list of characters, and IDictionary is tested before IEnumerable for the same reason.
        /// A null value matches no test, and StringBuilder appends nothing for it, giving "name=".
        /// </summary>
        private static void AppendParameterNameAndValue(StringBuilder builder, string parameterName, object value)
        {
            string asString = value as string;

            builder.Append(parameterName);
            builder.Append("=");

            if (asString == null)
            {
                IDictionary asDictionary = value as IDictionary;

                if (asDictionary == null)
                {
                    IEnumerable asEnumerable = value as IEnumerable;

                    if (asEnumerable == null)
                    {
                        builder.Append(value);
                    }
                    else
                    {
                        AppendEnumerable(builder, asEnumerable);
                    }
                }
                else
                {
                    AppendDictionary(builder, asDictionary);
                }
            }
            else
            {
                builder.Append("'" + asString + "'");
            }
        }

        /// <summary>
        /// Produces "[TypeName: a=1, b='x']", with the remaining counter placing ", " only between
        /// pairs; a type with no members gives "[TypeName]".
        /// </summary>
        private static string CreateStringForParameters(Type type, Dictionary<string, object> parameterValuesByName)
        {
            StringBuilder builder = new StringBuilder("[");
            var parameterNames = parameterValuesByName.Keys;
            int remaining = parameterValuesByName.Count;
            string name = type.Name;
            builder.Append(name);

            if (remaining > 0)
            {
                builder.Append(": ");

                foreach (string parameterName in parameterNames)
                {
                    object value = parameterValuesByName[parameterName];
                    AppendParameterNameAndValue(builder, parameterName, value);
                    remaining--;

                    if (remaining > 0)
                        builder.Append(", ");
                }
            }

            builder.Append("]");
            return builder.ToString();
        }

        /// <summary>
        /// A member whose read throws is stored as "???", so one bad getter does not stop the whole
        /// string. Fields are read after properties, so a field with a property's name overwrites
        /// that value.
        /// </summary>
        private static Dictionary<string, object> CreateParameterValuesByName(Type type, object data, BindingFlags extraBindingFlags)
        {
            IEnumerable<PropertyInfo> properties = type.GetSerialisableProperties(extraBindingFlags);
            IEnumerable<FieldInfo> fields = type.GetSerialisableFields(extraBindingFlags);
            var parameterValuesByName = new Dictionary<string, object>();

            foreach (PropertyInfo property in properties)
            {
                string name = property.Name;
                object value = null;

                try
                {
                    value = property.GetValue(data, null);
                }
                catch
                {
                    value = "???";
                }

                parameterValuesByName[name] = value;
            }

            foreach (FieldInfo field in fields)
            {
                string name = field.Name;
                object value = null;

                try
                {
                    value = field.GetValue(data);
                }
                catch
                {
                    value = "???";
                }

                parameterValuesByName[name] = value;
            }

            return parameterValuesByName;
        }

        public static string GetStringForSerialisableData(object value, BindingFlags extraBindingFlags)
        {
            // GetType runs before any test, so a null value throws. The type tests follow the same
            // order as AppendParameterNameAndValue, and member values in the fallback are not
            // expanded recursively.
            Type type = value.GetType();
            string asString = value as string;

            if (asString == null)
            {
                IDictionary asDictionary = value as IDictionary;

                if (asDictionary == null)
                {
                    IEnumerable asEnumerable = value as IEnumerable;

                    if (asEnumerable == null)
                    {
                        // This value is of a Type that we can't serialise as an IEnumerable or an IDictionary - so we need fall
                        // back to printing the Type and all of its [Serialisable] fields and properties.
                        var parameterValuesByName = CreateParameterValuesByName(type, value, extraBindingFlags);
                        return CreateStringForParameters(type, parameterValuesByName);
                    }
                    else
                    {
                        var builder = new StringBuilder();
                        AppendEnumerable(builder, asEnumerable);
                        return builder.ToString();
                    }
                }
                else
                {
                    var builder = new StringBuilder();
                    AppendDictionary(builder, asDictionary);
                    return builder.ToString();
                }
            }
            else
            {
                return "'" + asString + "'";
            }
        }

        /// <summary>
        /// BindingFlags.Default adds no extra flags to the member lookups.
        /// </summary>
        public static string GetStringForSerialisableData(object value)
        {
            return GetStringForSerialisableData(value, BindingFlags.Default);
        }

        public static string GetDebugString(object value)
        {
            // Both branches call GetType on the value, so a null value throws either way.
            if (serialisableDebugString && !Debugger.IsAttached)
            {
                return GetStringForSerialisableData(value);
            }
            else
            {
                string name = value.GetType().Name;
                return "[" + name + "]";
            }
        }

        #endregion Serialisation

        #region TypeImplementationHandlers

        /// <summary>
        /// Returns the stored handler, or builds and stores one on the first request so later calls
        /// share it. Add throws on a key that is already present, which the TryGetValue check rules
        /// out.
        /// </summary>
        public static TypeImplementationHandler AcquireConcreteClassHandler(Type typeToImplement)
        {
            TypeImplementationHandler implementationHandler;

            if (concreteTypeImplementationHandlersByType.TryGetValue(typeToImplement, out implementationHandler))
            {
                return implementationHandler;
            }
            else
            {
                var newHandler = TypeImplementationHandler.CreateForConcreteImplementations(typeToImplement, false);
                concreteTypeImplementationHandlersByType.Add(typeToImplement, newHandler);
                return newHandler;
            }
        }

        public static TypeImplementationHandler AcquireConcreteClassHandler<TImplement>()
        {
            return AcquireConcreteClassHandler(typeof(TImplement));
        }

        #region Constructors

        /// <summary>
        /// Constructor lookup flags: CreateInstance plus Instance, with public, non-public or both
        /// visibilities.
        /// </summary>
        public static class BindingFlagConstants
        {
            private const BindingFlags constructor = BindingFlags.CreateInstance | BindingFlags.Instance;

            public const BindingFlags publicConstructor = constructor | BindingFlags.Public;

            public const BindingFlags nonPublicConstructor = constructor | BindingFlags.NonPublic;

            public const BindingFlags allConstructors = constructor | BindingFlags.NonPublic | BindingFlags.Public;
        }

        /// <summary>
        /// Needs a parameterless constructor on TData; an exception thrown inside the constructor
        /// comes back as TargetInvocationException.
        /// </summary>
        public static TData InvokeConstructor<TData>()
        {
            try
            {
                return Activator.CreateInstance<TData>();
            }
            catch (TargetInvocationException issue)
            {
                Exception inner = issue.InnerException;
                throw issue;
            }
        }

        /// <summary>
        /// Activator picks the constructor whose parameters match the arguments, and null arguments
        /// select the parameterless one. The default flags see only public constructors, so a
        /// private one needs nonPublicConstructor or allConstructors.
        /// </summary>
        public static object InvokeConstructor(Type dataType, object[] arguments = null, BindingFlags bindingFlags = BindingFlagConstants.publicConstructor)
        {
            try
            {
                Binder binder = null;
                System.Globalization.CultureInfo culture = null;
                return Activator.CreateInstance(dataType, bindingFlags, binder, arguments, culture);
            }
            catch (TargetInvocationException issue)
            {
                Exception inner = issue.InnerException;
                throw issue;
            }
        }

        /// <summary>
        /// Type.GetType with a namespace-qualified name searches only the calling assembly and
        /// mscorlib, and returns null when the type is not found, which makes Activator throw
        /// ArgumentNullException; other assemblies need an assembly-qualified name.
        /// </summary>
        public static object InvokeConstructor(string classNameWithNamespace)
        {
            var dataType = Type.GetType(classNameWithNamespace);
            var bindingFlags = BindingFlagConstants.publicConstructor;
            return InvokeConstructor(dataType, null, bindingFlags);
        }

        public static object InvokeConstructor(string classNameWithNamespace, object[] arguments)
        {
            var dataType = Type.GetType(classNameWithNamespace);
            var bindingFlags = BindingFlagConstants.publicConstructor;
            return InvokeConstructor(dataType, arguments, bindingFlags);
        }

        /// <summary>
        /// The result is cast to TData, so a name that resolves to an unrelated type throws
        /// InvalidCastException.
        /// </summary>
        public static TData InvokeConstructor<TData>(string classNameWithNamespace)
        {
            var dataType = Type.GetType(classNameWithNamespace);
            var bindingFlags = BindingFlagConstants.publicConstructor;
            return (TData)InvokeConstructor(dataType, null, bindingFlags);
        }

        public static TData InvokeConstructor<TData>(string classNameWithNamespace, object[] arguments)
        {
            var dataType = Type.GetType(classNameWithNamespace);
            var bindingFlags = BindingFlagConstants.publicConstructor;
            return (TData)InvokeConstructor(dataType, arguments, bindingFlags);
        }

        public static TData InvokeConstructor<TData>(object[] arguments)
        {
            var dataType = typeof(TData);
            var bindingFlags = BindingFlagConstants.publicConstructor;
            return (TData)InvokeConstructor(dataType, arguments, bindingFlags);
        }

        #endregion Constructors

        #region Custom Attributes

        /// <summary>
        /// Same lazy cache as AcquireConcreteClassHandler but in its own dictionary, so one type
        /// can hold both kinds of handler.
        /// </summary>
        public static TypeImplementationHandler AcquireCustomAttributeClassHandler(Type customAttributeType)
        {
            TypeImplementationHandler implementationHandler;

            if (customAttrbuteTypeImplementationHandlersByType.TryGetValue(customAttributeType, out implementationHandler))
            {
                return implementationHandler;
            }
            else
            {
                var newHandler = TypeImplementationHandler.CreateForCustomAttribute(customAttributeType);
                customAttrbuteTypeImplementationHandlersByType.Add(customAttributeType, newHandler);
                return newHandler;
            }
        }

        public static TypeImplementationHandler AcquireCustomAttributeClassHandler<TImplement>()
        {
            return AcquireCustomAttributeClassHandler(typeof(TImplement));
        }

        #endregion Custom Attributes

        #endregion TypeImplementationHandlers
        #endregion Public Methods
    }
}
