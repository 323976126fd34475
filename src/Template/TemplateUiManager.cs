/*
 * Extends the framework UI manager so that template panels are set up before any caller sees them.
 * The Load overloads wrap the caller's asynchronous operation in a DefaultAsynchronousOperation.
 * On completion it first calls Setup(false, owner) or Setup(false, owner, data), and only then
 * hands the panel to the caller's OnComplete. Close calls OnClose(false) on template panels before
 * the base class closes them. OnInitialise makes the TemplateDataManager the localisation
 * converter once the base has initialised.
 */
using System;
using DallaVo;
using DallaVo.AssetManagement;
using DallaVo.Ui;

namespace Template
{
    /// <summary>
    /// The UI manager of the template: translates through the TemplateDataManager and loads the
    /// template panels, setting each up for its game manager (and its data) once loaded.
    /// </summary>
    public sealed class TemplateUiManager : UiManager
    {
        #region Panels
        /// <summary>
        /// Marks the data handed to a panel when it is loaded.
        /// </summary>
        public interface IPanelData
        {
        }

        /// <summary>
        /// Declared with new, so inside this class the plain name Panel means this type, and the
        /// framework's panel has to be written UiManager.Panel, as Close does.
        /// </summary>
        public new abstract class Panel : UiManager.Panel
        {
            public Panel(SceneManager.IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
            }

            /// <summary>
            /// Called once loaded; recycled tells a panel that was set up before.
            /// </summary>
            public abstract void Setup(bool recycled, TemplateGameManager gameManager);

            /// <summary>
            /// Called before the panel is closed.
            /// </summary>
            public abstract void OnClose(bool recycle);
        }

        /// <summary>
        /// Subclasses implement only the data-taking Setup. The two-argument Setup is sealed to
        /// forward default(TData), which is null for a class TData and a zeroed value for a struct.
        /// </summary>
        public abstract class Panel<TData> : Panel where TData : IPanelData
        {
            public Panel(SceneManager.IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
            }

            public sealed override void Setup(bool recycled, TemplateGameManager gameManager)
            {
                Setup(recycled, gameManager, default(TData));
            }

            public abstract void Setup(bool recycled, TemplateGameManager gameManager, TData data);
        }
        #endregion // Panels

        #region Overrides
        protected override void OnInitialise()
        {
            base.OnInitialise();

            // Assigned after base.OnInitialise has returned, so nothing in the base initialisation
            // call can replace it.
            LocalisationConverter = Initialiser.AcquireManager<TemplateDataManager>();
        }

        public override void Close(UiManager.Panel panel)
        {
            // A panel not derived from the template Panel gives null here and is closed without an
            // OnClose call.
            Panel templatePanel = panel as Panel;
            if (templatePanel != null)
            {
                templatePanel.OnClose(false);
            }

            // Runs after OnClose, so the panel handles its own close before the framework closes
            // it.
            base.Close(panel);
        }
        #endregion // Overrides

        #region Loading
        public AssetManager.IHandle Load<TPanel>(string panelName, TemplateGameManager owner, IAsynchronousOperation<TPanel> asynchronousOperation, AssetManager.IHandle parentHandle = null, Action finaliseAction = null, bool persistLoadedScene = false) where TPanel : Panel
        {
            DefaultAsynchronousOperation<TPanel> setupOperation = new DefaultAsynchronousOperation<TPanel>(panel =>
            {
                // Setup comes before the caller's OnComplete, so the caller never receives a panel
                // that has not been set up; recycled is always false on this path.
                panel.Setup(false, owner);
                asynchronousOperation.OnComplete(panel);
            }, asynchronousOperation);

            return Load(panelName, setupOperation, parentHandle, finaliseAction, persistLoadedScene);
        }

        public AssetManager.IHandle Load<TPanel, TData>(string panelName, TemplateGameManager owner, TData data, IAsynchronousOperation<TPanel> asynchronousOperation, AssetManager.IHandle parentHandle = null, Action finaliseAction = null, bool persistLoadedScene = false) where TPanel : Panel<TData> where TData : IPanelData
        {
            DefaultAsynchronousOperation<TPanel> setupOperation = new DefaultAsynchronousOperation<TPanel>(panel =>
            {
                // The captured data goes straight to the three-argument Setup, bypassing the
                // sealed overload that would pass default(TData).
                panel.Setup(false, owner, data);
                asynchronousOperation.OnComplete(panel);
            }, asynchronousOperation);

            return Load(panelName, setupOperation, parentHandle, finaliseAction, persistLoadedScene);
        }
        #endregion // Loading
    }
}
