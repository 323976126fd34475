/*
 * An invisible element that reserves a fixed gap in a group. It draws nothing and reports no
 * change, and its size comes from the stored spacing rather than from a style.
 */
using UnityEngine;

namespace DallaVo.Gui
{
	public class GuiElementSpacing : BaseGuiElement
	{
        public const float defaultHorizontal = 4f;
        public const float defaultVertical = 4f;


        private readonly Vector2 spacing;
		
		
		/// <summary>
		/// This override is needed because the format has no style and defaultStyle is null, so the
		/// base measurement would call CalcSize on null. Padding is ignored here.
		/// </summary>
		public override Rect CalculateBounds(IGuiPositioning positioning)
		{
			Rect position = positioning.position;
            return new Rect(position.x, position.y, spacing.x, spacing.y);
		}



        /// <summary>
        /// The FixedSize alignment makes a horizontal group give exactly the spacing width instead
        /// of the rest of the row. A vertical group still widens it to the row but moves down only
        /// by spacing.y.
        /// </summary>
        public GuiElementSpacing(float spacing) : base(new GuiFormat(GUIContent.none, null, GuiPadding.zero, GuiAlignment.FixedSize(spacing)))
        {
            this.spacing = new Vector2(spacing, spacing);
        }

        public GuiElementSpacing(float horizontalSpacing, float verticalSpacing) : base(new GuiFormat(GUIContent.none, null, GuiPadding.zero, GuiAlignment.FixedSize(horizontalSpacing, verticalSpacing)))
        {
            this.spacing = new Vector2(horizontalSpacing, verticalSpacing);
        }

        public GuiElementSpacing(Vector2 spacing) : base(new GuiFormat(GUIContent.none, null, GuiPadding.zero, GuiAlignment.FixedSize(spacing)))
        {
            this.spacing = spacing;
        }



        protected override bool RenderElement(Rect position)
        {
            return false;
        }



        public static GuiElementSpacing Create(IGuiElementGroup group, float spacing)
        {
            GuiElementSpacing element = new GuiElementSpacing(spacing);
            group.AddElement(element);
            return element;
        }

        public static GuiElementSpacing Create(IGuiElementGroup group, float horizontalSpacing, float verticalSpacing)
        {
            GuiElementSpacing element = new GuiElementSpacing(horizontalSpacing, verticalSpacing);
            group.AddElement(element);
            return element;
        }

        public static GuiElementSpacing Create(IGuiElementGroup group, Vector2 spacing)
        {
            GuiElementSpacing element = new GuiElementSpacing(spacing);
            group.AddElement(element);
            return element;
        }

        /// <summary>
        /// Creates a 4 by 4 gap, which in a vertical group pushes the next row down by 4.
        /// </summary>
        public static GuiElementSpacing CreateDefault(IGuiElementGroup group)
        {
            return Create(group, defaultHorizontal, defaultVertical);
        }
	}
}
