/*
 * Marks static settings that a user configuration screen may show and change: the class names its
 * set, and each field gives its key, label and order within the set.
 */
using System;

namespace DallaVo.Configuration
{
    [AttributeUsage(AttributeTargets.Class)]
    public class UserConfigurationDataSetAttribute : Attribute
    {
        public readonly string name;

        public UserConfigurationDataSetAttribute(string name)
        {
            this.name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class UserConfigurationDataAttribute : Attribute
    {
        public readonly string key;
        public readonly string label;
        public readonly int order;

        public UserConfigurationDataAttribute(string key, string label, int order)
        {
            this.key = key;
            this.label = label;
            this.order = order;
        }
    }
}
