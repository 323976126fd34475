/*
 * Sets a CanvasScaler's width/height match weight for each display type and orientation.
 */
using UnityEngine.UI;

namespace DallaVo.Ui.UiAdjust
{
    public class UiAdjustCanvasScalerWidthHeightMatch : UiAdjustFloat
    {
        private CanvasScaler cachedCanvasScaler;

        protected override void CacheUiComponent()
        {
            cachedCanvasScaler = GetComponent<CanvasScaler>();
        }

        protected override float CurrentUiValue
        {
            get
            {
                return cachedCanvasScaler.matchWidthOrHeight;
            }
        }

        protected override void SetUiValue(float setValue)
        {
            cachedCanvasScaler.matchWidthOrHeight = setValue;
        }

        protected override void ApplyAdjustDelta(float deltaAdjust)
        {
            // Unlike the additive adjusters, this delta replaces the match value outright: a delta
            // of 1 gives a match of 1, whatever value was restored first.
            cachedCanvasScaler.matchWidthOrHeight = deltaAdjust;
        }
    }
}
