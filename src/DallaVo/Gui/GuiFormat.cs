/*
 * Immutable description of how an element looks: content, an optional style, padding and an
 * optional alignment. The shorter constructors fall back to GUIContent.none, no style and a
 * padding of 1 above and below. Implicit conversions let a plain string or GUIContent be passed
 * wherever a format is expected. GuiFormatLayout adds GUILayoutOption values, which stay null
 * unless they are given.
 */
using UnityEngine;

namespace DallaVo.Gui
{
    public class GuiFormat
    {
        /// <summary>
        /// blank has no style, so elements built with it fall back to their defaultStyle, and
        /// groups built with it draw no background box.
        /// </summary>
        public static readonly GuiFormat blank = new GuiFormat(null);
        public static readonly GuiFormat box = new GuiFormat(GUI.skin.box);
        public static readonly GuiFormat button = new GuiFormat(GUI.skin.button);
        public static readonly GuiFormat label = new GuiFormat(GUI.skin.label);

        /// <summary>
        /// The order is top, left, bottom, right: 1 unit above and below, none at the sides.
        /// </summary>
        private static readonly GuiPadding defaultPadding = new GuiPadding(1f, 0f, 1f, 0f);

        public readonly GUIContent content;
        public readonly GUIStyle style;
		public readonly GuiPadding padding;
        public readonly GuiAlignment alignment;

        public bool hasStyle
        {
            get { return style != null; }
        }

        public bool hasContent
        {
            // Compares against the shared GUIContent.none instance.
            get { return content != GUIContent.none; }
        }


        public GuiFormat(GUIContent content, GUIStyle style, GuiPadding padding, GuiAlignment alignment = null)
        {
            this.content = content;

            this.style = style;
            this.padding = padding;

            this.alignment = alignment;
        }

        public GuiFormat(string content, GUIStyle style, GuiPadding padding, GuiAlignment alignment = null) : this(new GUIContent(content), style, padding, alignment)
        {

        }

        public GuiFormat(GUIStyle style = null) : this(GUIContent.none, style, defaultPadding, null)
        {

        }

        public GuiFormat(GUIContent content, GUIStyle style = null) : this(content, style, defaultPadding, null)
        {

        }

        public GuiFormat(string label, GUIStyle style = null) : this(label, style, defaultPadding, null)
        {

        }


        public Vector2 CalculatePaddedSize(Vector2 size)
        {
            return padding.CalculatePaddedSize(size);
        }


        /// <summary>
        /// Lets call sites pass a string as a format. The result has no style and uses the default
        /// padding.
        /// </summary>
        public static implicit operator GuiFormat(string label)
        {
            return new GuiFormat(label);
        }

        public static implicit operator GuiFormat(GUIContent content)
        {
            return new GuiFormat(content);
        }
    }

    public class GuiFormatLayout : GuiFormat
    {
        /// <summary>
        /// Null unless a constructor that takes options was used.
        /// </summary>
        public readonly GUILayoutOption[] options;

        public GuiFormatLayout() : base()
        {

        }

        public GuiFormatLayout(GUIContent label) : base(label)
        {

        }

        public GuiFormatLayout(GUIContent label, GUIStyle style) : base(label, style)
        {

        }

        public GuiFormatLayout(GUIContent label, GUIStyle style, GUILayoutOption[] options) : base(label, style)
        {
            this.options = options;
        }

        public GuiFormatLayout(string label) : base(label)
        {

        }

        public GuiFormatLayout(string label, GUIStyle style) : base(label, style)
        {

        }

        public GuiFormatLayout(string label, GUIStyle style, GUILayoutOption[] options) : base(label, style)
        {
            this.options = options;
        }



        /// <summary>
        /// Lets a string stand for a GuiFormatLayout as well, which as a subclass also converts to
        /// GuiFormat.
        /// </summary>
        public static implicit operator GuiFormatLayout(string label)
        {
            return new GuiFormatLayout(label);
        }

        public static implicit operator GuiFormatLayout(GUIContent label)
        {
            return new GuiFormatLayout(label);
        }
    }
}
