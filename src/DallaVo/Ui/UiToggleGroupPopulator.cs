using UnityEngine;
using UnityEngine.UI;

namespace DallaVo.Ui
{
    /// <summary>
    /// Control for the appearance of an entire
    /// Toggle group in the UI.
    /// </summary>
    public class UiToggleGroupPopulator : UiPopulator
    {
        [SerializeField]
        [ExtendedSerialisationBehaviour.NullPrefabSerialisation]
        private UiDataStorageNodeToggleGroup toggleGroupData;
        [SerializeField]
        private ToggleGroup toggleGroup = null;
        
        /// <summary>
        /// Whether the toggle group allows all toggles to be switched off.
        /// </summary>
        public BooleanValue allowSwitchOff;
        
		// PUBLIC PROPERTIES -----------------------------------------------------

        public ToggleGroup ToggleGroupComponent{get{return toggleGroup;}}
        public override UiDataStorageNode Node{get{return toggleGroupData;}}
        
		// PROTECTED METHODS -----------------------------------------------------

        /// <summary>
        /// Checks that the toggle group and its data node are set, then initialises the values.
        /// </summary>
        /// <returns>Returns <c>true</c> if the toggle group and the data node are both found.</returns>
        protected override bool Setup()
		{
			if (toggleGroup != null && toggleGroupData != null)
			{
				Initialise();
				return true;
			}
			
			return false;
		}
        
        /// <summary>
        /// Initialises the values to be used in the current game object.
        /// </summary>
        protected void Initialise()
        {
            allowSwitchOff = new BooleanValue(toggleGroupData.allowSwitchOff, toggleGroup.allowSwitchOff);
        }

        /// <summary>
        /// Registers the toggle group data node.
        /// </summary>
        public override void Register(UiDataStorageNode node)
        {
            toggleGroupData = (UiDataStorageNodeToggleGroup)node;
        }

        /// <summary>
        /// Updates the toggle group with the stored values.
        /// </summary>
        protected override void Refresh()
        {
            toggleGroup.allowSwitchOff = allowSwitchOff.Value;
        }
    }
}
