/*
 * Holds the tips panel's node references: a root canvas and canvas group, a tap button, the page
 * number and count, the title and body texts, and their toggles.
 */
using DallaVo.Ui;

namespace Template
{
    /// <summary>
    /// The paged tips panel ("uiscene_tips").
    /// </summary>
    public class UiDataPanelTips : UiDataStorageNodePanel
    {
        public UiDataStorageNodeCanvas rootCanvas;
        public UiDataStorageNodeCanvasGroup rootCanvasGroup;
        public UiDataStorageNodeButton tapButton;
        public UiDataStorageNodeNumberText pageNumber;
        public UiDataStorageNodeNumberText pageCount;
        public UiDataStorageNodeText titleText;
        public UiDataStorageNodeText bodyText;
        public UiDataStorageNodeSelectorToggle titleSelector;
        public UiDataStorageNodeSelectorToggle pageSelector;
    }
}
