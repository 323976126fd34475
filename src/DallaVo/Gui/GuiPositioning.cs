/*
 * Tracks the free rectangle left for layout. Each Move shifts the origin and shrinks the size by
 * the same delta, so the far edge stays where it is. Reset returns to the rect given at
 * construction, with indent level 0.
 */
using UnityEngine;

namespace DallaVo.Gui
{
    public class GuiPositioning : IGuiPositioning
    {
        private readonly Rect initialPosition;

        private int internalIndentLevel;

        public Rect position
        {
            get;
            private set;
        }

        public int indentLevel
        {
            get { return internalIndentLevel; }
            set
            {
                if (internalIndentLevel != value)
                {
                    // The shift is the change in level × 10, applied to the current rect. For example, setting
                    // level 2 from level 0 at x 0 with width 200 gives x 20 and width 180.
                    float indentOffset = (value - internalIndentLevel) * 10f;
                    position = new Rect(position.x + indentOffset, position.y, position.width - indentOffset, position.height);
                    internalIndentLevel = value;
                }
            }
        }


        public GuiPositioning(Rect position)
        {
            initialPosition = position;
            Reset();
        }

        public GuiPositioning(Vector2 position, Vector2 size) : this(new Rect(position, size))
        {

        }

        public GuiPositioning(float x, float y, float width, float height) : this(new Rect(x, y, width, height))
        {

        }

        /// <summary>
        /// Copies only the other positioning's current rect. Its indent level is not carried over,
        /// and later moves on either object do not affect the other.
        /// </summary>
        public GuiPositioning(IGuiPositioning positioning) : this(positioning.position)
        {

        }



        public void Reset()
        {
            position = initialPosition;
            internalIndentLevel = 0;
        }

        public void MoveHorizontal(float delta)
        {
            position = new Rect(position.x + delta, position.y, position.width - delta, position.height);
        }

        public void MoveVertical(float delta)
        {
            position = new Rect(position.x, position.y + delta, position.width, position.height - delta);
        }

        public void Move(Vector2 delta)
        {
            position = new Rect(position.x + delta.x, position.y + delta.y, position.width - delta.x, position.height - delta.y);
        }

        public void Move(float deltaX, float deltaY)
        {
            position = new Rect(position.x + deltaX, position.y + deltaY, position.width - deltaX, position.height - deltaY);
        }
    }
}
