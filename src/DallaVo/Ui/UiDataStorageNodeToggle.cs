namespace DallaVo.Ui
{
	/// <summary>
	/// The ticked state of a toggle; a change made by the user is announced as a UiToggleNotification.
	/// </summary>
	public class UiDataStorageNodeToggle : UiDataStorageNode
	{
		public BooleanValue ticked;

		public void OnTickedChanged(bool isTicked)
		{
			ticked.Value = isTicked;
			Manager.Trigger(new UiToggleNotification(this, isTicked));
		}
	}

	public class UiDataStorageNodeToggleGroup : UiDataStorageNode
	{
		public BooleanValue allowSwitchOff;
	}
}
