// Stands in for UnityEngine.Font: a font asset known by name; no glyphs are rasterised.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { }
    }
}
