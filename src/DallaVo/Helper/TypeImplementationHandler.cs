/*
 * Collects every loaded type that a predicate accepts and gives each one a numeric id, so a type
 * and its id can be looked up from either side. The two static factories build the predicate: one
 * accepts concrete implementations of a type, the other accepts types carrying an attribute. The
 * private constructor runs the scan once and fills both maps, and every later query only reads
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DallaVo.Helper
{
    public class TypeImplementationHandler
    {
        public readonly Type type;
        /// <summary>
        /// Kept in step with idsByType: each found type is stored in both, so each map is the
        /// inverse of the other.
        /// </summary>
        readonly Dictionary<uint, Type> typesById;
        readonly Dictionary<Type, uint> idsByType;

        private static int CompareTypesByName(Type type1, Type type2)
        {
            var name1 = type1.Name;
            var name2 = type2.Name;
            return name1.CompareTo(name2);
        }

        /// <summary>
        /// Visits every type of every assembly in the current domain, in assembly order and then
        /// declaration order, and that order decides the ids.
        /// </summary>
        static IEnumerable<Type> GetClassTypes(Predicate<Type> predicate)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            var list = new List<Type>();

            foreach (var assembly in assemblies)
            {
                var types = assembly.GetTypes();

                foreach (var type in types)
                {
                    if (predicate(type))
                    {
                        list.Add(type);
                    }
                }
            }
            return list;
        }

        TypeImplementationHandler(Type typeToImplement, Predicate<Type> predicate)
        {
            var foundTypes = GetClassTypes(predicate);
            // Ids are dense and start at zero, so three found types get 0, 1 and 2 in scan order.
            uint id = 0u;
            this.type = typeToImplement;
            this.typesById = new Dictionary<uint, Type>();
            this.idsByType = new Dictionary<Type, uint>();

            foreach (var foundType in foundTypes)
            {
                this.typesById.Add(id, foundType);
                this.idsByType.Add(foundType, id);
                id++;
            }
        }

        public IEnumerable<Type> allTypes
        {
            get
            {
                return this.typesById.Values;
            }
        }

        /// <summary>
        /// Builds a new sorted copy on every read; the sort compares only the short Name, so two
        /// types with the same name in different namespaces have no set order between them.
        /// </summary>
        public IEnumerable<Type> allTypesSortedByName
        {
            get
            {
                var list = new List<Type>(this.allTypes);
                list.Sort(CompareTypesByName);
                return list;
            }
        }

        /// <summary>
        /// An id outside 0 to count minus one throws KeyNotFoundException.
        /// </summary>
        public Type GetType(uint id)
        {
            return this.typesById[id];
        }

        public uint GetId(Type type)
        {
            // A type that the scan did not accept throws KeyNotFoundException.
            return this.idsByType[type];
        }

        public IEnumerable<Type> FilterTypes(Func<Type, bool> predicate)
        {
            return this.allTypes.Where(predicate);
        }

        public static TypeImplementationHandler CreateForConcreteImplementations(Type typeToImplement, bool includeGenerics)
        {
            Predicate<Type> predicate = (Type currentType) =>
            {
                return currentType.IsConcreteImplementation(typeToImplement, includeGenerics);
            };

            return new TypeImplementationHandler(typeToImplement, predicate);
        }

        public static TypeImplementationHandler CreateForCustomAttribute(Type attributeType)
        {
            Predicate<Type> predicate = (Type currentType) =>
            {
                // Passing true also counts attributes that are inherited from base classes.
                return currentType.GetCustomAttributes(attributeType, true).Length > 0;
            };

            // For this factory the type field holds the attribute type, not a base type.
            return new TypeImplementationHandler(attributeType, predicate);
        }
    }
}
