/*
 * On/off enumeration selector with a boolean view: writing true selects On and false selects Off,
 * and reading returns whether the state is On.
 */
namespace DallaVo.Ui
{
	public class UiDataStorageNodeSelectorToggle : UiDataStorageNodeSelectorEnumeration<UiDataStorageNodeSelectorToggle.State>
	{
		public bool CurrentBooleanState
		{
			get
			{
				return CurrentState == State.On;
			}

			set
			{
				CurrentState = value ? State.On : State.Off;
			}
		}

		public enum State
		{
			On,
			Off,
		}
	}
}
