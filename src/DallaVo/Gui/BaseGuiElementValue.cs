/*
 * Holds a typed value for an element. The protected setter raises onValueChanged only when the new
 * value differs under the default equality comparer, and valueHasChanged lets RenderElement report
 * that edit to the enclosing group.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace DallaVo.Gui
{
	public abstract class BaseGuiElementValue<TValue> : BaseGuiElement
	{
		private TValue internalValue;

		public TValue value
		{
			get { return internalValue; }
			protected set
			{
				if (! EqualityComparer<TValue>.Default.Equals(internalValue, value))
				{
                    // Handlers receive the new value while value still returns the old one,
                    // because the field is assigned afterwards.
                    if (onValueChanged != null)
                    {
                        onValueChanged(value);
                    }
                    
					internalValue = value;
					valueHasChanged = true;
				}
			}
		}
		
        public event Action<TValue> onValueChanged;
		

		private bool internalValueHasChanged;

		protected bool valueHasChanged
		{
			get
			{
				bool changed = internalValueHasChanged;
				internalValueHasChanged = false;
				return changed;
			}
			private set { internalValueHasChanged = value; }
		}


        protected BaseGuiElementValue(GuiFormat format, TValue initialValue) : base(format)
        {
            internalValue = initialValue;
        }

        protected BaseGuiElementValue(GuiFormat format, TValue initialValue, Action<TValue> onValueChanged) : base(format)
        {
            internalValue = initialValue;
            this.onValueChanged = onValueChanged;
        }
	}
}
