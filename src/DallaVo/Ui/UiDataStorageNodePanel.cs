namespace DallaVo.Ui
{
	/// <summary>
	/// Holds data and functionality that is consistent in all children regardless of their types.
	/// </summary>
	[DataManagement.DataStorageNode.SingleElement]
	public abstract class UiDataStorageNodePanel : UiDataStorageNode
	{
	}
}
