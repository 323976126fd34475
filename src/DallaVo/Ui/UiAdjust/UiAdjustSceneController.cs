/*
 * Collects the adjusters under its scene's root objects at Awake. At Start, and whenever Update
 * sees the screen orientation change, it passes one display type and the current orientation to
 * all of them. An inspector-set forced type takes priority; otherwise adjusters run only when the
 * helper reports an iPhone X device. With neither, no adjuster is called and each keeps its
 * current value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DallaVo.Ui.UiAdjust
{
    public class UiAdjustSceneController : UnityBehaviour
    {
        [SerializeField]
        private UiAdjustDisplayType forceAdjustType;
        private bool hasForcedScreenOrientation;
        private ScreenOrientation lastRecordedScreenOrientation;

        private List<UiAdjustComponent> cachedUiAdjustComponents;

        public static bool DeviceIsIPhoneX{get{return Helper.DeviceHelper.IsIPhoneX;}}

        public override void Awake()
        {
            hasForcedScreenOrientation = false;
            lastRecordedScreenOrientation = Screen.orientation;

            CacheUiAdjustBehaviours();
        }

        private void CacheUiAdjustBehaviours()
        {
            cachedUiAdjustComponents = new List<UiAdjustComponent>();

            var scene = gameObject.scene;

            foreach (var rootObject in scene.GetRootGameObjects())
            {
                // GetComponentsInChildren skips inactive objects by default, so adjusters that are
                // inactive now, or added later, are never in the list.
                cachedUiAdjustComponents.AddRange(rootObject.GetComponentsInChildren<UiAdjustComponent>());
            }
        }

        private void Start()
        {
            // Start runs after the scene's Awake calls, so each collected adjuster has already
            // recorded its unadjusted value.
            RefreshUiPositions();
        }

        private void Update()
        {
            if (!hasForcedScreenOrientation && Screen.orientation != lastRecordedScreenOrientation)
            {
                RefreshUiPositions();
                // The orientation is recorded after the refresh, so each change triggers one
                // refresh.
                lastRecordedScreenOrientation = Screen.orientation;
            }
        }

        private void RefreshUiPositions()
        {
            if (forceAdjustType != UiAdjustDisplayType.None)
            {
                AdjustUiPositions(forceAdjustType, Screen.orientation);
            }
            else if (DeviceIsIPhoneX)
            {
                AdjustUiPositions(UiAdjustDisplayType.iPhoneX, Screen.orientation);
            }
        }

        private void AdjustUiPositions(UiAdjustDisplayType adjustType, ScreenOrientation screenOrientation)
        {
            foreach (var adjustComponent in cachedUiAdjustComponents)
            {
                adjustComponent.AdjustUi(adjustType, screenOrientation);
            }
        }
    }
}
