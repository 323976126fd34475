/*
 * Interpolates each edge of the rectangle separately and rebuilds the rectangle from the blended
 * edges. Mathf.Lerp clamps alpha to the range 0 to 1.
 */
using UnityEngine;

namespace DallaVo
{
    public static class RectHelper
    {
        public static Rect Lerp(Rect source, Rect destination, float alpha)
        {
            var xMin = Mathf.Lerp(source.xMin, destination.xMin, alpha);
            var yMin = Mathf.Lerp(source.yMin, destination.yMin, alpha);

            var xMax = Mathf.Lerp(source.xMax, destination.xMax, alpha);
            var yMax = Mathf.Lerp(source.yMax, destination.yMax, alpha);

            return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }
    }
}
