// Stands in for UnityEngine.Sprite: the game only passes sprites along (Image.sprite and the like), so the
// type holds nothing of its own here.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }
}
