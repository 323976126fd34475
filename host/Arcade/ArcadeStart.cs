using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using DallaVo.DataManagement;
using DallaVo.LocalNotifications;
using DallaVo.Ui;
using Template;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host.Build;

namespace Host.Arcade
{
    /// <summary>
    /// The arcade lineage's start: a bootstrap scene with the <see cref="ArcadeInitialiser"/> (handing in the
    /// <see cref="ArcadeGameManager"/>) and an empty asset scene, the lineage's panel scenes (main menu, busy,
    /// tips, continue, bonus, store), the store's catalogue and the runtime configuration the arcade managers
    /// read. The asset scene holds the game's canvas and the device's on-screen keyboard, shown while the game
    /// has it open: a button per letter, Space, Delete, Done and Cancel (`click Keyboard/B`).
    /// </summary>
    public class ArcadeStart : IStart
    {
        const string BootstrapScene = "arcade";
        const string GameScene = "arcade_game";

        readonly StringBuilder typed = new StringBuilder();
        GameObject keyboard;

        public string Name { get { return "arcade"; } }

        public void Build()
        {
            TemplateResources.Register();
            Configure(RuntimeConfiguration.GetInstance());

            Panels.Register("uiscene_busy", typeof(UiDataPanelBusy));
            Panels.Register("uiscene_main_menu", typeof(UiDataPanelMainMenu));
            Panels.Register("uiscene_continue", typeof(UiDataPanelContinue));
            Panels.Register("uiscene_bonus", typeof(UiDataPanelBonus));
            Panels.Register("uiscene_tips", typeof(UiDataPanelTips));
            var catalogue = Catalogue();
            Panels.Register("uiscene_store", typeof(UiDataPanelStore), null, (panel, nodes) => StorePages((UiDataPanelStore)panel, nodes, catalogue));

            Engine.RegisterResource(TemplateStoreManager.CatalogueName, catalogue);

            Engine.RegisterScene(GameScene, GameSceneObjects);
            Engine.RegisterScene(BootstrapScene, () =>
                Add<ArcadeInitialiser>(Obj("Initialiser"), "assetSceneName", GameScene, "logoSplash", Obj("LogoSplash")));
            SceneManager.LoadScene(BootstrapScene);
        }

        /// <summary>
        /// The game's settings: bonus allowed, player name in the settings; a continue offered in every
        /// game that scores, an extra life offered before every game, three notifications when the game
        /// goes to the background.
        /// </summary>
        static void Configure(RuntimeConfiguration configuration)
        {
            configuration.gameSettings.allowBonus = true;
            configuration.gameSettings.showPlayerName = true;
            configuration.experimentDefaults.rewardScorePercentageLow = 0;
            configuration.experimentDefaults.extraLifeAtGameCount = 1;
            var notifications = configuration.notificationInfoDefaults;
            notifications.notification01 = new RuntimeConfiguration.NotificationInfo { triggerTimeInMinutes = 60, triggerPercentage = 100 };
            notifications.notification02 = new RuntimeConfiguration.NotificationInfo { triggerTimeInMinutes = 8 * 60, triggerPercentage = 100 };
            notifications.notification03 = new RuntimeConfiguration.NotificationInfo { triggerTimeInMinutes = 24 * 60, triggerPercentage = 100 };
        }

        /// <summary>
        /// The store's pages: the store clones a page (a list) from pageListX4 or pageListX9 for every four or
        /// nine products of a class, then a product cell (the product* nodes) from the page for each product.
        /// The products scroll view snaps to a page of its content: one child per page the catalogue fills.
        /// </summary>
        static void StorePages(UiDataPanelStore store, List<DataStorageNode> nodes, TemplateStoreManager.Catalogue catalogue)
        {
            foreach (var pages in new[] { store.pageListX4, store.pageListX9 })
            {
                var page = Panels.Node<UiDataStorageNodeList>(pages.identifier + ".page", nodes);
                var cell = Panels.Node<UiDataStorageNodeCell>(page.identifier + ".cell", nodes);
                cell.components = new UiDataStorageNode[] { store.productIcon, store.productFooter, store.productHeader,
                    store.productHeaderSelector, store.productState, store.productButton, store.productTransform };
                page.element = cell;
                pages.element = page;
            }

            int pageCount = 0;
            foreach (var productClass in catalogue.productClassList)
            {
                int perPage = productClass.pageMode == TemplateStoreManager.PageMode.Four ? 4 : 9;
                pageCount += (productClass.products.Length + perPage - 1) / perPage;
            }
            var view = Obj("Products");
            view.AddComponent<RectTransform>();
            var content = Obj("Content", view.transform).AddComponent<RectTransform>();
            for (int i = 0; i < pageCount; i++) Obj("Page" + i, content.transform).AddComponent<RectTransform>();
            var scrollRect = Add<DallaVo.Ui.ScrollRect>(view);
            scrollRect.content = content;
            scrollRect.horizontal = true;
            var snap = Add<ScrollViewPageSnap>(view, "scrollRect", scrollRect);
            Add<UiScrollViewPageSnapPopulator>(view, "scrollViewPageSnapData", store.productsPageSnap, "scrollViewPageSnap", snap, "id", "products");
        }

