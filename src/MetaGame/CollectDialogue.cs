/*
 * Runs the reward-collection dialogue through UI data nodes and hands each payout to an
 * IncrementalCoinCollector. Init must run before anything else, because it copies the node
 * references out of the incremental UI panel and stores the managers every other method uses. Show
 * stores the amounts, fills the text and enables the double button only when a rewarded video can
 * play. Collect pays the plain amount at once, while CollectDouble pays amount times
 * rewardMultiplier only from the ad's success callback. When the collector finishes, it calls
 * CoinsCollected, which passes the news on to the meta-game manager.
 */
using Template;
using DallaVo.Ui;
using UnityEngine;
using TMPro;
using DallaVo.Utilities.Adverts;
using DallaVo.Localisation;
using UnityEngine.UI;
using DallaVo.Analytics;

namespace MetaGame
{
    public class CollectDialogue : MonoBehaviour
    {
        /// <summary>
        /// Looked up on each Show, so Hide depends on Show having run at least once.
        /// </summary>
        private Animation anim;
		private const string HidePanel = "anim_ui_dialogue_hide";
		private const string ShowPanel = "anim_ui_dialogue_show";

        private UiDataStorageNodeCanvasGroup canvasGroup;
        private UiDataStorageNodeText title;
        private UiDataStorageNodeText description;
        private UiDataStorageNodeStringValue amountString;
        private UiDataStorageNodeStringValue amountMultipliedString;
        private UiDataStorageNodeStringValue multiplierString;
        private UiDataStorageNodeStringValue baseMultiplierString;
        private UiDataStorageNodeButton doubleButton;
        private UiDataStorageNodeSelectorToggle doubleButtonToggle;

        [SerializeField]
        private RectTransform currencyTextTransform;
        [SerializeField]
        private Image shine;

        private IncrementalCoinCollector coinCollector;

        /// <summary>
        /// Top-bar currency node and the amounts saved by Show; Collect and CollectDouble later
        /// read them, so they always act on the most recent Show.
        /// </summary>
        UiDataStorageNodeStringValue currencyAmount;
        long startAmount;
        long amount;
        int rewardMultiplier;

        /// <summary>
        /// Visibility depends only on the canvas alpha, which Show sets to 1 and Hide sets to 0.
        /// </summary>
        public bool IsVisible { get { return canvasGroup.alpha.Value > 0; } }

        public void Init(MetaGameManager metaGameManager, ProfileManager pManager, IAdvertPlatform adManager, TemplateAnalyticsManager templateAnalyticsManager, UiDataPanelIncremental incrementalUI, IncrementalCoinCollector coinCollector)
        {
            metaManager = metaGameManager;
            profileManager = pManager;
            advertManager = adManager;
            analyticsManager = templateAnalyticsManager;

            canvasGroup = incrementalUI.collectCanvas;
            title = incrementalUI.collectTitle;
            description = incrementalUI.collectDescription;
            amountString = incrementalUI.collectCurrencyValue;
            amountMultipliedString = incrementalUI.collectCurrencyMultipliedValue;
            multiplierString = incrementalUI.collectMultiplierValue;
            baseMultiplierString = incrementalUI.collectBaseMultiplierValue;
            doubleButton = incrementalUI.collectDoubleButton;
            doubleButtonToggle = incrementalUI.collectDoubleToggle;

            currencyAmount = incrementalUI.topBarCurrency;

            this.coinCollector = coinCollector;
        }

        MetaGameManager metaManager;
        ProfileManager profileManager;
        IAdvertPlatform advertManager;
        TemplateAnalyticsManager analyticsManager;
        /// <summary>
        /// Worked example with amount 100 and rewardMultiplier 2: when targetMultiplier is 1,
        /// adMultiplier is 0, so the text shows 100, the base multiplier override is cancelled, and
        /// the multiplied text shows 200 with x2. When targetMultiplier is 3, the text shows 300
        /// with x3, and the multiplied text shows 100*(2+2)=400 with x4.
        /// </summary>
        public void Show(string title, bool offlineEarnings, long startAmount, long amount, int rewardMultiplier, int targetMultiplier = 1)
        {
            this.startAmount = startAmount;
            this.amount = amount;
            this.rewardMultiplier = rewardMultiplier;

            this.title.text.Value = title;
            // The description node is given one of two fixed key strings, chosen by
            // offlineEarnings.
            if (offlineEarnings)
            {
                description.text.Value = "loc_game_collect_description_offline";
            }
            else
            {
                description.text.Value = "loc_game_collect_description";
            }

            var adMultiplier = targetMultiplier - 1;
            amountString.Override((amount * targetMultiplier).ToString("N0"));
            if (targetMultiplier > 1)
            {
                baseMultiplierString.Override("x" + (targetMultiplier).ToString());
            } else
            {
                baseMultiplierString.CancelOverride();
            }
            amountMultipliedString.Override((amount * (rewardMultiplier + adMultiplier)).ToString("N0"));
            multiplierString.Override("x" + (rewardMultiplier + adMultiplier).ToString());

            // The offer is logged only when an ad is available, and the same check then sets the
            // button's press state and its toggle.
            if (IsRewardedAdAvailable)
            {
                metaManager.Initialiser.AnalyticsManager.LogIncrementalDoubleRewardOffered(profileManager.CurrentLevel, rewardMultiplier);
            }
            doubleButton.pressEnabled.Value = IsRewardedAdAvailable;
            doubleButtonToggle.CurrentState = doubleButton.pressEnabled.Value ? UiDataStorageNodeSelectorToggle.State.On : UiDataStorageNodeSelectorToggle.State.Off;

            anim = GetComponent<Animation>();
            anim.Play(ShowPanel);
            // Making the dialogue visible and interactive last means the data is already filled in
            // before the player can press anything.
            canvasGroup.alpha.Value = 1;
            canvasGroup.interactable.Value = canvasGroup.blocksRaycasts.Value = true;
        }

