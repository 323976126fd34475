/*
 * Groups profiling samples that are begun per Type; the begin and end calls are only kept in
 * builds that define ENABLE_PROFILING.
 */
using System;
using System.Diagnostics;

namespace DallaVo.Profiling
{
    public class ProfilerSampleGroup
    {
        public ProfilerSampleGroup(string suffix)
        {
        }

        [Conditional("ENABLE_PROFILING")]
        public void BeginSample(Type type)
        {
        }

        [Conditional("ENABLE_PROFILING")]
        public void EndSample()
        {
        }
    }
}
