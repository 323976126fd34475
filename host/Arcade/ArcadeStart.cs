using System.Collections.Generic;
using System.Text;
using DallaVo.DataManagement;
using DallaVo.Execution;
using DallaVo.Ui;
using Template;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DallaVo.SceneManager;
using static Host.Build;

namespace Host.Arcade
{
    /// <summary>
    /// The arcade lineage's caller, in its shortest form: a game that scores a point for each tap and ends
    /// (fails) on key D (dies), an extra life adding one more chance. The template shows the menu, the continue
    /// offer, the store, settings and tips around it.
    /// </summary>
    public class ArcadeGameManager : TemplateGameManager
    {
        int lives;
        bool playing;

        public string Status { get { return (playing ? "playing" : "not playing") + ", score " + Score + ", high score " + HighScore + ", lives " + lives; } }

        protected override void AddExtraLife()
        {
            lives++;
            Debug.Log("[arcade] extra life: " + lives);
        }

        protected override bool ContinueGameAllowed { get { return true; } }

        protected override void LoadAssets(DallaVo.AssetManagement.AssetManager.IHandle parentHandle) { }

        protected override void LoadAssetsAfterScene(IScene scene, DallaVo.AssetManagement.AssetManager.IHandle parentHandle) { }

        protected override void SetupScene(IScene scene)
        {
            RegisterForUpdate(UpdateType.Update);
            Startup(null);
        }

        protected override void StartGame(StartGameReason reason)
        {
            if (reason == StartGameReason.NewGame) Score = 0;
            lives = 1;
            playing = true;
            Debug.Log("[arcade] game started (" + reason + ")");
        }

        public override void ResetGame()
        {
            playing = false;
            Score = 0;
        }

        public override UpdateState OnUpdate()
        {
            if (playing && Input.GetMouseButtonDown(0) && !IsTouchOverUi(Input.mousePosition)) Score++;
            if (playing && Input.GetKeyDown(KeyCode.D) && --lives <= 0)
            {
                playing = false;
                Debug.Log("[arcade] game over, score " + Score);
                StopGame(StopGameReason.Failed);
            }
            return base.OnUpdate();
        }
    }

    /// <summary>The arcade lineage's initialiser, handing in the game.</summary>
    public class ArcadeInitialiser : GameTemplateInitialiser
    {
        protected override void OnInitialise()
        {
            base.OnInitialise();
            AcquireManager<ArcadeGameManager>();
        }
    }

    public class ArcadeStart : IStart
    {
        public string Name { get { return "arcade"; } }

        public void Build()
        {
            TemplateResources.Register();
            Panels.Register("uiscene_busy", typeof(UiDataPanelBusy));
            Panels.Register("uiscene_main_menu", typeof(UiDataPanelMainMenu));
            Panels.Register("uiscene_continue", typeof(UiDataPanelContinue));
            Panels.Register("uiscene_bonus", typeof(UiDataPanelBonus));
            Panels.Register("uiscene_tips", typeof(UiDataPanelTips));
            Panels.Register("uiscene_store", typeof(UiDataPanelStore), "product", (panel, nodes) =>
            {
                // A store page is a list of product cells; the store clones pages from these.
                var store = (UiDataPanelStore)panel;
                foreach (var pages in new[] { store.pageListX4, store.pageListX9 })
                {
                    var page = Panels.Node<UiDataStorageNodeList>(pages.identifier + ".page", nodes);
                    page.element = Panels.Cell(page.identifier + ".cell", "product", nodes);
                    pages.element = page;
                }
            });
            var configuration = Prefab("prefab_ui_configuration", go => Add<UiDataStorageLoader>(go, "asset",
                GameData.Asset<UiConfigurationDataStorageAsset>(new List<DataStorageNode>())));
            Engine.RegisterResource("configuration/prefab_ui_configuration", configuration);
            Engine.RegisterResource(TemplateStoreManager.CatalogueName, Catalogue());
            Engine.RegisterScene("arcade_game", () => Obj("Game"));
            Engine.RegisterScene("arcade", () => Add<ArcadeInitialiser>(Obj("Initialiser"), "assetSceneName", "arcade_game"));
            SceneManager.LoadScene("arcade");
        }

        /// <summary>The store's products: a few of each class, bought with the soft currency.</summary>
        static TemplateStoreManager.Catalogue Catalogue()
        {
            var classes = new List<TemplateStoreManager.ProductClassDefinition>();
            foreach (TemplateStoreManager.ProductClass productClass in System.Enum.GetValues(typeof(TemplateStoreManager.ProductClass)))
            {
                var products = new List<TemplateStoreManager.ProductDefinition>();
                for (int i = 0; i < 3; i++)
                    products.Add(new TemplateStoreManager.ProductDefinition
                    {
                        id = productClass.ToString().ToLowerInvariant() + "_" + i,
                        name = productClass + " " + (i + 1),
                        cost = 50 * (i + 1),
                    });
                classes.Add(new TemplateStoreManager.ProductClassDefinition
                {
                    productClass = productClass,
                    individualCost = productClass != TemplateStoreManager.ProductClass.Premium,
                    cost = 100,
                    pageMode = TemplateStoreManager.PageMode.Four,
                    title = productClass.ToString(),
                    subtitle = "Pick one",
                    products = products.ToArray(),
                });
            }
            return So<TemplateStoreManager.Catalogue>("initialCurrency", 100, "rewardCurrency", 25, "productClassList", classes.ToArray());
        }

        public void Frame() { }

        public void Show(StringBuilder screen)
        {
            var game = Object.FindObjectOfType<ArcadeGameManager>();
            screen.AppendLine("-- arcade game: " + (game != null ? game.Status : "not started"));
        }
    }
}
