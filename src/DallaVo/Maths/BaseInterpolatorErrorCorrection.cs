/*
 * Non-generic base for error corrections that holds debug-drawing settings shared by all of them:
 * a flag that starts off, and red and blue line styles for the initial and current error.
 */
using DallaVo.Helper;
using UnityEngine;

namespace DallaVo.Maths
{
    public abstract class BaseInterpolatorErrorCorrection : IDebugLogType
    {
        protected BaseInterpolatorErrorCorrection()
        { }

        /// <summary>
        /// Static, so one setting applies to every correction instance at once.
        /// </summary>
        protected static bool renderDebugLines = false;
        protected static readonly DebugHelper.LineAttributes initialErrorDebugLineAttributes = new DebugHelper.LineAttributes(Color.red, 10.0f);
        protected static readonly DebugHelper.LineAttributes currentErrorDebugLineAttributes = new DebugHelper.LineAttributes(Color.blue, 10.0f);
    }
}
