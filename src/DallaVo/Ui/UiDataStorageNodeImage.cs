/*
 * Holds the serialized values for an image element: sprite, colour, disabled flag, material and
 * fill amount. It has no behaviour of its own.
 */
using DataModuleExtensions = DallaVo.DataManagement.DataStorage.DataModuleExtensions;

namespace DallaVo.Ui
{
    /// <summary>
    /// Properties relating to an UnityEngine.UI.Image.
    /// </summary>
    public class UiDataStorageNodeImage : UiDataStorageNode
    {
        public SpriteValue sprite;
        public ColourValue colour;
        public BooleanValue disabled;
        public MaterialValue material;
        public FloatValue fillAmount;
    }
}
