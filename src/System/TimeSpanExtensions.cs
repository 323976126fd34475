/*
 * Expresses a duration as a fraction of a maximum duration, measuring both in seconds as floats.
 */
using System;

namespace System
{
    /// <summary>
    /// A collection of extension methods related to time spans.
    /// </summary>
    public static class TimeSpanExtensions
    {
        public static float CalculateParametric(this TimeSpan duration, TimeSpan maxDuration)
        {
            var durationInSeconds = (float)duration.TotalSeconds;
            var maxDurationInSeconds = (float)maxDuration.TotalSeconds;

            // Only an exact zero throws, and the result is not clamped: 30 s against 20 s gives
            // 1.5, and a negative maximum gives a negative ratio.
            if (maxDurationInSeconds == 0.0f)
                throw new DivideByZeroException("maxDurationInSeconds is zero");

            return durationInSeconds / maxDurationInSeconds;
        }
    }
}
