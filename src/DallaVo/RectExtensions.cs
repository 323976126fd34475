/*
 * Extension methods that build rectangles from min and max edges rather than from position and
 * size. Each one returns a new Rect from Rect.MinMaxRect and leaves the receiver unchanged, since
 * Rect is a value type.
 */
using UnityEngine;

namespace DallaVo
{
    public static class RectExtensions
    {
        /// <summary>
        /// Swaps any edges where min exceeds max, which a negative width or height produces. For
        /// example, x 5 with width -3 has xMin 5 and xMax 2, which becomes xMin 2 with width 3.
        /// </summary>
        public static Rect NonInverted(this Rect rectangle)
        {
            return Rect.MinMaxRect(
                Mathf.Min(rectangle.xMin, rectangle.xMax), Mathf.Min(rectangle.yMin, rectangle.yMax),
                Mathf.Max(rectangle.xMin, rectangle.xMax), Mathf.Max(rectangle.yMin, rectangle.yMax));
        }

        public static Rect Union(this Rect rectangle, Rect otherRectangle)
        {
            var minimumX = Mathf.Min(rectangle.xMin, otherRectangle.xMin);
            var maximumX = Mathf.Max(rectangle.xMax, otherRectangle.xMax);

            var minimumY = Mathf.Min(rectangle.yMin, otherRectangle.yMin);
            var maximumY = Mathf.Max(rectangle.yMax, otherRectangle.yMax);

            return Rect.MinMaxRect(minimumX, minimumY, maximumX, maximumY);
        }

        /// <summary>
        /// intersection is assigned even when there is no overlap, and then its min exceeds its
        /// max, so read it only when true is returned. Touching edges count as overlapping and give
        /// zero width or height.
        /// </summary>
        public static bool Intersect(this Rect rectangle, Rect otherRectangle, out Rect intersection)
        {
            var minimumX = Mathf.Max(rectangle.xMin, otherRectangle.xMin);
            var maximumX = Mathf.Min(rectangle.xMax, otherRectangle.xMax);

            var minimumY = Mathf.Max(rectangle.yMin, otherRectangle.yMin);
            var maximumY = Mathf.Min(rectangle.yMax, otherRectangle.yMax);

            intersection = Rect.MinMaxRect(minimumX, minimumY, maximumX, maximumY);
            return (maximumX >= minimumX && maximumY >= minimumY);
        }

        /// <summary>
        /// Grows the rectangle just enough to contain the point; a point already inside gives back
        /// the same edges.
        /// </summary>
        public static Rect AddPoint(this Rect rectangle, Vector2 point)
        {
            var minimumX = Mathf.Min(rectangle.xMin, point.x);
            var maximumX = Mathf.Max(rectangle.xMax, point.x);

            var minimumY = Mathf.Min(rectangle.yMin, point.y);
            var maximumY = Mathf.Max(rectangle.yMax, point.y);

            return Rect.MinMaxRect(minimumX, minimumY, maximumX, maximumY);
        }

        public static Rect Offset(this Rect rectangle, Vector2 offset)
        {
            var minimumX = rectangle.xMin + offset.x;
            var maximumX = rectangle.xMax + offset.x;

            var minimumY = rectangle.yMin + offset.y;
            var maximumY = rectangle.yMax + offset.y;

            return Rect.MinMaxRect(minimumX, minimumY, maximumX, maximumY);
        }
    }
}
