using System;

namespace System
{
    /// <summary>
    /// A collection of extension methods related to objects.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// True when the object is a boxed numeric primitive or decimal.
        /// </summary>
        public static bool IsNumber(this object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort
                || value is int || value is uint || value is long || value is ulong
                || value is float || value is double || value is decimal;
        }
    }
}