        /// <summary>
        /// The store's products: three of each class, bought with the soft currency at their own cost, except
        /// the premium class, a random unlock at the class cost.
        /// </summary>
        static TemplateStoreManager.Catalogue Catalogue()
        {
            var classes = new List<TemplateStoreManager.ProductClassDefinition>();
            foreach (TemplateStoreManager.ProductClass productClass in Enum.GetValues(typeof(TemplateStoreManager.ProductClass)))
            {
                var products = new List<TemplateStoreManager.ProductDefinition>();
                for (int i = 0; i < 3; i++)
                    products.Add(new TemplateStoreManager.ProductDefinition
                    {
                        id = productClass.ToString().ToLowerInvariant() + "_" + i,
                        name = productClass + " " + (i + 1),
                        cost = 25 * (i + 1),
                    });
                classes.Add(new TemplateStoreManager.ProductClassDefinition
                {
                    productClass = productClass,
                    individualCost = productClass != TemplateStoreManager.ProductClass.Premium,
                    cost = 100,
                    pageMode = TemplateStoreManager.PageMode.Four,
                    title = productClass.ToString(),
                    subtitle = "Pick one",
                    menuSubtitle = productClass + " store",
                    products = products.ToArray(),
                });
            }
            return So<TemplateStoreManager.Catalogue>("initialCurrency", 100, "rewardCurrency", 25, "productClassList", classes.ToArray());
        }

        /// <summary>The game's canvas (its score and buttons) and the on-screen keyboard.</summary>
        void GameSceneObjects()
        {
            var game = Obj("Game");
            var canvas = Obj("GameCanvas", game.transform);
            Add<Canvas>(canvas);
            Add<Text>(Obj("Score", canvas.transform));
            foreach (var name in new[] { "Tap", "Miss", "Bonus" }) UiButton(name, canvas.transform, Vector2.zero, null);

            keyboard = Obj("Keyboard");
            Add<Canvas>(keyboard);
            for (char c = 'A'; c <= 'Z'; c++)
            {
                string letter = c.ToString();
                UiButton(letter, keyboard.transform, Vector2.zero, () => typed.Append(letter));
            }
            UiButton("Space", keyboard.transform, Vector2.zero, () => typed.Append(' '));
            UiButton("Delete", keyboard.transform, Vector2.zero, () => typed.Length = Math.Max(0, typed.Length - 1));
            UiButton("Done", keyboard.transform, Vector2.zero, () => TouchScreenKeyboard.HostSubmit(typed.ToString()));
            UiButton("Cancel", keyboard.transform, Vector2.zero, TouchScreenKeyboard.HostCancel);
            keyboard.SetActive(false);
        }

        /// <summary>The on-screen keyboard shows while the game has it open (it starts empty); the store's cells get names.</summary>
        public void Frame()
        {
            NameStoreCells();
            if (keyboard == null || keyboard.activeSelf == TouchScreenKeyboard.visible) return;
            typed.Clear();
            keyboard.SetActive(TouchScreenKeyboard.visible);
        }

        /// <summary>
        /// The store clones its product cells unnamed: each is named after the product it shows (its header,
        /// else its footer), so that `press productButton[Basic 1]` taps that product.
        /// </summary>
        static void NameStoreCells()
        {
            foreach (var storage in UnityEngine.Object.FindObjectsOfType<UiDataStorage>())
            {
                if (storage.gameObject.scene.name != "uiscene_store") continue;
                foreach (var node in storage.UiAsset.UiDataStorage)
                {
                    if (!(node is UiDataStorageNodeCell cell) || !string.IsNullOrEmpty(cell.customIdentifier) || cell.components == null) continue;
                    string header = null, footer = null;
                    foreach (var part in cell.components)
                        if (part is UiDataStorageNodeText text && text.text.Assigned)
                        {
                            if (text.identifier == "productHeader") header = text.text.Value;
                            else if (text.identifier == "productFooter") footer = text.text.Value;
                        }
                    string name = header ?? footer;
                    if (name == null) continue;
                    cell.customIdentifier = name;
                    foreach (var part in cell.components) part.customIdentifier = name;
                }
            }
        }

        public void Show(StringBuilder screen)
        {
            var game = UnityEngine.Object.FindObjectOfType<ArcadeGameManager>();
            screen.AppendLine("-- arcade game: " + (game != null ? game.Status : "not started"));
            if (TouchScreenKeyboard.visible) screen.AppendLine("-- on-screen keyboard open, typed \"" + typed + "\"");
            var notifications = ScheduledNotifications(UnityEngine.Object.FindObjectOfType<LocalNotificationManager>());
            if (notifications.Count > 0)
            {
                screen.AppendLine("-- notifications scheduled");
                foreach (var line in notifications) screen.AppendLine("   " + line);
            }
        }

        /// <summary>What the device's notification service holds (read from its stand-in), one line each.</summary>
        static List<string> ScheduledNotifications(LocalNotificationManager manager)
        {
            var lines = new List<string>();
            const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
            var services = manager == null ? null : typeof(LocalNotificationManager).GetField("services", Private)?.GetValue(manager);
            if (!(services?.GetType().GetField("scheduledByIdentifier", Private)?.GetValue(services) is IDictionary scheduled)) return lines;
            foreach (DictionaryEntry entry in scheduled)
            {
                var due = (KeyValuePair<DateTime, LocalNotification>)entry.Value;
                lines.Add("#" + entry.Key + " in " + Math.Round((due.Key - DateTime.UtcNow).TotalMinutes) + " min: "
                    + due.Value.Title + ": " + due.Value.Text);
            }
            lines.Sort(StringComparer.Ordinal);
            return lines;
        }
    }
}
