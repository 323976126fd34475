/*
 * Builds and reports on the incremental example. Build registers the template resources, the panel
 * data type and two scene builders, then loads the bootstrap scene. The bootstrap scene's
 * initialiser is told the game scene's name. BuildGameScene lays out a canvas with the kit's views
 * and the Unity buttons, then hands their references to the TapMiniGame through Set calls whose
 * names match its serialized fields. Those calls come last because they need every view to exist
 * first. Show finds the live objects by type and prints the round, profile, score bar, dialogue
 * and advert state as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DallaVo.Utilities.Adverts;
using MetaGame;
using Template;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host.Build;

namespace Host.Incremental
{
    /// <summary>
    /// The incremental lineage's start: the bootstrap scene with the IncrementalGameTemplateInitialiser (it
    /// acquires the MetaGameManager, whose Tuning keeps its own serialized defaults), the incremental UI
    /// panel, and the game scene with the MetaGame kit's views (score bar, collect dialogue and coin
    /// collector, level-up panel, level info) and the mini-game that calls the kit, with its Unity buttons
    /// (Play, the three upgrades, level info, collect, continue). A tap scores during a round.
    /// </summary>
    public class IncrementalStart : IStart
    {
        /// <summary>
        /// Name returns this same text, and Build both registers and loads the scene under it.
        /// </summary>
        const string BootstrapScene = "incremental";
        /// <summary>
        /// Both the scene registration and the initialiser's assetSceneName take this constant, so
        /// the name the initialiser is given always matches a registered builder.
        /// </summary>
        const string GameScene = "incremental_game";

        public string Name { get { return "incremental"; } }

        public void Build()
        {
            // Every registration comes ahead of the LoadScene call at the end of Build.
            TemplateResources.Register();
            // Maps TapMiniGame.PanelName to UiDataPanelIncremental, the type IncrementalPanel asks
            // for with GetPanelData once TapMiniGame has loaded the panel.
            Panels.Register(TapMiniGame.PanelName, typeof(UiDataPanelIncremental));
            Engine.RegisterScene(GameScene, BuildGameScene);
            // The bootstrap builder creates only the initialiser, with the game scene's name and a
            // LogoSplash object; TapMiniGame calls UnloadLogoSplash after its panel arrives.
            Engine.RegisterScene(BootstrapScene, () =>
                Add<IncrementalGameTemplateInitialiser>(Obj("Initialiser"), "assetSceneName", GameScene, "logoSplash", Obj("LogoSplash")));
            SceneManager.LoadScene(BootstrapScene);
        }

        /// <summary>The dialogue's show and hide clips.</summary>
        static Animation DialogueAnimation(GameObject go)
        {
            // Each clip is empty and registered under its own name; Show reads PlayedClips on this
            // component to report which of the two clips ran last.
            var animation = Add<Animation>(go);
            foreach (var clip in new[] { "anim_ui_dialogue_show", "anim_ui_dialogue_hide" })
                animation.AddClip(new AnimationClip { name = clip }, clip);
            return animation;
        }

        static void BuildGameScene()
        {
            var canvas = Obj("Canvas");
            canvas.AddComponent<RectTransform>();
            Add<Canvas>(canvas);
            var root = canvas.transform;
            // The mini-game sits on its own object outside the canvas; its view references are
            // filled in at the end of this method.
            var game = Add<TapMiniGame>(Obj("MiniGame"));

            var topBar = Ui("TopBar", root, new Vector2(0f, -60f), new Vector2(1000f, 120f));
            // Currency sits inside the top bar, and its RectTransform becomes the collect
            // dialogue's currencyTextTransform further down.
            var currency = Ui("Currency", topBar.transform, new Vector2(-400f, 0f), new Vector2(200f, 80f));

            var bar = Ui("ScoreBar", root, new Vector2(0f, -200f), new Vector2(800f, 40f));
            // The Slider shares the ScoreBar's object, which is how Show later reaches it with
            // GetComponent on the found ScoreBar.
            Add<Slider>(bar);
            var scoreBar = Add<ScoreBar>(bar,
                "currentScorePanel", Add<DistancePanel>(Ui("CurrentScore", bar.transform, Vector2.zero, new Vector2(80f, 40f))),
                "bestScorePanel", Add<DistancePanel>(Ui("BestScore", bar.transform, Vector2.zero, new Vector2(80f, 40f))));

            var collector = Ui("CoinCollector", root, Vector2.zero, new Vector2(100f, 100f));
            // The collector starts inactive and is reached through the collect dialogue, which
            // receives it in TapMiniGame's Init call.
            var coinCollector = Add<IncrementalCoinCollector>(collector);
            collector.SetActive(false);

            var dialogue = Ui("CollectDialogue", root, new Vector2(0f, -900f), new Vector2(800f, 600f));
            DialogueAnimation(dialogue);
            var collectDialogue = Add<CollectDialogue>(dialogue, "currencyTextTransform", currency.GetComponent<RectTransform>(),
                "shine", Add<Image>(Ui("Shine", dialogue.transform, Vector2.zero, new Vector2(800f, 600f))));
            // Refresh in TapMiniGame sets this button's interactable from the panel's collect
            // canvas group every frame.
            var collect = UiButton("Collect", dialogue.transform, new Vector2(0f, -500f), collectDialogue.Collect);

            var levelUpView = Ui("LevelUp", root, new Vector2(0f, -900f), new Vector2(800f, 600f));
            DialogueAnimation(levelUpView);
            // The five level-up titles go into a StringsList built in memory and passed to the
            // controller as levelUpTitles.
            var titles = new StringsList.StringsArray();
            Set(titles, "array", new[] { "Level 1", "Level up!", "Great, level 3!", "Superb, level 4!", "Legendary level!" }
                .Select(t => new StringsList.StringContainer { text = t }).ToList());
            var levelUp = Add<PlayerLevelUpController>(levelUpView, "levelUpTitles", So<StringsList>("strings", titles),
                "delayNumbersIncrement", 0.3f, "incrementTime", 0.5f);
            // Continue is gated in Refresh by the level-up canvas group, just as Collect is by the
            // collect group.
            var next = UiButton("Continue", levelUpView.transform, new Vector2(0f, -500f), levelUp.HideUIPanel);
            // Starts inactive; TapMiniGame shows it from its OnLevelUp handler.
            levelUpView.SetActive(false);

            var infoView = Ui("LevelInfo", root, new Vector2(0f, -900f), new Vector2(800f, 600f));
            var levelInfo = Add<LevelInfoPopup>(infoView);
            UiButton("Close", infoView.transform, new Vector2(0f, -500f), levelInfo.Dismiss);
            infoView.SetActive(false);

            // ShowLevelInfo refreshes the popup from the profile before showing it, so the numbers
            // match the current level.
            UiButton("LevelButton", topBar.transform, new Vector2(400f, 0f), game.ShowLevelInfo, "Level");
            UiButton("Play", root, new Vector2(0f, -1700f), game.Play);
            var upgrades = Ui("Upgrades", root, new Vector2(0f, -1500f), new Vector2(1000f, 100f));
            var labels = new List<Text>();
            // One button per UpgradeId, placed at x = -300 + 300 * value, so values 0, 1 and 2
            // land at -300, 0 and 300. The labels list keeps enum order, which Refresh relies on
            // when it casts each label index back to an UpgradeId.
            foreach (UpgradeId id in Enum.GetValues(typeof(UpgradeId)))
            {
                // i is declared inside the loop body, so each lambda captures its own upgrade
                // number rather than a shared one.
                int i = (int)id;
                labels.Add(UiButton(id.ToString(), upgrades.transform, new Vector2(-300f + 300f * i, 0f), () => game.BuyUpgrade(i)).GetComponentInChildren<Text>());
            }
            var status = Add<Text>(Ui("Status", root, new Vector2(0f, -300f), new Vector2(800f, 60f)));

            // These names match TapMiniGame's serialized fields; every object they refer to has
            // been built above.
            Set(game, "scoreBar", scoreBar);
            Set(game, "collectDialogue", collectDialogue);
            Set(game, "coinCollector", coinCollector);
            Set(game, "levelUp", levelUp);
            Set(game, "levelInfo", levelInfo);
            Set(game, "status", status);
            Set(game, "upgradeLabels", labels.ToArray());
            Set(game, "collectButton", collect);
            Set(game, "continueButton", next);
        }

        public void Frame() { }

        public void Show(StringBuilder screen)
        {
            var game = UnityEngine.Object.FindObjectOfType<TapMiniGame>();
            // Everything below reads through game.Ui and game.Meta, so nothing is printed until
            // the panel has loaded and the Ui is set.
            if (game == null || game.Ui == null) { screen.AppendLine("-- incremental: not loaded"); return; }
            // Invariant culture keeps the decimal separator fixed in every formatted number.
            var f = CultureInfo.InvariantCulture;
            var meta = game.Meta;
            var profile = meta.ProfileManager;
            screen.AppendLine("-- incremental");
            screen.AppendLine(game.Playing
                ? string.Format(f, "   round playing: score {0:0}, {1:0.0} s left", game.Score, game.TimeLeft)
                : string.Format(f, "   no round playing (last score {0:0})", game.Score));
            screen.AppendLine(string.Format(f, "   profile: level {0}  coins {1}  best {2}  plays {3}  target score {4:0}  bonus upgrade {5}% earnings {6}%",
                profile.CurrentLevel, profile.GetCurrency(CurrencyId.Coins), profile.BestScore, profile.TotalPlays, profile.TargetScore,
                profile.LevelUpgradeBonus, profile.LevelCurrencyBonus));
            screen.AppendLine("   upgrades: " + string.Join(", ", Enum.GetValues(typeof(UpgradeId)).Cast<UpgradeId>()
                .Select(id => id + " level " + profile.GetUpgradeLevel(id) + " (next " + profile.GetUpgradeCost(id) + " coins)")));
            var slider = UnityEngine.Object.FindObjectOfType<ScoreBar>().GetComponent<Slider>();
            screen.AppendLine(string.Format(f, "   score bar: {0:0}..{1:0} at {2:0} ({3:0.##})", slider.minValue, slider.maxValue, slider.value, slider.normalizedValue));
            var dialogue = UnityEngine.Object.FindObjectOfType<CollectDialogue>();
            screen.AppendLine("   collect dialogue: " + (dialogue.IsVisible ? "shown, reward " + meta.PendingReward : "hidden")
                + "  last clip " + (dialogue.GetComponent<Animation>().PlayedClips.LastOrDefault() ?? "none"));
            // The true argument includes inactive objects, which the level-up and level-info views
            // start as.
            var levelUp = UnityEngine.Object.FindObjectsOfType<PlayerLevelUpController>(true).First();
            // Shown requires both an active object and an interactable level-up canvas group.
            screen.AppendLine("   level-up panel: " + (levelUp.gameObject.activeInHierarchy && game.Ui.levelUpCanvas.interactable.Value ? "shown" : "hidden")
                + "  last clip " + (levelUp.GetComponent<Animation>().PlayedClips.LastOrDefault() ?? "none"));
            var levelInfo = UnityEngine.Object.FindObjectsOfType<LevelInfoPopup>(true).First();
            screen.AppendLine("   level info: " + (levelInfo.gameObject.activeInHierarchy ? "shown" : "hidden"));
            // Reports whether the advert manager currently holds a VideoReward advert.
            screen.AppendLine("   rewarded video loaded: " + (meta.AdvertManager.HasAdvert(AdType.VideoReward) ? "yes" : "no"));
        }
    }
}
