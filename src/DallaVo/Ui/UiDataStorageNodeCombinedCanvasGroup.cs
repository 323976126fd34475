/*
 * Forwards every valid tap from the input module to validTapOnUiObjectEventForPopulator. Through
 * OnValidUiTap, it turns a caller's verdict on whether the tap hit this group into an inside or an
 * outside click event. The input subscription is added in OnInitialise and removed in OnShutdown.
 */
using System;

namespace DallaVo.Ui
{
    public class UiDataStorageNodeCombinedCanvasGroup : UiDataStorageNode
    {
		public event Action onCanvasGroupCombinedClicked;
		public event Action onOutsideCanvasGroupClicked;
        public event Action<StandaloneInputModuleExtended.TouchedObjectInfo> validTapOnUiObjectEventForPopulator;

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

		/// <summary>
		/// Each call raises at most one of the two events, chosen by the flag.
		/// </summary>
		public void OnValidUiTap(bool hasTouchedCurrentGroup)
		{
			if (hasTouchedCurrentGroup)
			{
				if (onCanvasGroupCombinedClicked != null)
					onCanvasGroupCombinedClicked.Invoke();
			}
			else
			{
				if (onOutsideCanvasGroupClicked != null)
					onOutsideCanvasGroupClicked.Invoke();
			}
		}

        private void ValidTapOnUiObjectListener(StandaloneInputModuleExtended.TouchedObjectInfo touchObjectInfo)
        {
            if (validTapOnUiObjectEventForPopulator != null)
                validTapOnUiObjectEventForPopulator.Invoke(touchObjectInfo);
        }
    }
}
