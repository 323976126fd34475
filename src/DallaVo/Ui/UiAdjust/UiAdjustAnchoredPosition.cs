/*
 * Adjusts a RectTransform's anchored position for each display type and orientation. The base
 * class records the starting position at Awake and restores it on each adjustment. It then adds
 * the matching offset, and the z component is dropped because the position is two-dimensional.
 */
using UnityEngine;

namespace DallaVo.Ui.UiAdjust
{
    public class UiAdjustAnchoredPosition : UiAdjustVector3
    {
        private RectTransform cachedRectTransform;

        protected override void CacheUiComponent()
        {
            cachedRectTransform = GetComponent<RectTransform>();
        }

        protected override Vector3 CurrentUiValue
        {
            get
            {
                return cachedRectTransform.anchoredPosition;
            }
        }

        protected override void SetUiValue(Vector3 setValue)
        {
            cachedRectTransform.anchoredPosition = setValue;
        }

        protected override void ApplyAdjustDelta(Vector3 deltaAdjust)
        {
            cachedRectTransform.anchoredPosition += (Vector2)deltaAdjust;
        }
    }
}
