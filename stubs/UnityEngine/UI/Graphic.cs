// Stands in for UnityEngine.UI.Graphic and MaskableGraphic: the base of the drawn UI elements
// (nothing is drawn here), with colour, raycast target and its screen-rectangle hit test.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>The nearest enabled Canvas on this object or above it.</summary>
        public Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        /// <summary>True when the screen point falls in this rectangle and no canvas group above blocks raycasts.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            var rt = rectTransform;
            if (rt == null || !isActiveAndEnabled) return false;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, sp, eventCamera, out Vector2 local) || !rt.rect.Contains(local)) return false;
            return CanvasGroup.Allows(transform, g => g.blocksRaycasts);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
