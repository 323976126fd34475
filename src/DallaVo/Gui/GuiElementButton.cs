/*
 * Draws a push button, using the skin's button style by default, and invokes onPressed on the
 * frame GUI.Button reports a click.
 */
using System;

using UnityEngine;

namespace DallaVo.Gui
{
	public class GuiElementButton : BaseGuiElement
	{
        public event Action onPressed;

		protected override GUIStyle defaultStyle
		{
			get { return GUI.skin.button; }
		}

        
        public GuiElementButton(GuiFormat format, Action onPressed) : base(format)
        {
            this.onPressed = onPressed;
        }
		

		protected override bool RenderElement(Rect position)
		{
			if (GUI.Button(position, label, style))
			{
                if (onPressed != null) onPressed();
			}

			// Always false, so a press never counts as a change for the enclosing group's
			// onElementsChanged.
			return false;
		}


        public static GuiElementButton Create(IGuiElementGroup group, GuiFormat format, Action onPressed)
        {
            GuiElementButton element = new GuiElementButton(format, onPressed);
            group.AddElement(element);
            return element;
        }
	}
}
