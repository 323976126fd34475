/*
 * Holds an integer sorting order value for a sorting group node.
 */
using DallaVo.Ui;

namespace DallaVo.Ui
{
    public class UiDataStorageNodeSortingGroup : UiDataStorageNode
    {
        public UiDataStorageNode.IntegerValue sortingOrder;
    }
}
