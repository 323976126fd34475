/*
 * Supplies Vector3 adjustment entries, set in the inspector, to the generic adjuster.
 * Position-style subclasses read, write and offset the vector themselves.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace DallaVo.Ui.UiAdjust
{
    public abstract class UiAdjustVector3 : UiAdjustGeneric<Vector3>
    {
        [Serializable]
        protected class AdjustInfoVector3 : AdjustInfo
        {
        }

        [SerializeField]
        protected AdjustInfoVector3[] adjustInfos;

        protected override IEnumerable<AdjustInfo> AdjustInfos
        {
            get
            {
                return adjustInfos.Cast<AdjustInfo>();
            }
        }
    }
}
