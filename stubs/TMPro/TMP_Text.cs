// Stands in for TextMesh Pro (namespace TMPro): TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_FontAsset and
// FontStyles, with the members the game calls. The text keeps its string, colour (Graphic.color), font, size
// and style; nothing is drawn. GenerateTextMesh runs for every active text at the end of each frame, where
// TextMesh Pro rebuilds its mesh before rendering.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Font style flags of a text.</summary>
    [Flags]
    public enum FontStyles
    {
    }

    /// <summary>A font asset of TextMesh Pro.</summary>
    public class TMP_FontAsset : ScriptableObject
    {
    }

    /// <summary>The common base of TextMesh Pro's UI and 3D text components.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly List<TMP_Text> texts = new List<TMP_Text>();

        [SerializeField] string m_text = "";
        [SerializeField] TMP_FontAsset m_fontAsset;
        [SerializeField] FontStyles m_fontStyle;
        [SerializeField] float m_fontSize = 36f;
        [SerializeField] float m_fontSizeMin = 18f;
        [SerializeField] float m_fontSizeMax = 72f;
        [SerializeField] bool m_enableAutoSizing;

        static TMP_Text()
        {
            Engine.FrameEnded += RebuildAll;
            Engine.Resetting += texts.Clear;
        }

        protected TMP_Text() { texts.Add(this); }

        public string text { get { return m_text; } set { m_text = value ?? ""; } }
        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        public FontStyles fontStyle { get { return m_fontStyle; } set { m_fontStyle = value; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public float fontSizeMin { get { return m_fontSizeMin; } set { m_fontSizeMin = value; } }
        public float fontSizeMax { get { return m_fontSizeMax; } set { m_fontSizeMax = value; } }
        public bool enableAutoSizing { get { return m_enableAutoSizing; } set { m_enableAutoSizing = value; } }

        /// <summary>Builds the text's mesh from its current settings; headless there is no mesh to fill.</summary>
        protected virtual void GenerateTextMesh()
        {
        }

        static void RebuildAll()
        {
            texts.RemoveAll(t => t == null);
            foreach (var t in texts.ToArray())
                if (t.isActiveAndEnabled) t.GenerateTextMesh();
        }
    }

    /// <summary>A TextMesh Pro text drawn by a Canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>A TextMesh Pro text drawn in the 3D world.</summary>
    public class TextMeshPro : TMP_Text
    {
    }
}