        private void Hide()
        {
            anim.Play(HidePanel);

            canvasGroup.alpha.Value = 0;
            canvasGroup.interactable.Value = canvasGroup.blocksRaycasts.Value = false;
        }

        /// <summary>
        /// Re-checks ad availability and syncs the button with it, for when an ad finishes loading
        /// or a rewarded ad is cancelled.
        /// </summary>
        public void OnRewardedAdReady()
        {
            doubleButton.pressEnabled.Value = IsRewardedAdAvailable;
            doubleButtonToggle.CurrentState = doubleButton.pressEnabled.Value ? UiDataStorageNodeSelectorToggle.State.On : UiDataStorageNodeSelectorToggle.State.Off;
        }

        /// <summary>
        /// The null check comes first so the later advertManager accesses are short-circuited when
        /// there is no platform; metaManager, however, must already be set by Init.
        /// </summary>
        bool IsRewardedAdAvailable
        {
            get
            {
                return advertManager != null && metaManager.AdsDisabledMode == false && advertManager.Initialised && advertManager.HasAdOfType(AdType.VideoReward);
            }
        }

        /// <summary>
        /// A mid-game payout that does not touch the dialogue's stored amounts or visibility.
        /// </summary>
        public void InteractableCollect(long startValue, long value)
        {
            coinCollector.CollectMidGame(currencyAmount, currencyTextTransform, startValue, value);
        }

        /// <summary>
        /// Tells the manager about a plain (non-doubled) collection, starts the collector from
        /// startAmount with the unmultiplied amount, then locks and hides the dialogue.
        /// </summary>
        public void Collect()
        {
            metaManager.Collect(false);
            coinCollector.Collect(this, currencyAmount, currencyTextTransform, false, startAmount, amount);
            canvasGroup.interactable.Value = false;
            Hide();
        }

        /// <summary>
        /// Does nothing when no rewarded ad is available. On success it logs, collects doubled,
        /// pays, hides, logs the claim and requests ads again. Cancel logs and refreshes the
        /// button. An error only logs, which leaves the button as it was.
        /// </summary>
        public void CollectDouble()
        {
            if (IsRewardedAdAvailable)
            {
                var adType = AdType.VideoReward;
                // The placement tag is set before DisplayAd so it applies to this ad request.
                metaManager.placementTagForAd(metaManager.rewardedCoinMultiplierPlacementKey);

                BaseTemplateGameManager.AdvertServedReason reason = BaseTemplateGameManager.AdvertServedReason.Bonus;

                advertManager.DisplayAd(
                    AdType.VideoReward,
                    delegate
                    {
                        analyticsManager.LogAdvertServed(adType, reason, BaseTemplateGameManager.AdvertServedStatus.Default, BaseTemplateGameManager.AdvertUnavailableReason.None);

                        metaManager.Collect(true);
                        // The paid value is amount times rewardMultiplier, so 100 with a
                        // multiplier of 2 pays 200, and the count still starts from startAmount.
                        coinCollector.Collect(this, currencyAmount, currencyTextTransform, true, startAmount, amount * rewardMultiplier);
                        Hide();
                        canvasGroup.interactable.Value = false;
                        metaManager.Initialiser.AnalyticsManager.LogIncrementalDoubleRewardClaimed(profileManager.CurrentLevel, rewardMultiplier);
                        metaManager.RequestAllAds();

                    },
                    delegate
                    {
                        analyticsManager.LogAdvertServed(adType, reason, BaseTemplateGameManager.AdvertServedStatus.Cancelled, BaseTemplateGameManager.AdvertUnavailableReason.None);
                        OnRewardedAdReady();
                    },
                    delegate (string error)
                    {
                        analyticsManager.LogAdvertServed(adType, reason, BaseTemplateGameManager.AdvertServedStatus.Error, BaseTemplateGameManager.AdvertUnavailableReason.None);
                    }
                );
            }
        }

        /// <summary>
        /// Called back by IncrementalCoinCollector.OnCollectDone once the payout it was given has
        /// finished.
        /// </summary>
        public void CoinsCollected()
        {
            metaManager.CoinsCollected();
        }

    }
}
