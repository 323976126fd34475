/*
 * Reflection query that collects the fields and properties objectType reports as serialisable,
 * rebuilt into a new ReflectionTypeResult on each read of result.
 */
using System;

namespace DallaVo.Reflection
{
    public class SerialisableTypeQuery : BaseReflectionTypeQuery
    {
        public override IReflectionTypeResult result
        {
            get
            {
                var fields = objectType.GetSerialisableFields();
                var properties = objectType.GetSerialisableProperties();
                return new ReflectionTypeResult(objectType, fields, properties);
            }
        }
        
        public SerialisableTypeQuery(Type objectType) : base(objectType)
        {
        }
    }
}
