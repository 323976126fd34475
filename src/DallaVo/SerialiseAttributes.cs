/*
 * Attributes that choose which members the DallaVo serialisation sees (System.TypeExtensions'
 * GetSerialisableFields/Properties, TypeHelper's debug strings and JsonDotNetHelper). Public members
 * count unless marked SerialiseIgnore; on a SerialiseOptIn class only SerialiseInclude members count;
 * non-public members count only when marked SerialiseInclude.
 */
using System;

namespace DallaVo
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SerialiseIgnoreAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SerialiseIncludeAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class SerialiseOptInAttribute : Attribute
    {
    }
}
