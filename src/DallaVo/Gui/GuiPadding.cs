/*
 * Immutable insets in the order top, left, bottom, right, with helpers that return them as x/y
 * vectors and add them around a content size.
 */
using UnityEngine;

namespace DallaVo.Gui
{
	public struct GuiPadding
	{
        public static readonly GuiPadding zero = new GuiPadding(0f, 0f, 0f, 0f);
		
		
		public readonly float top;
		public readonly float left;
		public readonly float bottom;
		public readonly float right;

        public Vector2 topLeft
        {
            // x is the left inset and y is the top inset, matching the screen axes.
            get { return new Vector2(left, top); }
        }

        public Vector2 bottomRight
        {
            get { return new Vector2(right, bottom); }
        }

        public Vector2 size
        {
            get { return new Vector2(left + right, top + bottom); }
        }
		

		public GuiPadding(float top, float left, float bottom, float right)
		{
			this.top = top;
			this.left = left;
			this.bottom = bottom;
			this.right = right;
		}


		public Vector2 CalculatePaddedSize(Vector2 size)
		{
			// For example, padding (2, 4, 2, 4) around 80x18 gives 88x22.
			float width = left + size.x + right;
			float height = top + size.y + bottom;
			
			return new Vector2(width, height);
		}
	}
}
