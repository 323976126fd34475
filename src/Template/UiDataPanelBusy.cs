using DallaVo.Ui;

namespace Template
{
    /// <summary>
    /// The busy panel ("uiscene_busy"): a canvas shown over everything with a message.
    /// </summary>
    public class UiDataPanelBusy : UiDataStorageNodePanel
    {
        public UiDataStorageNodeCanvas rootCanvas;
        public UiDataStorageNodeText messageText;
    }
}
