/*
 * The common base that the scene controller collects and calls, one call per refresh.
 */
using UnityEngine;

namespace DallaVo.Ui.UiAdjust
{
    public abstract class UiAdjustComponent : UnityBehaviour
    {
        public abstract void AdjustUi(UiAdjustDisplayType adjustType, ScreenOrientation screenOrientation);
    }
}
