/*
 * Lays out a list of child elements inside padding and draws them. CalculateBounds walks the
 * children in order through one shared positioning, which each subclass's UpdatePositioning
 * advances. It caches each child's rect in elementBounds and their union in bounds. RenderElement
 * draws from those caches, so CalculateBounds must run after the last AddElement and before
 * Render.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace DallaVo.Gui
{
	public abstract class BaseGuiElementGroup : BaseGuiElement, IGuiElementGroup
	{
        public event Action onElementsChanged;

		protected readonly List<IGuiElement> elements;

		protected Rect[] elementBounds;
		protected Rect bounds;


        protected int numElements
		{
            get { return elements.Count; }
		}
	

        protected BaseGuiElementGroup(GuiFormat format, Action onElementsChanged = null) : base(format)
		{
			elements = new List<IGuiElement>();
            this.onElementsChanged = onElementsChanged;
        }

        protected BaseGuiElementGroup(Action onElementsChanged = null) : this(GuiFormat.blank, onElementsChanged)
        {

        }



		public void Reset()
		{
			elements.Clear();
		}
		
		public void AddElement(IGuiElement element)
		{
			elements.Add(element);
		}
		
	
		public override Rect CalculateBounds(IGuiPositioning positioning)
		{
			Vector2 topLeft = padding.topLeft;
			Vector2 bottomRight = padding.bottomRight;

			Rect initialPosition = positioning.position;

			// Example: padding of 2 at the top and bottom and 4 at the sides, in a 200x100 area at
			// (0,0), gives children an area that starts at (4,2) and measures 192x96.
			IGuiPositioning paddedPositioning = new GuiPositioning(initialPosition.position, initialPosition.size - bottomRight);
			paddedPositioning.Move(topLeft);

			elementBounds = new Rect[numElements];
			// Bounds start as the top-left padding alone and grow by each child, so the
			// bottom-right padding is only added at the end.
			bounds = new Rect(initialPosition.position, topLeft);

			for (int i = 0; i < numElements; i ++)
			{
				IGuiElement element = elements[i];

                Rect updatedBounds = UpdatePositioning(paddedPositioning, element);
				
				bounds = bounds.Union(updatedBounds);

				elementBounds[i] = updatedBounds;
			}

			bounds.size += bottomRight;
			return bounds;
		}
		
		protected override bool RenderElement(Rect position)
		{
			if (numElements > 0)
			{
				bool elementsChanged = false;
				
				if (numElements > 0 && style != null)
				{
					// The background box covers the cached group bounds, not the rect passed in.
					GUI.Box(bounds, label, style);
				}

				for (int i = 0; i < numElements; i ++)
				{
					IGuiElement element = elements[i];
                    Rect bounds = elementBounds[i];

					bool elementChanged = element.Render(bounds);
					elementsChanged |= elementChanged;
				}

				// This is true when any child reported a change, so nested groups pass the signal
				// up to their parent.
				if (elementsChanged)
				{
                    if (onElementsChanged != null)
                    {
                        onElementsChanged();
                    }

					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

        protected abstract Rect UpdatePositioning(IGuiPositioning positioning, IGuiElement element);
    }
}
