/*
 * Shared base for reflection queries: it holds the inspected type and leaves result to subclasses.
 */
using System;

namespace DallaVo.Reflection
{
    public abstract class BaseReflectionTypeQuery : IReflectionTypeQuery
    {
        public Type objectType { get; private set; }
        public abstract IReflectionTypeResult result { get; }

        protected BaseReflectionTypeQuery(Type objectType)
        {
            this.objectType = objectType;
        }
    }
}
