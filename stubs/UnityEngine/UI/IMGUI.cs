// Stands in for the immediate-mode GUI (UnityEngine GUI, GUISkin, GUIStyle, GUIContent,
// GUILayoutOption): draws nothing and takes no input, so a button is never clicked and a toggle
// keeps its value; a style measures content from the length of its text.
namespace UnityEngine
{
    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent("");

        public string text { get; set; }

        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        internal float charWidth = 7f, lineHeight = 16f, padX, padY;

        public GUIStyle() { }
        internal GUIStyle(float padX, float padY) { this.padX = padX; this.padY = padY; }

        /// <summary>The size of the content: its longest line times a character width, by its line count, plus padding.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            var lines = (content != null && content.text != null ? content.text : "").Split('\n');
            int longest = 0;
            foreach (var l in lines) longest = Mathf.Max(longest, l.Length);
            return new Vector2(longest * charWidth + padX, lines.Length * lineHeight + padY);
        }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle(12f, 6f);
        public GUIStyle button { get; set; } = new GUIStyle(12f, 6f);
        public GUIStyle label { get; set; } = new GUIStyle(6f, 6f);
        public GUIStyle toggle { get; set; } = new GUIStyle(27f, 6f);
    }

    public sealed class GUILayoutOption { internal GUILayoutOption() { } }

    public static class GUI
    {
        static GUISkin defaultSkin;

        public static bool enabled { get; set; } = true;
        public static GUISkin skin { get { return defaultSkin != null ? defaultSkin : defaultSkin = ScriptableObject.CreateInstance<GUISkin>(); } }

        public static void Box(Rect position, GUIContent content, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return false; }
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return value; }
    }
}
