// Stands in for the UnityEngine.Rendering settings the game sets on renderers (ShadowCastingMode,
// LightProbeUsage, ReflectionProbeUsage), UnityEngine.MotionVectorGenerationMode and
// UnityEngine.Rendering.SortingGroup; they are kept, nothing is drawn.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }

    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine
{
    public enum MotionVectorGenerationMode { Camera = 0, Object = 1, ForceNoMotion = 2 }
}
