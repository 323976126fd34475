namespace DallaVo.Ui
{
	/// <summary>
	/// Wraps a Unity Canvas structure and exposes properties to control it.
	/// </summary>
	public class UiDataStorageNodeCanvas : UiDataStorageNode
	{
		public BooleanValue disabled;
		public BooleanValue enableSorting;
		[UnityEngine.Serialization.FormerlySerializedAsAttribute("sortingOrder")]
		public IntegerValue sortOrder;
	}
}
