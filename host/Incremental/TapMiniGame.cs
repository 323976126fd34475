using System.Globalization;
using DallaVo;
using DallaVo.Ui;
using DallaVo.Utilities.Adverts;
using MetaGame;
using Template;
using UnityEngine;
using UnityEngine.UI;
using static DallaVo.SceneManager;

namespace Host.Incremental
{
    /// <summary>The incremental UI panel (uiscene_incremental) as the caller loads it.</summary>
    public class IncrementalPanel : UiManager.Panel
    {
        public readonly UiDataPanelIncremental PanelData;

        public IncrementalPanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
        {
            PanelData = GetPanelData<UiDataPanelIncremental>();
        }
    }

    /// <summary>
    /// The caller of the MetaGame kit, in its shortest form: a round of a few seconds that scores points
    /// over time (Upgrade1 raises the rate) and on each tap (Upgrade0 raises a tap's points, the level bonus
    /// adds its percent), Upgrade2 lengthening the round. It loads the incremental panel, sets up the kit's
    /// views, hands each round to the MetaGameManager and shows the collect dialogue at its end; the coins
    /// buy the upgrades.
    /// </summary>
    public class TapMiniGame : MonoBehaviour
    {
        public const string PanelName = "uiscene_incremental";

#pragma warning disable 0649
        [SerializeField] float roundTime = 10f;
        [SerializeField] float extraTimePerLevel = 2f;
        [SerializeField] int pointsPerTap = 10;
        [SerializeField] int pointsPerSecond = 40;
        [SerializeField] string collectTitle = "Round complete";
        [SerializeField] ScoreBar scoreBar;
        [SerializeField] CollectDialogue collectDialogue;
        [SerializeField] IncrementalCoinCollector coinCollector;
        [SerializeField] PlayerLevelUpController levelUp;
        [SerializeField] LevelInfoPopup levelInfo;
        [SerializeField] Text status;
        [SerializeField] Text[] upgradeLabels;
        [SerializeField] Button collectButton;
        [SerializeField] Button continueButton;
#pragma warning restore 0649

        IncrementalGameTemplateInitialiser initialiser;
        MetaGameManager meta;
        UiDataPanelIncremental ui;
        UpgradeLevels levels;
        float score;
        float timeLeft;

        public bool Playing { get; private set; }
        public float Score { get { return score; } }
        public float TimeLeft { get { return timeLeft; } }
        public MetaGameManager Meta { get { return meta; } }
        public UiDataPanelIncremental Ui { get { return ui; } }

        void Start()
        {
            initialiser = FindObjectOfType<IncrementalGameTemplateInitialiser>();
            meta = initialiser.MetaGameManager;
            var loader = new DefaultAsynchronousOperation<IncrementalPanel>(OnPanelLoaded);
            initialiser.UiManager.Load(PanelName, loader);
        }

        void OnPanelLoaded(IncrementalPanel panel)
        {
            ui = panel.PanelData;
            var profile = meta.ProfileManager;

            ui.collectCanvas.alpha.Value = 0f;
            ui.collectCanvas.interactable.Value = ui.collectCanvas.blocksRaycasts.Value = false;
            ui.levelUpCanvas.interactable.Value = ui.levelUpCanvas.blocksRaycasts.Value = false;

            scoreBar.Init(profile, ui);
            collectDialogue.Init(meta, profile, meta.AdvertManager.Platform, meta.AnalyticsManager, ui, coinCollector);
            ui.collectDoubleButton.pressedAction += collectDialogue.CollectDouble;
            meta.AdvertManager.OnAdvertAvailable += (adType, available) =>
            {
                if (adType == AdType.VideoReward && collectDialogue.IsVisible) collectDialogue.OnRewardedAdReady();
            };
            meta.OnLevelUp += info => levelUp.ShowUIPanel(info, ui, meta);

            scoreBar.UpdateAllScores(0f);
            levelInfo.Refresh(profile, ui);
            initialiser.UnloadLogoSplash();
            Debug.Log("[incremental] ready: level " + meta.GetPlayerLevel() + ", coins " + profile.GetCurrency(CurrencyId.Coins));
        }

