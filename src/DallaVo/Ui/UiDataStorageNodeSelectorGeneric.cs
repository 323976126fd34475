/*
 * Selector with no predefined state names, whose current state string is a freely settable
 * auto-property that starts null.
 */
namespace DallaVo.Ui
{
	public class UiDataStorageNodeSelectorGeneric : UiDataStorageNodeSelector
    {
        public override string[] StateStringList
        {
            get 
			{
				return new string[0];
			}
        }

        public override string CurrentStateString
        {
			get;
			set;
        }
    }
}
