/*
 * Declares timing calls that open a handle by name, can nest one under a parent handle and close
 * it with EndTiming, next to a shared log type setting that starts at LogType.Log and is marked
 * for the configuration set named Performance.
 */
using UnityEngine;
using DallaVo.Configuration;

namespace DallaVo.Helper
{
    [UserConfigurationDataSet("Performance")]
	public static class PerformanceCounterHelper
    {
        #region Config Values

        [UserConfigurationData("performanceCounterLogType", "Log Type:", 0)]
        public static LogType performanceCounterLogType = LogType.Log;

        #endregion Config Values

        #region Public Methods

        public static IPerformanceCounterHandle BeginTiming(string name)
        {
            return null;
        }

        public static IPerformanceCounterHandle BeginTiming(IPerformanceCounterHandle parentHandle, string name)
        {
            return null;
        }

        public static void EndTiming(IPerformanceCounterHandle handle)
        {
        }

        #endregion Public Methods
    }
}
