/*
 * Holds a single texture value for a raw image node.
 */
using DallaVo.Ui;
using Value = DallaVo.Ui.UiDataStorageNode.TextureValue;

namespace DallaVo.Ui
{
    public class UiDataStorageNodeRawImage : UiDataStorageNode
    {
        public Value texture;
    }
}
