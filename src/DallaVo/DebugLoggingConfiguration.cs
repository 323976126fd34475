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
            DebugLogging.EnableCategory("<Uncategorised>", LogType.Log, false);

            foreach (string categoryName in logEnabledCategoryList)
                DebugLogging.EnableCategory(categoryName, LogType.Log, true);

            foreach (string categoryName in warningDisabledCategoryList)
                DebugLogging.EnableCategory(categoryName, LogType.Warning, false);

            foreach (string categoryName in errorDisabledCategoryList)
                DebugLogging.EnableCategory(categoryName, LogType.Error, false);
        }
    }
}
