/*
 * Reflection query that collects the fields and properties of objectType that carry a given
 * attribute type, filtered by binding flags. The type is fixed through the Create factories, and
 * each read of result runs the lookup again and wraps it in a ReflectionTypeResult.
 */
using System;
using System.Reflection;

namespace DallaVo.Reflection
{
    public class AttributeBindingTypeQuery : BaseReflectionTypeQuery
    {
        public readonly Type attributeType;
        public readonly BindingFlags bindingFlags;
        /// <summary>
        /// Not cached: every read repeats both reflection lookups against objectType with the
        /// stored attribute type and flags.
        /// </summary>
        public override IReflectionTypeResult result
        {
            get
            {
                var fields = objectType.GetFieldsWithAttribute(attributeType, bindingFlags);
                var properties = objectType.GetPropertiesWithAttribute(attributeType, bindingFlags);
                return new ReflectionTypeResult(objectType, fields, properties);
            }
        }

        private AttributeBindingTypeQuery(Type objectType, Type attributeType, BindingFlags bindingFlags) : base(objectType)
        {
            this.attributeType = attributeType;
            this.bindingFlags = bindingFlags;
        }

        public static AttributeBindingTypeQuery Create(Type objectType, Type attributeType, BindingFlags bindingFlags)
        {
            return new AttributeBindingTypeQuery(objectType, attributeType, bindingFlags);
        }

        /// <summary>
        /// Generic form of Create that takes the attribute type from TAttribute, which the
        /// constraint limits to Attribute subclasses.
        /// </summary>
        public static AttributeBindingTypeQuery Create<TAttribute>(Type objectType, BindingFlags bindingFlags) where TAttribute : Attribute
        {
            Type attributeType = typeof (TAttribute);
            return new AttributeBindingTypeQuery(objectType, attributeType, bindingFlags);
        }
    }
}
