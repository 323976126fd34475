// Stands in for UnityEngine.UI.ScrollRect: a drag moves the content inside the viewport on the
// allowed axes; the normalized position is where the content stands in its scrollable range (0 left
// or bottom, 1 right or top). The content snaps back within range when the drag ends.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [System.NonSerialized] private Vector2 m_DragStartPointer, m_DragStartContent;
        [System.NonSerialized] private bool m_Dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

        /// <summary>The viewport: with no viewport set, as here, Unity uses the scroll rect's own rectangle.</summary>
        RectTransform ViewRect { get { return (RectTransform)transform; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

        /// <summary>The content's lower edge and size on an axis, in the viewport's space.</summary>
        void ContentRange(int axis, out float min, out float size)
        {
            var local = ViewRect.InverseTransformPoint(m_Content.TransformPoint(m_Content.rect.min));
            var far = ViewRect.InverseTransformPoint(m_Content.TransformPoint(m_Content.rect.max));
            min = Mathf.Min(local[axis], far[axis]);
            size = Mathf.Abs(far[axis] - local[axis]);
        }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null) return 0f;
            var view = ViewRect.rect;
            ContentRange(axis, out float min, out float size);
            float hidden = size - view.size[axis];
            if (hidden <= 0f) return view.min[axis] > min ? 1f : 0f;
            return (view.min[axis] - min) / hidden;
        }

        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            var view = ViewRect.rect;
            ContentRange(axis, out float min, out float size);
            float target = view.min[axis] - value * (size - view.size[axis]);
            float delta = target - min;
            if (Mathf.Abs(delta) < 0.001f) return;
            var p = m_Content.anchoredPosition;
            p[axis] += delta;
            m_Content.anchoredPosition = p;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            m_DragStartPointer = eventData.position;
            m_DragStartContent = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        /// <summary>Moves the content with the pointer on the allowed axes (in the viewport's units).</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            var scale = ViewRect.lossyScale;
            var moved = eventData.position - m_DragStartPointer;
            var p = m_DragStartContent;
            if (m_Horizontal && scale.x != 0f) p.x += moved.x / scale.x;
            if (m_Vertical && scale.y != 0f) p.y += moved.y / scale.y;
            m_Content.anchoredPosition = p;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (!m_Dragging) return;
            m_Dragging = false;
            var n = normalizedPosition;
            if (m_Horizontal) horizontalNormalizedPosition = Mathf.Clamp01(n.x);
            if (m_Vertical) verticalNormalizedPosition = Mathf.Clamp01(n.y);
        }
    }
}
