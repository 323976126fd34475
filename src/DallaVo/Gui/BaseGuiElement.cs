/*
 * Base for a single IMGUI control: it takes content, style, padding and alignment from an
 * immutable GuiFormat, measures itself from its style plus padding, and draws through Render,
 * which wraps the subclass's RenderElement in the element's enabled flag.
 */
using UnityEngine;

namespace DallaVo.Gui
{
	public abstract class BaseGuiElement : IGuiElement
    {
        private readonly GuiFormat format;

        protected GUIContent label
        {
            get { return format.content; }
        }

        protected virtual GUIStyle defaultStyle
        {
            get { return null; }
        }

        protected GUIStyle style
        {
            get
            {
                return format.hasStyle ? format.style : defaultStyle;
            }
        }

        public bool enabled
		{
			get;
			set;
		}

        public GuiPadding padding
        {
            get { return format.padding; }
        }

        public GuiAlignment alignment
        {
            get { return format.alignment; }
        }


        protected BaseGuiElement(GuiFormat format)
        {
            enabled = true;

            this.format = format;
        }


        public virtual void Dispose()
		{
			
		}
		
		public virtual Rect CalculateBounds(IGuiPositioning positioning)
		{
			// The content is measured with the format's style, or with the subclass's defaultStyle
			// when the format has none.
			Vector2 elementSize = style.CalcSize(label);
			// For example, an 80x18 label with the default padding of 1 above and 1 below gives
			// 80x20.
			Vector2 paddedSize = padding.CalculatePaddedSize(elementSize);

			Rect positioningRect = positioning.position;
			return new Rect(positioningRect.x, positioningRect.y, paddedSize.x, paddedSize.y);
		}
		
		public bool Render(Rect position)
		{
			bool oldEnabledState = GUI.enabled;
			// GUI.enabled is global IMGUI state. It is restored after drawing so that a disabled
			// element does not grey out everything drawn after it.
			GUI.enabled = enabled;

			bool result = RenderElement(position);

			GUI.enabled = oldEnabledState;

			return result;
		}
		
		protected abstract bool RenderElement(Rect position);
	}
}
