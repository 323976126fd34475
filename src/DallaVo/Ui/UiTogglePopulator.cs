using UnityEngine;
using UnityEngine.UI;

namespace DallaVo.Ui
{
    /// <summary>
    /// Control for the appearance of a
    /// Toggle in the UI.
    /// </summary>
    public class UiTogglePopulator : UiPopulator
    {
        [SerializeField]
        [ExtendedSerialisationBehaviour.NullPrefabSerialisation]
        private UiDataStorageNodeToggle toggleData;
        [SerializeField]
        [ExtendedSerialisationBehaviour.NullPrefabSerialisation]
        private GameObject toggleOnGameObject;
        [SerializeField]
        private Toggle toggle = null;
        
        /// <summary>
        /// Whether the toggle is ticked.
        /// </summary>
        public BooleanValue ticked;
        
		// PUBLIC PROPERTIES -----------------------------------------------------

        public Toggle ToggleComponent{get{return toggle;}}
        public override UiDataStorageNode Node{get{return toggleData;}}
        
		// PROTECTED METHODS -----------------------------------------------------

        /// <summary>
        /// Checks that the toggle and its data node are set, then initialises the values.
        /// </summary>
        /// <returns>Returns <c>true</c> if the toggle and the data node are both found.</returns>
        protected override bool Setup()
		{
			if (toggle != null && toggleData != null)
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
            toggle.onValueChanged.AddListener(OnChanged);
            ticked = new BooleanValue(toggleData.ticked, toggle.isOn);
            
            if(toggleOnGameObject != null)
            {
                toggleOnGameObject.SetActive(ticked.Value);
            }
        }
        
        private void OnChanged(bool value)
        {
            if (toggleOnGameObject != null)
            {
                toggleOnGameObject.SetActive(value);
            }
            toggleData.OnTickedChanged(value);
        }

        /// <summary>
        /// Registers the toggle data node.
        /// </summary>
        public override void Register(UiDataStorageNode node)
        {
            toggleData = (UiDataStorageNodeToggle)node;
        }

        /// <summary>
        /// Updates the toggle with the stored values.
        /// </summary>
        protected override void Refresh()
        {
            toggle.isOn = ticked.Value;
        }
    }
}
