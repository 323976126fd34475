// Stands in for UnityEngine.Sprite: a rectangle of a texture with a pivot, made with Sprite.Create.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>Pivot in pixels from the rectangle's bottom-left corner.</summary>
        public Vector2 pivot { get; private set; }

        /// <summary>pivot is given relative to the rectangle (0..1), as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture, rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                name = texture != null ? texture.name : ""
            };
        }
    }
}
