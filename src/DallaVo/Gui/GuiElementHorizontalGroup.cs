/*
 * Places children from left to right. Each child is measured at the current position and given a
 * width from its alignment, and then the shared positioning moves right by that width.
 */
using System;

using UnityEngine;

namespace DallaVo.Gui
{
	public class GuiElementHorizontalGroup : BaseGuiElementGroup
	{
        public GuiElementHorizontalGroup(Action onElementsChanged = null) : base(onElementsChanged)
        {
            
        }

        public GuiElementHorizontalGroup(GuiFormat format, Action onElementsChanged = null) : base(format, onElementsChanged)
        {
            
        }




        protected override Rect UpdatePositioning(IGuiPositioning positioning, IGuiElement element)
		{
			Rect position = positioning.position;
			
			Rect bounds = element.CalculateBounds(positioning);
			
			float width = bounds.width;
			GuiAlignment alignment = element.alignment;
			
			// Without an alignment, a child takes the larger of its own width and all the
			// remaining width. For example, with 300 left, an 80-wide label gets 300, but with
			// FixedWidth(120) it gets 120 and leaves 180 for the next child.
			float resolvedWidth = alignment != null ? alignment.CalculateWidth(width) : Mathf.Max(position.width, width);
			float height = bounds.height;
			
			// Only the width is resolved here; the height stays as the child measured it.
			Rect updatedBounds = new Rect(position.x, position.y, resolvedWidth, height);
			positioning.MoveHorizontal(resolvedWidth);
			
			return updatedBounds;
		}

        
        public static GuiElementHorizontalGroup Create(IGuiElementGroup group)
        {
            GuiElementHorizontalGroup element = new GuiElementHorizontalGroup();
            group.AddElement(element);
            return element;
        }

        public static GuiElementHorizontalGroup Create(IGuiElementGroup group, GuiFormat format)
        {
            GuiElementHorizontalGroup element = new GuiElementHorizontalGroup(format);
            group.AddElement(element);
            return element;
        }
	}
}
