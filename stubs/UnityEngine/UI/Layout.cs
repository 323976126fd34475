// Stands in for UnityEngine.UI.LayoutElement and AspectRatioFitter. LayoutElement keeps the sizes it
// reports to a layout (-1 when unset); AspectRatioFitter keeps an aspect ratio.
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

    /// <summary>Its aspect mode stays None, as nothing here sets another, so, as in Unity, it keeps its
    /// aspect ratio without resizing its rectangle.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        [SerializeField] private float m_AspectRatio = 1f;

        /// <summary>Width divided by height.</summary>
        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }
    }
}
