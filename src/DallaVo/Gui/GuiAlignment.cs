/*
 * Clamps an element's measured width or height between an optional minimum and maximum. The
 * factory methods make fixed sizes by setting the minimum and maximum to the same vector.
 */
using UnityEngine;

namespace DallaVo.Gui
{
    public class GuiAlignment
    {
        readonly Vector2 minSize;
        readonly Vector2 maxSize;


        protected GuiAlignment(Vector2 minSize, Vector2 maxSize)
        {
            this.minSize = minSize;
            this.maxSize = maxSize;
        }



        /// <summary>
        /// A component of zero or less means no bound on that side. The maximum is applied last, so
        /// it wins when the minimum is larger. For example, min 100 and max 150 turn 80 into 100
        /// and 200 into 150.
        /// </summary>
        public float CalculateWidth(float width)
        {
            if (minSize.x > 0f)
            {
                width = Mathf.Max(minSize.x, width);
            }

            if (maxSize.x > 0f)
            {
                width = Mathf.Min(width, maxSize.x);
            }

            return width;
        }

        public float CalculateHeight(float height)
        {
            if (minSize.y > 0f)
            {
                height = Mathf.Max(minSize.y, height);
            }

            if (maxSize.y > 0f)
            {
                height = Mathf.Min(height, maxSize.y);
            }

            return height;
        }



        /// <summary>
        /// The height component stays 0, so CalculateHeight leaves heights unchanged and only the
        /// width is fixed.
        /// </summary>
        public static GuiAlignment FixedWidth(float width)
        {
            Vector2 size = new Vector2(width, 0f);
            return new GuiAlignment(size, size);
        }

        public static GuiAlignment FixedHeight(float height)
        {
            Vector2 size = new Vector2(0f, height);
            return new GuiAlignment(size, size);
        }

        public static GuiAlignment FixedSize(float size)
        {
            Vector2 sizeVector = new Vector2(size, size);
            return new GuiAlignment(sizeVector, sizeVector);
        }

        public static GuiAlignment FixedSize(float horizontalSize, float verticalSize)
        {
            Vector2 size = new Vector2(horizontalSize, verticalSize);
            return new GuiAlignment(size, size);
        }

        public static GuiAlignment FixedSize(Vector2 size)
        {
            return new GuiAlignment(size, size);
        }


    }
}
