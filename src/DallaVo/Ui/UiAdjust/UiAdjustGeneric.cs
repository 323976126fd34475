/*
 * Records a UI value once at Awake. On each AdjustUi call it first restores that recorded value,
 * then applies the first entry that matches both the display type and the orientation. Subclasses
 * cache their component, read and write the value, and define how a delta is applied. Restoring
 * first keeps deltas from stacking across repeated calls.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace DallaVo.Ui.UiAdjust
{
    public abstract class UiAdjustGeneric<TAdjust> : UiAdjustComponent
    {
        [Serializable]
        protected class AdjustInfo
        {
            public ScreenOrientation screenOrientation;
            public TAdjust adjustDelta;
            public UiAdjustDisplayType adjustType = UiAdjustDisplayType.iPhoneX;
        }

        [SerializeField]
        protected abstract IEnumerable<AdjustInfo> AdjustInfos { get; }

        private TAdjust unadjustedValue;

        protected abstract void CacheUiComponent();
        protected abstract TAdjust CurrentUiValue { get; }
        protected abstract void SetUiValue(TAdjust setValue);
        protected abstract void ApplyAdjustDelta(TAdjust deltaAdjust);

        public sealed override void Awake()
        {
            CacheUiComponent();
            unadjustedValue = CurrentUiValue;
        }

        public sealed override void AdjustUi(UiAdjustDisplayType adjustType, ScreenOrientation screenOrientation)
        {
            SetUiValue(unadjustedValue);

            // Only the first match is used, so a duplicate entry for the same pair is ignored;
            // with no match the value is left restored.
            var matchingAdjustInfo = AdjustInfos.FirstOrDefault(item => item.adjustType == adjustType && item.screenOrientation == screenOrientation);

            if (matchingAdjustInfo != null)
            {
                ApplyAdjustDelta(matchingAdjustInfo.adjustDelta);
            }
        }
    }
}
