// Stands in for the UnityEngine.Rendering settings the game sets on renderers (ShadowCastingMode,
// LightProbeUsage, ReflectionProbeUsage), UnityEngine.MotionVectorGenerationMode and
// UnityEngine.Rendering.SortingGroup; they are kept, nothing is drawn.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1 }
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1 }

    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine
{
    public enum MotionVectorGenerationMode { Object = 1, ForceNoMotion = 2 }
}
