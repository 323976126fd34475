/*
 * Adds a rectangle value on top of the inherited screen position value.
 */
using Value = DallaVo.Ui.UiDataStorageNode.RectangleValue;

namespace DallaVo.Ui
{
    public class UiDataStorageNodeScreenRectangle : UiDataStorageNodeScreenPosition
    {
        public Value screenRectangle;
    }
}
