/*
 * Draws debug crosshairs and arrows from lines through Debug.DrawLine, each line with the colour
 * and duration of its LineAttributes.
 */
using UnityEngine;

namespace DallaVo.Helper
{
    /// <summary>
    /// Draws debug shapes from lines, through Debug.DrawLine.
    /// </summary>
    public static class DebugHelper
    {
        public class LineAttributes
        {
            public readonly Color colour;
            public readonly float duration;

            public LineAttributes(Color colour, float duration)
            {
                this.colour = colour;
                this.duration = duration;
            }
        }

        /// <summary>
        /// Three lines of the given length crossing at the position, one along each axis.
        /// </summary>
        public static void DrawCrosshair(Vector3 position, float size, LineAttributes attributes)
        {
            float half = size * 0.5f;
            DrawLine(position - Vector3.right * half, position + Vector3.right * half, attributes);
            DrawLine(position - Vector3.up * half, position + Vector3.up * half, attributes);
            DrawLine(position - Vector3.forward * half, position + Vector3.forward * half, attributes);
        }

        /// <summary>
        /// A line from start to end with a crosshair a tenth of its length at the end.
        /// </summary>
        public static void DrawArrow(Vector3 start, Vector3 end, LineAttributes attributes)
        {
            DrawLine(start, end, attributes);
            DrawCrosshair(end, (end - start).magnitude * 0.1f, attributes);
        }

        private static void DrawLine(Vector3 start, Vector3 end, LineAttributes attributes)
        {
            Debug.DrawLine(start, end, attributes.colour, attributes.duration);
        }
    }
}
