/*
 * Holds one Vector3 screen position value for a UI node.
 */
using DallaVo.Ui;
using Value = DallaVo.Ui.UiDataStorageNode.Vector3Value;

namespace DallaVo.Ui
{
    public class UiDataStorageNodeScreenPosition : UiDataStorageNode
    {
        public Value screenPosition;
    }
}
