// Stands in for UnityEngine.AnimationClip, WrapMode and PlayMode: a clip has a name, a length (the end of
// its curves) and a wrap mode; its curves are kept but not applied to objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Loop = 2, PingPong = 4, ClampForever = 8 }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationClip : Object
    {
        List<AnimationCurve> curves = new List<AnimationCurve>();

        public AnimationClip() { }

        public WrapMode wrapMode { get; set; }

        /// <summary>Seconds, from zero to the last key of any curve.</summary>
        public float length
        {
            get
            {
                float end = 0f;
                foreach (var c in curves)
                    if (c != null && c.length > 0) end = Math.Max(end, c[c.length - 1].time);
                return end;
            }
        }

        /// <summary>Adds a curve for a property; the curve sets the clip's length but is not applied to objects.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { curves.Add(curve); }
    }
}
