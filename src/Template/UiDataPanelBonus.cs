/*
 * Holds the bonus panel's node references: a root canvas, an animate node, and close and proceed
 * buttons.
 */
using DallaVo.Ui;

namespace Template
{
    /// <summary>
    /// The bonus offer panel ("uiscene_bonus").
    /// </summary>
    public class UiDataPanelBonus : UiDataStorageNodePanel
    {
        public UiDataStorageNodeCanvas rootCanvas;
        public UiDataStorageNodeAnimate bonusAnimate;
        public UiDataStorageNodeButton closeButton;
        public UiDataStorageNodeButton proceedButton;
    }
}
