using System.Linq;

using DallaVo.Helper;

namespace DallaVo.Ui
{
	// A node for storing state information from the notch button
	public class UiDataStorageNodeSelectorNotch : UiDataStorageNodeSelectorEnumeration<UiDataStorageNodeSelectorNotch.State>
	{
		// The notch options
		public enum State
		{
			// By default the notch button is hidden
			None,

			// When the user has an iPhone X model show the notch
			IPhoneX
		}

		public override string CurrentStateString
		{
			get
			{
				return DeviceHelper.IsIPhoneX ? State.IPhoneX.ToString() : State.None.ToString();
			}

			set
			{
				throw new System.InvalidOperationException("The Notch value cannot be set");
			}
		}
	}
}
