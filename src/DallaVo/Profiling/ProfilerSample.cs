/*
 * Begin and end calls on a sample are only kept in builds that define the ENABLE_PROFILING symbol.
 */
using System.Diagnostics;

namespace DallaVo.Profiling
{
    public struct ProfilerSample
    {
        public ProfilerSample(string sampleName)
        {
        }

        [Conditional("ENABLE_PROFILING")]
        public void BeginSample()
        {
        }

        [Conditional("ENABLE_PROFILING")]
        public void EndSample()
        {
        }
    }
}
