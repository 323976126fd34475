/*
 * Extends progress so each read of Progress also pushes a number to a linked number-text node,
 * mapping the 0–1 progress onto lowValue..highValue.
 */
using UnityEngine;
using DallaVo.Ui;

namespace DallaVo.Ui
{
    public class UiDataStorageNodeProgressNumber : UiDataStorageNodeProgress
    {
        [SerializeField]
        private UiDataStorageNodeNumberText numberText;

        [SerializeField]
        private float lowValue = 0f;

        [SerializeField]
        private float highValue;

        public void SetRange(float low, float high)
        {
            lowValue = low;
            highValue = high;
        }

        public override float Progress
        {
            get
            {
                var p = base.Progress;

                // Mathf.Lerp clamps p to 0..1, so with range 0..200 a p of 0.25 shows 50 and a p
                // of 1.5 shows 200.
                numberText.SetNumber(Mathf.Lerp(lowValue, highValue, p));

                return p;
            }
        }
    }
}
