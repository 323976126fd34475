// Stands in for UnityEngine.UI.LayoutElement and AspectRatioFitter. LayoutElement keeps the sizes it
// reports to a layout (-1 when unset); AspectRatioFitter resizes its rectangle to keep an aspect ratio.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float m_MinWidth = -1f, m_MinHeight = -1f, m_PreferredWidth = -1f, m_PreferredHeight = -1f, m_FlexibleWidth = -1f, m_FlexibleHeight = -1f;

        public virtual float minWidth { get { return m_MinWidth; } set { Change(ref m_MinWidth, value); } }
        public virtual float minHeight { get { return m_MinHeight; } set { Change(ref m_MinHeight, value); } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { Change(ref m_PreferredWidth, value); } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { Change(ref m_PreferredHeight, value); } }
        public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { Change(ref m_FlexibleWidth, value); } }
        public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { Change(ref m_FlexibleHeight, value); } }

        void Change(ref float field, float value)
        {
            if (field == value) return;
            field = value;
            SetDirty();
        }

        /// <summary>Marks the layout for a rebuild. No layout group is part of this stand-in, so there is
        /// nothing that reads the sizes again.</summary>
        protected void SetDirty() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None = 0, WidthControlsHeight = 1, HeightControlsWidth = 2, FitInParent = 3, EnvelopeParent = 4 }

        [SerializeField] private AspectMode m_AspectMode = AspectMode.None;
        [SerializeField] private float m_AspectRatio = 1f;

        public AspectMode aspectMode { get { return m_AspectMode; } set { m_AspectMode = value; UpdateRect(); } }
        /// <summary>Width divided by height.</summary>
        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; UpdateRect(); } }

        protected override void OnEnable() { base.OnEnable(); UpdateRect(); }

        void UpdateRect()
        {
            var rt = transform as RectTransform;
            if (rt == null || !IsActive() || m_AspectRatio <= 0f) return;
            var size = rt.rect.size;
            var sd = rt.sizeDelta;
            switch (m_AspectMode)
            {
                case AspectMode.WidthControlsHeight: sd.y += size.x / m_AspectRatio - size.y; rt.sizeDelta = sd; break;
                case AspectMode.HeightControlsWidth: sd.x += size.y * m_AspectRatio - size.x; rt.sizeDelta = sd; break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    var parent = rt.parent as RectTransform;
                    if (parent == null) return;
                    var ps = parent.rect.size;
                    bool byWidth = (ps.y * m_AspectRatio < ps.x) == (m_AspectMode == AspectMode.EnvelopeParent);
                    var target = byWidth ? new Vector2(ps.x, ps.x / m_AspectRatio) : new Vector2(ps.y * m_AspectRatio, ps.y);
                    rt.anchorMin = Vector2.zero;
                    rt.anchorMax = Vector2.one;
                    rt.anchoredPosition = Vector2.zero;
                    rt.sizeDelta = target - ps;
                    break;
            }
        }
    }
}
