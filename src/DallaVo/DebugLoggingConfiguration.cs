/*
 * Holds logging category name lists, edited as an asset, and applies them to the global debug
 * logger when Activate is called.
 */
using DallaVo.ResourceManagement;
using UnityEngine;

namespace DallaVo
{
    public class DebugLoggingConfiguration : ScriptableObject
    {
        public string[] logEnabledCategoryList;
        public string[] warningDisabledCategoryList;
        public string[] errorDisabledCategoryList;

        /// <summary>
        /// This should be called after all configurations have been loaded from the resources
        /// </summary>
        public void Activate()
        {
            // Uncategorised log messages are switched off first. The loops then enable Log output
            // for the listed categories and disable warnings and errors for theirs.
            global::DebugLogging.Debug.EnableCategory("<Uncategorised>", LogType.Log, false);

            foreach (string categoryName in logEnabledCategoryList)
                global::DebugLogging.Debug.EnableCategory(categoryName, LogType.Log, true);

            foreach (string categoryName in warningDisabledCategoryList)
                global::DebugLogging.Debug.EnableCategory(categoryName, LogType.Warning, false);

            foreach (string categoryName in errorDisabledCategoryList)
                global::DebugLogging.Debug.EnableCategory(categoryName, LogType.Error, false);
        }
    }
}
