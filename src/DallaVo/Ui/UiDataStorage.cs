using System;
using DallaVo.DataManagement;

namespace DallaVo.Ui
{
	/// <summary>
	/// The component of a panel scene that holds the panel's data asset.
	/// </summary>
	public class UiDataStorage : DataStorage
	{
		public override Type AssetType { get { return typeof(UiDataStorageAsset); } }

		public UiDataStorageAsset UiAsset { get { return (UiDataStorageAsset)asset; } }

		public void Initialise(UiManager manager)
		{
			UiAsset.Initialise(manager);
		}

		public void Shutdown()
		{
			UiAsset.Shutdown();
		}
	}

	/// <summary>
	/// Holds the ui data asset of a prefab loaded from the resources (the ui configuration).
	/// </summary>
	public class UiDataStorageLoader : UiDataStorage
	{
	}
}
