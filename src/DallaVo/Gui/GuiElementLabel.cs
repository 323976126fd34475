/*
 * Draws static text with the skin's label style by default. It never reports a change, so it
 * cannot trigger a group's onElementsChanged.
 */
using UnityEngine;

namespace DallaVo.Gui
{
	public class GuiElementLabel : BaseGuiElement
	{
		protected override GUIStyle defaultStyle
		{
			get { return GUI.skin.label; }
		}


        public GuiElementLabel(GuiFormat format) : base(format)
        {
            
        }


		protected override bool RenderElement(Rect position)
		{
			GUI.Label(position, label, style);
			return false;
		}


        public static GuiElementLabel Create(IGuiElementGroup group, GuiFormat format)
        {
            GuiElementLabel element = new GuiElementLabel(format);
            group.AddElement(element);
            return element;
        }

	}
}
