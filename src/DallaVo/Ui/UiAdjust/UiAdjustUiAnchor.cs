/*
 * Adjusts a RectTransform's four edge offsets for each display type and orientation. Left, right,
 * top and bottom are held in an AnchorInfo, and the matching entry's values are added edge by
 * edge.
 */
using UnityEngine;

namespace DallaVo.Ui.UiAdjust
{
    public class UiAdjustUiAnchor : UiAdjustGeneric<AnchorInfo>
    {
        [System.Serializable]
        protected class AdjustInfoAnchor : AdjustInfo
        {
        }

        [SerializeField]
        AdjustInfoAnchor[] adjustInfos;

        RectTransform cachedRectTransform;

        protected override System.Collections.Generic.IEnumerable<AdjustInfo> AdjustInfos
        {
            get
            {
                // The array is returned directly through array covariance rather than through
                // Cast.
                return adjustInfos;
            }
        }

        protected override void CacheUiComponent()
        {
            cachedRectTransform = GetComponent<RectTransform>();
        }

        protected override AnchorInfo CurrentUiValue
        {
            get
            {
                return new AnchorInfo(cachedRectTransform.offsetMin.x, cachedRectTransform.offsetMax.x, cachedRectTransform.offsetMax.y, cachedRectTransform.offsetMin.y);
            }
        }

        protected override void SetUiValue(AnchorInfo setValue)
        {
            cachedRectTransform.offsetMin = new Vector2(setValue.left, setValue.bottom);
            cachedRectTransform.offsetMax = new Vector2(setValue.right, setValue.top);
        }

        protected override void ApplyAdjustDelta(AnchorInfo deltaAdjust)
        {
            // offsetMin holds left and bottom and offsetMax holds right and top, so a delta with a
            // top of -44 moves the top edge down by 44 units.
            cachedRectTransform.offsetMin += new Vector2(deltaAdjust.left, deltaAdjust.bottom);
            cachedRectTransform.offsetMax += new Vector2(deltaAdjust.right, deltaAdjust.top);
        }
    }
}
