/*
 * Log categories. A category is a name, declared by marking the static string field that holds it
 * with [Category]. The global namespace DebugLogging is what files reach through
 * `using DebugLogging;`; DallaVo.DebugLogging holds the same attribute for code inside DallaVo,
 * where `DebugLogging` names that namespace first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DebugLogging
{
    /// <summary>
    /// Marks a static string field whose value is a log category.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CategoryAttribute : Attribute
    {
    }

    /// <summary>
    /// Named by AudioManager's alias; no member of it is used.
    /// </summary>
    public enum Authority
    {
    }

    public static class Debug
    {
        private static readonly Dictionary<string, bool> enabledByCategoryAndType = new Dictionary<string, bool>();

        /// <summary>
        /// Turns logging of one type (Log, Warning, Error) on or off for a category.
        /// </summary>
        public static void EnableCategory(string category, LogType logType, bool enabled)
        {
            enabledByCategoryAndType[category + "|" + logType] = enabled;
        }

        /// <summary>
        /// The category of an object that logs under its own type: the full name of that type.
        /// </summary>
        public static string GetLogCategory(DallaVo.IDebugLogType logObject)
        {
            return logObject.GetType().FullName;
        }
    }
}

namespace DallaVo.DebugLogging
{
    [AttributeUsage(AttributeTargets.Field)]
    public class CategoryAttribute : global::DebugLogging.CategoryAttribute
    {
    }
}
