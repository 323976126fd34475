// Stands in for UnityEngine.UI.Text with FontStyle and TextAnchor: a label that keeps its text,
// font, size and style (nothing is drawn).
namespace UnityEngine
{
    public enum FontStyle { Normal = 0 }

    public enum TextAnchor { }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;

        /// <summary>The shown string; null is kept as empty.</summary>
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
    }
}
