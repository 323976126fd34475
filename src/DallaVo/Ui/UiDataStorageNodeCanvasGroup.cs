/*
 * Holds canvas-group style values (alpha, interactable, raycast blocking, ignoring parent groups)
 * and relays valid UI taps from the input module. It subscribes to the input module's tap event in
 * OnInitialise and unsubscribes in OnShutdown, so the two must stay paired. A tap is resolved by
 * invoking processValidUiTapAction subscribers, each of which reports through a callback whether a
 * child of this group was touched.
 */
using System;

namespace DallaVo.Ui
{
    /// <summary>
    /// Target with configurable renderer and control of its elements.
    /// 
    /// Similar to UnityEngine.CanvasGroup.
    /// </summary>
    public class UiDataStorageNodeCanvasGroup : UiDataStorageNode
    {
        public FloatValue alpha;
        public BooleanValue interactable;
        public BooleanValue blocksRaycasts;
        public BooleanValue ignoreParentGroups;

        public event Action<bool, StandaloneInputModuleExtended.TouchedObjectInfo> validUiTapAction;
        public event Action<StandaloneInputModuleExtended.TouchedObjectInfo, Action<bool>> processValidUiTapAction;

        public override void OnInitialise()
        {
            base.OnInitialise();
            Manager.InputModule.validTapOnUiObjectEvent += ValidTapOnUiObjectListener;
        }

        public override void OnShutdown()
        {
            Manager.InputModule.validTapOnUiObjectEvent -= ValidTapOnUiObjectListener;
            base.OnShutdown();
        }

        public bool CheckValidUiTapOnChild(StandaloneInputModuleExtended.TouchedObjectInfo touchObjectInfo)
        {
            // Stays false when there are no subscribers, or when no subscriber calls back with
            // true before Invoke returns.
            bool hasChildTouchedCurrentGroup = false;
            if(processValidUiTapAction != null)
            {
                processValidUiTapAction.Invoke(touchObjectInfo, processChildTouchedCurrentGroup =>
                {
                    if (processChildTouchedCurrentGroup)
                        hasChildTouchedCurrentGroup = true;
                });
            }

            return hasChildTouchedCurrentGroup;
        }

        private void ValidTapOnUiObjectListener(StandaloneInputModuleExtended.TouchedObjectInfo touchObjectInfo)
        {
            // Both events must have subscribers. validUiTapAction fires once for each callback
            // call, so several subscribers can produce several notifications for one tap.
            if (processValidUiTapAction != null && validUiTapAction != null)
            {
                processValidUiTapAction.Invoke(touchObjectInfo, processChildTouchedCurrentGroup =>
                {
                    validUiTapAction.Invoke(processChildTouchedCurrentGroup, touchObjectInfo);
                });
            }
        }
    }
}
