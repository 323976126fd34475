/*
 * Adjusts a RectTransform's local position for each display type and orientation by adding the
 * matching offset, z included, to the position recorded at Awake.
 */
using UnityEngine;

namespace DallaVo.Ui.UiAdjust
{
    public class UiAdjustLocalPosition : UiAdjustVector3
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
                return cachedRectTransform.localPosition;
            }
        }

        protected override void SetUiValue(Vector3 setValue)
        {
            cachedRectTransform.localPosition = setValue;
        }

        protected override void ApplyAdjustDelta(Vector3 deltaAdjust)
        {
            // For example, a recorded (0, 100, 0) with a delta of (0, -44, 0) ends at (0, 56, 0).
            cachedRectTransform.localPosition += deltaAdjust;
        }
    }
}
