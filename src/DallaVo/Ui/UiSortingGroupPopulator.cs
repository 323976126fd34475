/*
 * Applies the sorting order from a sorting group data node to a SortingGroup component. Setup
 * succeeds only when both are assigned. Initialise then wraps the node's order together with the
 * component's current order, and each Refresh writes that wrapped value back.
 */
using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Ui populator to handle data for a sorting group
    /// </summary>
    public class UiSortingGroupPopulator : UiPopulator
    {
        // Public properties
        public override UiDataStorageNode Node => sortingGroupData;
        
        // Serialised variables
        [SerializeField]
        private UnityEngine.Rendering.SortingGroup sortingGroup;
        [SerializeField] [ExtendedSerialisationBehaviour.NullPrefabSerialisation]
        public UiDataStorageNodeSortingGroup sortingGroupData;

        // Private variables
        private UiPopulator.IntegerValue sortingOrder;

        protected override bool Setup()
        {
            if (sortingGroup != null && sortingGroupData != null)
            {
                Initialise();
                return true;
            }

            return false;
        }

        private void Initialise()
        {
            sortingOrder = new IntegerValue(sortingGroupData.sortingOrder, sortingGroup.sortingOrder);
        }

        public override void Register(UiDataStorageNode node)
        {
            // A node of another type throws InvalidCastException. Register itself does not rebuild
            // sortingOrder.
            sortingGroupData = (UiDataStorageNodeSortingGroup) node;
        }

        protected override void Refresh()
        {
            sortingGroup.sortingOrder = sortingOrder.Value;
        }
    }
}
