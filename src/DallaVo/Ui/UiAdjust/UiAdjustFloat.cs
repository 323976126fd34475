/*
 * Supplies float adjustment entries, set in the inspector, to the generic adjuster. Subclasses
 * still read, set and apply the float value themselves.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace DallaVo.Ui.UiAdjust
{
    public abstract class UiAdjustFloat : UiAdjustGeneric<float>
    {
        [Serializable]
        protected class AdjustInfoFloat : AdjustInfo
        {
        }

        [SerializeField]
        protected AdjustInfoFloat[] adjustInfos;

        protected override IEnumerable<AdjustInfo> AdjustInfos
        {
            get
            {
                return adjustInfos.Cast<AdjustInfo>();
            }
        }
    }
}