        /// <summary>The Play button: starts a round unless one is on or the dialogue waits for a collect.</summary>
        public void Play()
        {
            if (ui == null || Playing || collectDialogue.IsVisible) return;
            levels = meta.StartMiniGame(1f);
            score = 0f;
            timeLeft = roundTime + extraTimePerLevel * (levels.GetLevel(UpgradeId.Upgrade2) - 1);
            Playing = true;
            scoreBar.UpdateAllScores(0f);
            Debug.Log("[incremental] round started: " + timeLeft + " s");
        }

        /// <summary>An upgrade button: buys the next level with coins.</summary>
        public void BuyUpgrade(int upgrade)
        {
            var id = (UpgradeId)upgrade;
            long cost = meta.ProfileManager.GetUpgradeCost(id);
            bool bought = meta.ProfileManager.PurchaseUpgrade(id, false);
            Debug.Log("[incremental] " + id + (bought ? " bought for " + cost + " coins: level " + meta.ProfileManager.GetUpgradeLevel(id) : " not bought: costs " + cost));
        }

        public void ShowLevelInfo()
        {
            levelInfo.Refresh(meta.ProfileManager, ui);
            levelInfo.Show();
        }

        void Update()
        {
            if (ui == null) return;
            if (Playing)
            {
                if (Input.GetMouseButtonDown(0))
                    score += pointsPerTap * levels.GetLevel(UpgradeId.Upgrade0) * (1f + meta.ProfileManager.LevelUpgradeBonus / 100f);
                float time = Mathf.Min(Time.deltaTime, timeLeft);
                score += pointsPerSecond * levels.GetLevel(UpgradeId.Upgrade1) * time;
                meta.UpdateCurrentScore(Mathf.RoundToInt(score));
                scoreBar.UpdateCurrentScore(Mathf.RoundToInt(score));
                timeLeft -= time;
                if (timeLeft <= 0.001f) EndRound();
            }
            Refresh();
        }

        void EndRound()
        {
            Playing = false;
            timeLeft = 0f;
            long coins = meta.ProfileManager.GetCurrency(CurrencyId.Coins);
            meta.EndMiniGame(Mathf.RoundToInt(score));
            Debug.Log("[incremental] round over: score " + Mathf.RoundToInt(score) + ", reward " + meta.PendingReward);
            collectDialogue.Show(collectTitle, false, coins, meta.PendingReward, (int)meta.Tuning[Key.CurrencyRewardMultiplier]);
            scoreBar.UpdateAllScores(Mathf.RoundToInt(score));
        }

        /// <summary>The coins in the top bar, the upgrade buttons' levels and costs, the round's status; the
        /// dialogues' buttons take input only while their panel canvas groups do.</summary>
        void Refresh()
        {
            collectButton.interactable = ui.collectCanvas.interactable.Value;
            continueButton.interactable = ui.levelUpCanvas.interactable.Value;
            var profile = meta.ProfileManager;
            ui.topBarCurrency.Override(profile.GetCurrency(CurrencyId.Coins).ToString("N0", CultureInfo.InvariantCulture));
            for (int i = 0; i < upgradeLabels.Length; i++)
                upgradeLabels[i].text = (UpgradeId)i + " level " + profile.GetUpgradeLevel((UpgradeId)i) + ": " + profile.GetUpgradeCost((UpgradeId)i) + " coins";
            status.text = Playing
                ? string.Format(CultureInfo.InvariantCulture, "score {0:0} / {1:0}, {2:0.0} s left", score, meta.GetTargetScore(), timeLeft)
                : "level " + meta.GetPlayerLevel() + ", best " + meta.GetHighScore() + ", plays " + meta.GetTotalPlays();
        }
    }
}
