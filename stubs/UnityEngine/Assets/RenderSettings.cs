// Stands in for UnityEngine.RenderSettings (the scene's ambient light, kept) and UnityEngine.DynamicGI
// (global illumination, which is not computed here).
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public static class DynamicGI
    {
        /// <summary>No lighting is baked or drawn, so there is no environment to refresh.</summary>
        public static void UpdateEnvironment() { }
    }
}
