using System;

namespace DallaVo.Ui
{
	/// <summary>
	/// The buttons shown in the navigation bar, any number at once.
	/// </summary>
	public class UiDataStorageNodeSelectorNavigationBarBitmask : UiDataStorageNodeSelectorBitmaskEnumeration<UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId>
	{
		[Flags]
		public enum ButtonId
		{
			Settings = 1 << 0,
			Leaderboards = 1 << 1,
			Reward = 1 << 2,
			StoreCombined = 1 << 3,
			StoreBasic = 1 << 4,
			StorePremium = 1 << 5,
			StoreSpecial = 1 << 6,
			StoreEnvironment = 1 << 7
		}
	}

	/// <summary>
	/// The unlock state of an idle menu button.
	/// </summary>
	public class UiDataStorageNodeSelectorIdleUnlock : UiDataStorageNodeSelectorEnumeration<UiDataStorageNodeSelectorIdleUnlock.State>
	{
		public enum State
		{
			Unlocked,
			UnlockedLevel,
			LockedLevel
		}
	}

	/// <summary>
	/// The purchase state of a store product cell.
	/// </summary>
	public class UiDataStorageNodeSelectorStoreProductState : UiDataStorageNodeSelectorEnumeration<global::Template.TemplateGameManager.StoreProductState>
	{
	}
}
