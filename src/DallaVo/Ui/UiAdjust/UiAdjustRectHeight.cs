/*
 * Adjusts the y of a RectTransform's size delta for each display type and orientation and leaves
 * the x untouched.
 */
using UnityEngine;

namespace DallaVo.Ui.UiAdjust
{
    public class UiAdjustRectHeight : UiAdjustFloat
    {
        private RectTransform cachedRectTransform;

        protected override void CacheUiComponent()
        {
            cachedRectTransform = GetComponent<RectTransform>();
        }

        protected override float CurrentUiValue
        {
            get
            {
                return cachedRectTransform.sizeDelta.y;
            }
        }

        protected override void SetUiValue(float setValue)
        {
            cachedRectTransform.sizeDelta = new Vector2(cachedRectTransform.sizeDelta.x, setValue);
        }

        protected override void ApplyAdjustDelta(float deltaAdjust)
        {
            // The delta adds to the restored value: a recorded 200 with a delta of 34 becomes 234.
            cachedRectTransform.sizeDelta = new Vector2(cachedRectTransform.sizeDelta.x, cachedRectTransform.sizeDelta.y + deltaAdjust);
        }
    }
}
