/*
 * Stacks children from top to bottom. Each child is stretched to at least the full remaining
 * width, and the shared positioning moves down by the child's height.
 */
using System;

using UnityEngine;

namespace DallaVo.Gui
{
	public class GuiElementVerticalGroup : BaseGuiElementGroup
	{
        private const float indentSpacing = 10f;


        public GuiElementVerticalGroup(Action onElementsChanged = null) : base(onElementsChanged)
        {

        }

        public GuiElementVerticalGroup(GuiFormat format, Action onElementsChanged = null) : base(format, onElementsChanged)
        {

        }




		protected override Rect UpdatePositioning(IGuiPositioning positioning, IGuiElement element)
		{
			Rect position = positioning.position;
			
			Rect bounds = element.CalculateBounds(positioning);
			
			// For example, with 200x400 remaining and an 80x20 child, the child gets a 200x20
			// rect, and the next one starts 20 lower with 380 of height left. The child's
			// alignment is not used here.
			float width = Mathf.Max(position.width, bounds.width);
			float height = bounds.height;
			
			Rect updatedBounds = new Rect(position.x, position.y, width, height);
			positioning.MoveVertical(height);
			
			return updatedBounds;
		}


        public static GuiElementVerticalGroup Create(IGuiElementGroup group)
        {
            GuiElementVerticalGroup element = new GuiElementVerticalGroup();
            group.AddElement(element);
            return element;
        }

        public static GuiElementVerticalGroup Create(IGuiElementGroup group, GuiFormat format)
        {
            GuiElementVerticalGroup element = new GuiElementVerticalGroup(format);
            group.AddElement(element);
            return element;
        }
	}
}
