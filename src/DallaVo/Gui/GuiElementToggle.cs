/*
 * A checkbox holding a bool. Every render passes the current value to GUI.Toggle and stores the
 * result through the setter, which detects changes.
 */
using System;

using UnityEngine;

namespace DallaVo.Gui
{
	public class GuiElementToggle : BaseGuiElementValue<bool>
	{
		protected override GUIStyle defaultStyle
		{
			get { return GUI.skin.toggle; }
		}


        public GuiElementToggle(GuiFormat format, bool initialValue, Action<bool> onValueChanged = null) : base(format, initialValue, onValueChanged)
        {
            
        }
		

		protected override bool RenderElement(Rect position)
		{
            value = GUI.Toggle(position, value, label, style);
			// Returns valueHasChanged, so a click makes the enclosing group return true and fire
			// onElementsChanged.
			return valueHasChanged;
		}

		
        public static GuiElementToggle Create(IGuiElementGroup group, GuiFormat format, bool initialValue, Action<bool> onValueChanged = null)
        {
            GuiElementToggle element = new GuiElementToggle(format, initialValue, onValueChanged);
            group.AddElement(element);
            return element;
        }
	}
}
