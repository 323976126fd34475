/*
 * Keeps a resizable layout element expanded or contracted to match a boolean value held with a UI
 * data node. Register supplies the node, and Setup initialises only when both the element and the
 * node are set, building the value from both sides and applying it at once. Refresh reapplies it
 * only when the element has drifted from the value.
 */
using Object = UnityEngine.Object;
using SerializeField = UnityEngine.SerializeField;

namespace DallaVo.Ui
{
    public class UiResizableLayoutElementPopulator : UiPopulator
    {
		#region Data
		[SerializeField] private ResizableLayoutElement layoutElement;

		[SerializeField]
        [ExtendedSerialisationBehaviour.NullPrefabSerialisationAttribute]
        public UiDataStorageNodeResizableLayoutElement layoutElementData;
		#endregion //Data

		#region Values
		public BooleanValue expanded;
		#endregion //Values

		public override UiDataStorageNode Node => layoutElementData;

		#region Setup
		protected override bool Setup()
		{
			// Initialise reads both references; on false, expanded stays unassigned.
			if(layoutElement != null && layoutElementData != null)
			{
				Initialise();
				return true;
			}

			return false;
		}

		private void Initialise()
		{
			expanded = new BooleanValue(layoutElementData.expanded, layoutElement.Expanded);
            RefreshLayoutElement();
		}
		#endregion //Setup

		#region Register
		public override void Register(UiDataStorageNode node)
        {
            // The cast throws InvalidCastException for any other node type.
            layoutElementData = (UiDataStorageNodeResizableLayoutElement)node;
        }
		#endregion //Register

		void RefreshLayoutElement()
        {
            if (expanded.Value)
                layoutElement.Expand();
            else
                layoutElement.Contract();
        }

		protected override void Refresh()
		{
			// Comparing first skips Expand or Contract when the element already matches.
			if (expanded.Value != layoutElement.Expanded) 
                RefreshLayoutElement();
		}
	}
}
