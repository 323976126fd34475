/*
 * Runs an idle production game's economy. It keeps currency, XP, level, per-world upgrade and
 * ornament levels, and world unlocks in PlayerPrefs, and works out production volume and income
 * from rate, capacity and product tables loaded from metadata storage. Level-up and offline
 * earnings come as DeferredCurrencyChange objects, which hold their amount in a saved deferred
 * balance until they are released into Currency. Start-up runs in this order: OnRegister gets the
 * opportunity manager, OnInitialise builds the lookup maps that the getters index into, and
 * SetupScene credits any leftover deferred currency and then pays offline earnings. The nested
 * MainMenuPanel is loaded as a UI scene and linked to the manager in Setup. After that it redraws
 * buttons, the currency counter and reward popups only in response to events from the manager and
 * the opportunity manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DallaVo;
using DallaVo.AssetManagement;
using DallaVo.DataManagement;
using DallaVo.Execution;
using static DallaVo.SceneManager;
using DallaVo.Ui;
using DallaVo.Utilities.Adverts;
using DallaVo.Localisation;

namespace Template
{
    /// <summary>
    /// Abstract base for idle games: derived managers inherit the saved state, events and upgrade
    /// maths defined here, and can override the virtual offline-earnings, reward-offer, sound and
    /// haptic members.
    /// </summary>
    public abstract class IdleTemplateGameManager : BasicTemplateGameManager
    {
        #region Panels
        /// <summary>
        /// Null until the asynchronous load started in LoadMainMenu completes; it is assigned and
        /// set up in the loader callback.
        /// </summary>
        private MainMenuPanel mainMenuPanel;

        /// <summary>
        /// Binds the idle main-menu UI scene to the game manager. The constructor only fetches the
        /// panel data. All event wiring and button creation waits for Setup, so nothing that needs
        /// gameManager may run before it.
        /// </summary>
        protected class MainMenuPanel : UiManager.Panel, IDebugLogType
        {
            public readonly UiDataPanelIdleMainMenu PanelData;

            private IdleTemplateGameManager gameManager;

            /// <summary>
            /// One button per IdleUpgrade value. Dictionary.Add throws if the same upgrade appears
            /// in more than one menu list, so each upgrade may be listed only once across the
            /// bottom and side menus.
            /// </summary>
            private Dictionary<IdleUpgrade, IdleUpgradeButton> upgradeButtonMap = new Dictionary<IdleUpgrade, IdleUpgradeButton>();
            /// <summary>
            /// Keyed by (ornament id, world). Tuple uses value equality, so a fresh tuple from
            /// GetOrnamentTuple, such as one passed in an event, finds the stored button.
            /// </summary>
            private Dictionary<Tuple<string, int>, OrnamentButton> ornamentButtonMap = new Dictionary<Tuple<string, int>, OrnamentButton>();
            /// <summary>
            /// Filled in world order 0..WorldCount-1, so each button's position matches its world
            /// index.
            /// </summary>
            private List<WorldButton> worldButtonList = new List<WorldButton>();

            public MainMenuPanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
                PanelData = GetPanelData<UiDataPanelIdleMainMenu>();
            }

            /// <summary>
            /// Forwards to the manager, so it is only valid after Setup has assigned gameManager.
            /// </summary>
            private IdleTemplateOpportunityManager OpportunityManager
            {
                get { return gameManager.OpportunityManager; }
            }

            /// <summary>
            /// The manager's current world. Upgrade and ornament lookups in the panel are made for
            /// this world.
            /// </summary>
            private int ActiveWorld
            {
                get { return gameManager.World; }
            }

            /// <summary>
            /// Must run once, right after the panel loads. Calling it again would add every handler
            /// a second time and create duplicate buttons, and the map Add calls would throw on the
            /// repeated keys.
            /// </summary>
            public void Setup(IdleTemplateGameManager idleGameManager)
            {
                gameManager = idleGameManager;

                // Shows the banner element only when the manager reports a banner advert.
                PanelData.bannerSelector.CurrentBooleanState = gameManager.HasAdvert(AdType.Banner);

                PanelData.currencyText.SetNumber(gameManager.Currency);

                PanelData.soundEnabledSelector.CurrentBooleanState = gameManager.SoundEnabled;
                PanelData.hapticEnabledSelector.CurrentBooleanState = gameManager.HapticEnabled;

                PanelData.levelUpButton.pressedAction += OnLevelUpPressed;

                // ProcessProduct changes Xp, so the level-up indicator is refreshed after each
                // product. The event arguments are ignored.
                gameManager.OnProcessProduct += (arg1, arg2, arg3) => UpdateLevelUp();

                // Draws the level indicator once now, because no product event has fired yet.
                UpdateLevelUp();

                // Each list property reads metadata storage afresh. Each item clones a cell into
                // its menu list and stores the resulting button.
                gameManager.BottomButtonList.ForEach(item => SetupIdleUpgradeButton(PanelData.bottomMenuList, item));
                gameManager.SideButton1List.ForEach(item => SetupIdleUpgradeButton(PanelData.sideMenu1List, item));
                gameManager.SideButton2List.ForEach(item => SetupIdleUpgradeButton(PanelData.sideMenu2List, item));
                gameManager.OrnamentList.ForEach(item => SetupOrnamentButton(PanelData.ornamentMenuList, item));
                // One world button per world metadata row, using the row index as the world
                // number.
                for (int i = 0; i < gameManager.WorldCount; i += 1)
                {
                    worldButtonList.Add(SetupWorldButton(PanelData.worldMenuList, i));
                }

                // A layout value is passed to topRightSelector.SetState only when its menu has
                // content. Worlds need at least two entries, because with a single world there is
                // nothing to switch to.
                if (gameManager.SideButton1List.Count > 0)
                {
                    PanelData.topRightSelector.SetState(MenuLayout.SideMenu1);
                }
                if (gameManager.SideButton2List.Count > 0)
                {
                    PanelData.topRightSelector.SetState(MenuLayout.SideMenu2);
                }
                if (gameManager.OrnamentList.Count > 0)
                {
                    PanelData.topRightSelector.SetState(MenuLayout.Ornaments);
                }
                if (gameManager.WorldCount > 1)
                {
                    PanelData.topRightSelector.SetState(MenuLayout.Worlds);
                }

                // These buttons only change menuStateSelector. closeMenuButton returns it to None,
                // which hides every popup and menu.
                PanelData.sideMenu1Button.pressedAction += () => PanelData.menuStateSelector.CurrentState = MenuState.SideMenu1;
                PanelData.sideMenu2Button.pressedAction += () => PanelData.menuStateSelector.CurrentState = MenuState.SideMenu2;
                PanelData.ornamentsMenuButton.pressedAction += () => PanelData.menuStateSelector.CurrentState = MenuState.Ornaments;
                PanelData.worldsMenuButton.pressedAction += () => PanelData.menuStateSelector.CurrentState = MenuState.Worlds;
                PanelData.settingsButton.pressedAction += () => PanelData.menuStateSelector.CurrentState = MenuState.Settings;
                PanelData.closeMenuButton.pressedAction += () => PanelData.menuStateSelector.CurrentState = MenuState.None;

                // The advert buttons try to accept the offer that is currently showing. Each
                // handler collapses its offer only if the accept call returns true.
                PanelData.multiplierAdvertButton.pressedAction += OnMultiplierOpportunityPressed;
                PanelData.boostAdvertButton.pressedAction += OnBoostOpportunityPressed;
                PanelData.bounceAdvertButton.pressedAction += OnRewardOpportunityPressed;

                // Seeds the counter with the same start and end value, so the first draw shows the
                // current balance without counting up.
                PanelData.currencyText.SetCountValues(gameManager.Currency, gameManager.Currency);

                // From here on the panel only redraws in reply to manager events. Each handler
                // reads fresh state from the manager instead of trusting the event arguments.
                gameManager.OnLevelChange += OnLevelChange;
                gameManager.OnCurrencyChange += OnCurrencyChange;
                gameManager.OnLevelUp += OnLevelUp;
                gameManager.OnUnlockOrnament += OnUnlockOrnament;
                gameManager.OnOrnamentLevelChange += OnOrnamentLevelChange;
                gameManager.OnOnline += OnOnline;
                gameManager.OnReward += OnReward;
                gameManager.OnUnlockWorld += OnUnlockWorld;
                gameManager.OnWorldChange += OnWorldChange;

                // A multiplier accepted before these handlers were subscribed raised no activation
                // event the panel could see, so its timer is shown here.
                if (OpportunityManager.MultiplierAccepted)
                {
                    ShowMultiplierTimer();
                }

                // The setter also writes AudioListener.volume, so toggling here mutes or unmutes
                // straight away. The selector is then read back from the stored value.
                PanelData.soundButton.pressedAction += () =>
                {
                    gameManager.SoundEnabled = !gameManager.SoundEnabled;
                    PanelData.soundEnabledSelector.CurrentBooleanState = gameManager.SoundEnabled;
                };
                // Same pattern as sound. The HapticEnabled setter saves and vibrates only when the
                // value actually changes.
                PanelData.hapticButton.pressedAction += () =>
                {
                    gameManager.HapticEnabled = !gameManager.HapticEnabled;
                    PanelData.hapticEnabledSelector.CurrentBooleanState = gameManager.HapticEnabled;
                };

                // The opportunity manager drives the advert offers. Offer shows a card, Revoked
                // hides it, Activated applies it, Progress and Complete update the boost bar and
                // the multiplier timer.
                OpportunityManager.OnOffer += OnOpportunityOffer;
                OpportunityManager.OnOfferRevoked += OnOpportunityOfferRevoked;
                OpportunityManager.OnOfferActivated += OnOpportunityOfferActivated;
                OpportunityManager.OnComplete += OnOpportunityComplete;
                OpportunityManager.OnOfferProgress += OnOpportunityProgress;

                // Runs the currency handler once, so the enabled state of each upgrade button and
                // the ornament buttons matches the current balance before the first real change.
                OnCurrencyChange(gameManager.Currency, gameManager.Currency);
            }

            /// <summary>
            /// Level is stored from 0, so the text shows Level + 1; a saved level of 0 shows as 1.
            /// </summary>
            private void UpdateLevelUp()
            {
                PanelData.levelText.SetNumber(gameManager.Level + 1);
                PanelData.levelUpSelector.CurrentBooleanState = gameManager.LevelUpAvailable;
                PanelData.levelUpProgress.Progress = gameManager.LevelUpProgress;
            }

            /// <summary>
            /// Starts the particle effect at once and hands the follow-up action to
            /// DelayedActionBlocked with the node's assigned delay, so popups close only after the
            /// effect has had time to play.
            /// </summary>
            private void DisplayEffect(UiDataStorageNodeParticlePrefab particlePrefab, UiDataStorageNodeFloatValue delay, Action action)
            {
                particlePrefab.Trigger();
                DelayedActionBlocked(delay.AssignedValue, action);
            }

            /// <summary>
            /// Opens the first level-up popup. Handlers are added on every open and removed only by
            /// Close, so every open must end in Close, or a later press would run them twice.
            /// </summary>
            private void OnLevelUpPressed()
            {
                PanelData.levelUp.collectButton.pressedAction += OnCollect;
                PanelData.levelUp.multiplierButton.pressedAction += OnCollectAdvert;
                PanelData.levelUp.rewardText.SetNumber(gameManager.LevelUpReward);
                PanelData.levelMultiplierText.SetNumber(gameManager.LevelUpAdvertMultiplier);
                PanelData.menuStateSelector.CurrentState = MenuState.LevelUp1;
                // The multiplier button can be pressed only when a video reward can be shown now.
                // OnAdvertAvailable keeps this current while the popup is open.
                PanelData.levelUp.multiplierButton.pressEnabled.Value = gameManager.CanShowVideoReward;
                gameManager.OnVideoRewardAvailable += OnAdvertAvailable;
            }

            /// <summary>
            /// Undoes everything OnLevelUpPressed subscribed and hides the popup.
            /// </summary>
            private void Close()
            {
                PanelData.menuStateSelector.CurrentState = MenuState.None;
                PanelData.levelUp.collectButton.pressedAction -= OnCollect;
                PanelData.levelUp.multiplierButton.pressedAction -= OnCollectAdvert;
                gameManager.OnVideoRewardAvailable -= OnAdvertAvailable;
            }

            /// <summary>
            /// The level-up and its release happen at once, so currency rises straight away. Only
            /// the popup closing waits for the effect delay. LevelUp throws
            /// InvalidOperationException if no level-up is available.
            /// </summary>
            private void OnCollect()
            {
                DisplayEffect(PanelData.levelUp.collectEffect, PanelData.levelUp.collectEffectDelay, Close);
                gameManager.LevelUp().Release();
            }

            /// <summary>
            /// The popup closes before the advert starts. The callback's success flag decides the
            /// path. On success a second popup shows the multiplied reward and waits for a collect
            /// press. On cancel, error, or an advert that could not be shown, a plain level-up
            /// reward is released straight away.
            /// </summary>
            private void OnCollectAdvert()
            {
                Close();

                gameManager.LevelUpAdvert((bool success, DeferredCurrencyChange reward) =>
                {
                    if (success)
                    {
                        // Removes itself from the collect button before releasing, so a second
                        // press cannot release the same reward again or stay attached to later
                        // popups.
                        void OnCollectReward()
                        {
                            PanelData.levelUp.collectButton.pressedAction -= OnCollectReward;
                            reward.Release();
                            DisplayEffect(PanelData.levelUp.collectEffect, PanelData.levelUp.collectEffectDelay, () => PanelData.menuStateSelector.CurrentState = MenuState.None);
                        }

                        PanelData.menuStateSelector.CurrentState = MenuState.LevelUp2;
                        // This reward has no link, so LinkedAmount equals Amount, the multiplied
                        // level-up reward.
                        PanelData.levelUp.rewardText.SetNumber(reward.LinkedAmount);
                        PanelData.levelUp.collectButton.pressedAction += OnCollectReward;
                    }
                    else
                    {
                        reward.Release();
                    }
                });
            }

            /// <summary>
            /// The availability flag is ignored. CanShowVideoReward is asked again, so the button
            /// follows the manager's current answer.
            /// </summary>
            private void OnAdvertAvailable(bool available)
            {
                PanelData.levelUp.multiplierButton.pressEnabled.Value = gameManager.CanShowVideoReward;
            }

            /// <summary>
            /// AcceptMultiplier returns false when the offer cannot be taken. The card stays
            /// expanded in that case.
            /// </summary>
            private void OnMultiplierOpportunityPressed()
            {
                if (OpportunityManager.AcceptMultiplier())
                {
                    PanelData.multiplierAdvertLayoutElement.expanded.Value = false;
                }
            }

            private void OnBoostOpportunityPressed()
            {
                if (OpportunityManager.AcceptBoost())
                {
                    PanelData.boostAdvertLayoutElement.expanded.Value = false;
                }
            }

            private void OnRewardOpportunityPressed()
            {
                if (OpportunityManager.AcceptReward())
                {
                    PanelData.bounceAdvertSelector.CurrentBooleanState = false;
                }
            }

            /// <summary>
            /// Only boost opportunities have a progress bar. Progress for other kinds is ignored.
            /// </summary>
            private void OnOpportunityProgress(MetaDataStorageIdleOpportunity opportunity, float progress)
            {
                if (opportunity is MetaDataStorageIdleBoostOpportunity)
                {
                    PanelData.boostProgress.Progress = progress;
                }
            }

            /// <summary>
            /// When a multiplier runs out, its countdown timer is collapsed. Other completions are
            /// handled by the manager's own OnComplete handler.
            /// </summary>
            private void OnOpportunityComplete(MetaDataStorageIdleOpportunity opportunity)
            {
                if (opportunity is MetaDataStorageIdleMultiplierOpportunity)
                {
                    PanelData.multiplierTimerLayoutElement.expanded.Value = false;
                }
            }

            /// <summary>
            /// Credits any reward amount raised through the manager's OnReward event. The
            /// reward-opportunity branch below raises that event, so the payout reaches Currency
            /// only while this panel is subscribed.
            /// </summary>
            private void OnReward(double amount)
            {
                gameManager.Currency += amount;
            }

            #region Offers
            /// <summary>
            /// Shows the countdown and points it at the opportunity manager's end time for the
            /// active multiplier.
            /// </summary>
            private void ShowMultiplierTimer()
            {
                PanelData.multiplierTimerLayoutElement.expanded.Value = true;
                PanelData.multiplierTimer.EndTime = OpportunityManager.MultiplierEndTime;
            }

            /// <summary>
            /// Fills the offer card with the multiplier value and how long it would last.
            /// </summary>
            private void ShowMultiplierOffer(MetaDataStorageIdleOpportunity opportunity)
            {
                PanelData.multiplierAdvertLayoutElement.expanded.Value = true;
                PanelData.multiplierAdvertRewardText.SetNumber(opportunity.multiplier);
                PanelData.multiplierAdvertDuration.Duration = opportunity.duration;
            }

            /// <summary>
            /// Resets the bar to empty before showing the card, and sets the selector to the
            /// boost's type so the card shows the matching variant.
            /// </summary>
            private void ShowBoostOffer(MetaDataStorageIdleBoostOpportunity boostOpportunity)
            {
                PanelData.boostProgress.Progress = 0.0f;
                PanelData.boostAdvertLayoutElement.expanded.Value = true;
                PanelData.boostAdvertSelector.CurrentState = boostOpportunity.type;
            }

            /// <summary>
            /// CanShowRewardOpportunity is virtual and true by default, so a derived game can
            /// suppress this offer without changing the opportunity manager.
            /// </summary>
            private void ShowRewardOffer(MetaDataStorageIdleRewardOpportunity rewardOpportunity)
            {
                if (gameManager.CanShowRewardOpportunity)
                {
                    PanelData.bounceAdvertSelector.CurrentBooleanState = true;
                }
            }

            /// <summary>
            /// Dispatches on the runtime type of the opportunity. For a reward opportunity the
            /// payout is multiplier × Volume × ProductValue: for example 5 × 2 × 10 = 100 currency,
            /// credited through OnReward.
            /// </summary>
            private void OnOpportunityOfferActivated(MetaDataStorageIdleOpportunity opportunity)
            {
                if (opportunity is MetaDataStorageIdleMultiplierOpportunity)
                {
                    ShowMultiplierTimer();
                }
                else if (opportunity is MetaDataStorageIdleBoostOpportunity)
                {
                    // Resets the stored progress value directly when the boost starts, so
                    // OnOpportunityProgress fills the bar from zero.
                    PanelData.boostProgress.progressValue.Value = 0.0f;
                }
                else if (opportunity is MetaDataStorageIdleRewardOpportunity)
                {
                    gameManager.OnReward?.Invoke(opportunity.multiplier * gameManager.Volume * gameManager.ProductValue);
                }
            }

            /// <summary>
            /// Hides the matching offer card when an offer is withdrawn before it is accepted.
            /// </summary>
            private void OnOpportunityOfferRevoked(MetaDataStorageIdleOpportunity opportunity)
            {
                if (opportunity is MetaDataStorageIdleMultiplierOpportunity)
                {
                    PanelData.multiplierAdvertLayoutElement.expanded.Value = false;
                }
                else if (opportunity is MetaDataStorageIdleBoostOpportunity)
                {
                    PanelData.boostAdvertLayoutElement.expanded.Value = false;
                }
                else if (opportunity is MetaDataStorageIdleRewardOpportunity)
                {
                    PanelData.bounceAdvertSelector.CurrentBooleanState = false;
                }
            }

            /// <summary>
            /// The casts below cannot fail, because each one follows the matching type check.
            /// </summary>
            private void OnOpportunityOffer(MetaDataStorageIdleOpportunity opportunity)
            {
                if (opportunity is MetaDataStorageIdleMultiplierOpportunity)
                {
                    ShowMultiplierOffer(opportunity);
                }
                else if (opportunity is MetaDataStorageIdleBoostOpportunity)
                {
                    ShowBoostOffer((MetaDataStorageIdleBoostOpportunity)opportunity);
                }
                else if (opportunity is MetaDataStorageIdleRewardOpportunity)
                {
                    ShowRewardOffer((MetaDataStorageIdleRewardOpportunity)opportunity);
                }
            }
            #endregion // Offers

            /// <summary>
            /// The button re-reads level, cost and affordability from the manager for the active
            /// world, not from the level argument.
            /// </summary>
            private void OnLevelChange(IdleUpgrade upgrade, int level)
            {
                if (upgradeButtonMap.TryGetValue(upgrade, out var button))
                {
                    button.Update(level);
                }
            }

            /// <summary>
            /// Counts from the value currently on screen to the new balance, so a change during an
            /// animation continues smoothly. Setting Start and then Forward restarts the count
            /// animation each time.
            /// </summary>
            private void OnCurrencyChange(double previousCurrency, double currency)
            {
                PanelData.currencyText.SetCountValues(PanelData.currencyText.RawCurrentValue, currency);
                PanelData.currencyText.animateCountDataStorage.AnimateState = UiDataStorageNodeAnimate.State.Start;
                PanelData.currencyText.animateCountDataStorage.AnimateState = UiDataStorageNodeAnimate.State.Forward;

                // Affordability depends on Currency, so each upgrade button is re-enabled or
                // disabled for the active world on every balance change.
                foreach (IdleUpgrade upgrade in upgradeButtonMap.Keys)
                {
                    upgradeButtonMap[upgrade].Enabled = gameManager.CanUpgrade(upgrade, ActiveWorld);
                }

                foreach (OrnamentButton button in ornamentButtonMap.Values)
                {
                    button.Update();
                }
            }

            /// <summary>
            /// Shows the offline-earnings popup. The local functions capture this reward and are
            /// subscribed as button handlers. CloseOfflineReward removes all of them, so the popup
            /// can safely be opened again on the next resume.
            /// </summary>
            private void OnOnline(int duration, DeferredCurrencyChange reward)
            {
                void CloseOfflineReward()
                {
                    PanelData.offlineReward.multiplierButton.pressedAction -= OnCollectOfflineRewardAdvert;
                    PanelData.offlineReward.collectButton.pressedAction -= OnCollectOfflineReward;
                    PanelData.menuStateSelector.CurrentState = MenuState.None;
                    gameManager.OnVideoRewardAvailable -= OnOfflineAdvertAvailable;
                }
                // Releases the reward at once; only the popup closing waits for the effect.
                void OnCollectOfflineReward()
                {
                    DisplayEffect(PanelData.offlineReward.collectEffect, PanelData.offlineReward.collectEffectDelay, CloseOfflineReward);
                    reward.Release();
                }
                // The popup closes whether or not the advert succeeds. If the advert never
                // completes, this reward is not released here, and its amount stays in the saved
                // DeferredCurrency until ApplyDeferredCurrency credits it on the next SetupScene.
                void OnCollectOfflineRewardAdvert()
                {
                    gameManager.OfflineRewardAdvert(reward, OnOnlineAdvert);
                    CloseOfflineReward();
                }
                // Keeps the multiplier button in step with video-reward availability while the
                // popup is open. The flag argument is not used.
                void OnOfflineAdvertAvailable(bool available)
                {
                    PanelData.offlineReward.multiplierButton.pressEnabled.Value = gameManager.CanShowVideoReward;
                }

                PanelData.menuStateSelector.CurrentState = MenuState.OfflineRewards1;
                PanelData.offlineReward.rewardText.SetNumber(reward.LinkedAmount);
                PanelData.offlineReward.multiplierButton.pressedAction += OnCollectOfflineRewardAdvert;
                PanelData.offlineReward.collectButton.pressedAction += OnCollectOfflineReward;
                PanelData.offlineReward.multiplierButton.pressEnabled.Value = gameManager.CanShowVideoReward;
                gameManager.OnVideoRewardAvailable += OnOfflineAdvertAvailable;
            }

            /// <summary>
            /// Receives the advert bonus, which is linked to the original offline reward.
            /// LinkedAmount therefore shows the total: with 100 earned and a bonus of 200 the popup
            /// shows 300, and Release pays both.
            /// </summary>
            private void OnOnlineAdvert(DeferredCurrencyChange reward)
            {
                // Unsubscribes itself first, so the shared collect button no longer releases this
                // reward on later presses.
                void OnCollect()
                {
                    PanelData.offlineReward.collectButton.pressedAction -= OnCollect;
                    DisplayEffect(PanelData.offlineReward.collectEffect, PanelData.offlineReward.collectEffectDelay, () =>
                    {
                        PanelData.menuStateSelector.CurrentState = MenuState.None;
                    });
                    reward.Release();
                }

                PanelData.menuStateSelector.CurrentState = MenuState.OfflineRewards2;
                PanelData.offlineReward.rewardText.SetNumber(reward.LinkedAmount);
                PanelData.offlineReward.collectButton.pressedAction += OnCollect;
            }

            /// <summary>
            /// After a world switch, each upgrade button reloads the level, cost and affordability
            /// stored for the new world.
            /// </summary>
            private void UpdateButtons()
            {
                foreach (Button<IdleUpgrade> button in upgradeButtonMap.Values)
                {
                    ((IdleUpgradeButton)button).Update(gameManager.GetUpgradeLevel(button.Upgrade, ActiveWorld));
                }

                UpdateUnlockableButtons();
            }

            /// <summary>
            /// Ornament visibility depends on the active world, and ornament and world unlock
            /// states depend on Level, so both kinds are redrawn together.
            /// </summary>
            private void UpdateUnlockableButtons()
            {
                foreach (OrnamentButton button in ornamentButtonMap.Values)
                {
                    button.Update();
                }
                foreach (WorldButton button in worldButtonList)
                {
                    button.Update();
                }
            }

            /// <summary>
            /// A new level can move ornaments and worlds from locked to unlockable, so they are
            /// redrawn along with the level indicator.
            /// </summary>
            private void OnLevelUp(int level)
            {
                UpdateLevelUp();
                UpdateUnlockableButtons();
            }

            /// <summary>
            /// UpdateButtons also redraws ornaments, which hides those belonging to the world just
            /// left and shows the new world's ones.
            /// </summary>
            private void OnWorldChange(int previousWorld, int world)
            {
                UpdateButtons();
            }

            /// <summary>
            /// All world buttons are redrawn, not only the unlocked one, so each keeps its correct
            /// selectable state.
            /// </summary>
            private void OnUnlockWorld(int world)
            {
                foreach (WorldButton button in worldButtonList)
                {
                    button.Update();
                }
            }

            /// <summary>
            /// The lookup is by value on (id, world). Events for ornaments that have no button are
            /// ignored.
            /// </summary>
            private void OnOrnamentLevelChange(Tuple<string, int> ornament, int level)
            {
                if (ornamentButtonMap.TryGetValue(ornament, out OrnamentButton button))
                {
                    button.Update();
                }
            }

            private void OnUnlockOrnament(Tuple<string, int> ornament)
            {
                if (ornamentButtonMap.TryGetValue(ornament, out OrnamentButton button))
                {
                    button.Update();
                }
            }

            #region Buttons
            /// <summary>
            /// Wraps one cloned list cell and looks up its child nodes using the node references
            /// held in the panel data. PressEffect is optional: it is hooked to the press only when
            /// the cell contains one.
            /// </summary>
            private abstract class Button
            {
                public readonly MainMenuPanel Panel;
                public readonly UiDataStorageNodeCell Cell;

                public readonly UiDataStorageNodeButton UiButton;
                public readonly UiDataStorageNodeText Title;
                public readonly UiDataStorageNodeText Subtitle;
                public readonly UiDataStorageNodeNumberText Level;
                public readonly UiDataStorageNodeNumberText Cost;
                public readonly UiDataStorageNodeSelectorIdleUnlock Selector;
                public readonly UiDataStorageNodeNumberText UnlockLevel;
                public readonly UiDataStorageNodeEnable Enable;
                public readonly UiDataStorageNodeParticlePrefab PressEffect;

                public Button(MainMenuPanel panel, UiDataStorageNodeCell cell)
                {
                    UiDataPanelIdleMainMenu panelData = panel.PanelData;
                    Panel = panel;
                    Cell = cell;
                    UiButton = cell.FindNode<UiDataStorageNodeButton>(panelData.menuButton);

                    Title = cell.FindNode<UiDataStorageNodeText>(panelData.menuButtonTitle);
                    Subtitle = cell.FindNode<UiDataStorageNodeText>(panelData.menuButtonSubtitle);
                    Level = cell.FindNode<UiDataStorageNodeNumberText>(panelData.menuButtonLevel);
                    Cost = cell.FindNode<UiDataStorageNodeNumberText>(panelData.menuButtonCost);
                    Selector = cell.FindNode<UiDataStorageNodeSelectorIdleUnlock>(panelData.menuButtonSelector);
                    UnlockLevel = cell.FindNode<UiDataStorageNodeNumberText>(panelData.menuButtonUnlockLevel);
                    Enable = cell.FindNode<UiDataStorageNodeEnable>(panelData.menuButtonEnable);
                    PressEffect = cell.FindNode<UiDataStorageNodeParticlePrefab>(panelData.menuButtonPressEffect);

                    if (PressEffect != null)
                    {
                        UiButton.pressedAction += PressEffect.Trigger;
                    }
                }

                /// <summary>
                /// Goes through the owning panel, so buttons always use the manager and world
                /// current at the time of the call.
                /// </summary>
                protected IdleTemplateGameManager GameManager
                {
                    get { return Panel.gameManager; }
                }

                public int ActiveWorld
                {
                    get { return Panel.ActiveWorld; }
                }

                /// <summary>
                /// These write-only properties push values into UI nodes; they cannot be read back.
                /// </summary>
                public string SubtitleString { set { Subtitle.text.Value = value; } }

                public void ClearSubtitleString()
                {
                    Subtitle.text.Unset();
                }

                public double CurrentLevel { set { Level.SetNumber(value); } }

                public double UpgradeCost { set { Cost.SetNumber(value); } }

                /// <summary>
                /// Sets the cost text's bypassFormatting flag. Update sets it to true only when the
                /// saved level equals the maximum level.
                /// </summary>
                public bool Maximum { set { Cost.bypassFormatting = value; } }

                /// <summary>
                /// Visible shows or hides the whole cell, while Enabled only controls whether it
                /// can be pressed.
                /// </summary>
                public bool Visible { set { Enable.enabledSelf.Value = value; } }

                public bool Enabled { set { UiButton.pressEnabled.Value = value; } }
            }

            /// <summary>
            /// Adds the key the button stands for: an IdleUpgrade, an (id, world) tuple or a world
            /// index.
            /// </summary>
            private abstract class Button<TUpgrade> : Button
            {
                public readonly TUpgrade Upgrade;

                public Button(MainMenuPanel panel, TUpgrade upgrade, UiDataStorageNodeCell cell) : base(panel, cell)
                {
                    Upgrade = upgrade;
                }
            }

            private class IdleUpgradeButton : Button<IdleUpgrade>
            {
                public IdleUpgradeButton(MainMenuPanel panel, IdleUpgrade upgrade, UiDataStorageNodeCell cell) : base(panel, upgrade, cell)
                {
                }

                /// <summary>
                /// The subtitle is set only when a localised prefix exists for this upgrade,
                /// otherwise it is cleared. The level shown is the metadata display value for the
                /// current row, not the raw index. For a table with 5 rows, Maximum becomes true
                /// when the saved level reaches 4.
                /// </summary>
                public void Update(int level)
                {
                    if (GameManager.GetUpgradeSubtitle(Upgrade, out string subtitle))
                    {
                        SubtitleString = subtitle;
                    }
                    else
                    {
                        ClearSubtitleString();
                    }
                    CurrentLevel = GameManager.GetUpgradeLevelDisplay(Upgrade, ActiveWorld);
                    UpgradeCost = GameManager.GetUpgradeCost(Upgrade, ActiveWorld);
                    Maximum = GameManager.GetUpgradeLevel(Upgrade, ActiveWorld) == GameManager.GetMaximumUpgradeLevel(Upgrade);
                    Enabled = GameManager.CanUpgrade(Upgrade, ActiveWorld);
                }
            }

            /// <summary>
            /// Ornaments exist per world, so the key pairs the ornament id with the world it
            /// belongs to.
            /// </summary>
            private class OrnamentButton : Button<Tuple<string, int>>
            {
                public OrnamentButton(MainMenuPanel panel, Tuple<string, int> upgrade, UiDataStorageNodeCell cell) : base(panel, upgrade, cell)
                {
                }

                public string Id
                {
                    get { return Upgrade.Item1; }
                }

                public int World
                {
                    get { return Upgrade.Item2; }
                }

                /// <summary>
                /// Ornaments of other worlds are only hidden, without further updates. The level is
                /// shown from 1. Unlocked ornaments show cost and upgrade state. Locked ones show
                /// unlockLevel + 1, to match the 1-based level display, and become pressable once
                /// Level reaches unlockLevel.
                /// </summary>
                public void Update()
                {
                    bool visible = World == ActiveWorld;
                    Visible = visible;
                    if (visible == true)
                    {
                        CurrentLevel = GameManager.GetOrnamentLevel(Id, World) + 1;
                        if (GameManager.GetOrnamentUnlocked(Id, World) == true)
                        {
                            UpgradeCost = GameManager.GetOrnamentUpgradeCost(Id, World);
                            Maximum = GameManager.GetOrnamentLevel(Id, ActiveWorld) == GameManager.GetMaximumOrnamentUpgradeLevel(Id, World);
                            Enabled = GameManager.CanUpgradeOrnament(Id, World);
                            Selector.CurrentState = UiDataStorageNodeSelectorIdleUnlock.State.Unlocked;
                        }
                        else
                        {
                            Enabled = GameManager.CanUnlockOrnament(Id, World);
                            UnlockLevel.SetNumber(GameManager.GetOrnamentUnlockLevel(Id, World) + 1);
                            Selector.CurrentState = (GameManager.CanUnlockOrnament(Id, World) ? UiDataStorageNodeSelectorIdleUnlock.State.UnlockedLevel : UiDataStorageNodeSelectorIdleUnlock.State.LockedLevel);
                        }
                    }
                }
            }

            /// <summary>
            /// Unlocked worlds can be pressed only when they are not the current world. Locked
            /// worlds show their required level and whether it has been reached.
            /// </summary>
            private class WorldButton : Button<int>
            {
                public WorldButton(MainMenuPanel panel, int upgrade, UiDataStorageNodeCell cell) : base(panel, upgrade, cell)
                {
                }

                public int World
                {
                    get { return Upgrade; }
                }

                public void Update()
                {
                    if (GameManager.GetWorldUnlocked(World) == true)
                    {
                        Selector.CurrentState = UiDataStorageNodeSelectorIdleUnlock.State.Unlocked;
                        UiButton.pressEnabled.Value = ActiveWorld != World;
                    }
                    else
                    {
                        UnlockLevel.SetNumber(GameManager.GetWorldUnlockLevel(World) + 1);
                        Selector.CurrentState = (GameManager.CanUnlockWorld(World) ? UiDataStorageNodeSelectorIdleUnlock.State.UnlockedLevel : UiDataStorageNodeSelectorIdleUnlock.State.LockedLevel);
                    }
                }
            }

            /// <summary>
            /// Upgrade throws if the cost exceeds Currency. The button's Enabled state, from
            /// CanUpgrade, is what stops presses it cannot afford.
            /// </summary>
            private void ButtonPressed(UiDataStorageNodeButton uiButton, Button<IdleUpgrade> button)
            {
                gameManager.Upgrade(button.Upgrade, ActiveWorld);
            }

            /// <summary>
            /// Pressing an unlocked world switches to it and closes the menu. Pressing a locked one
            /// unlocks it, and the world then needs another press to be selected.
            /// </summary>
            private void ButtonPressed(UiDataStorageNodeButton uiButton, WorldButton button)
            {
                int world = button.World;
                if (gameManager.GetWorldUnlocked(world) == true)
                {
                    gameManager.SelectWorld(world);
                    PanelData.menuStateSelector.CurrentState = MenuState.None;
                }
                else
                {
                    gameManager.UnlockWorld(world);
                }
            }

            /// <summary>
            /// For an unlocked ornament, the upgrade is held back until the menu selector reports
            /// its state transition finished. The menu is closed after the effect delay, the
            /// completion handler applies the upgrade once, and then the handler removes itself. A
            /// locked ornament is unlocked at once, at no cost.
            /// </summary>
            private void ButtonPressed(UiDataStorageNodeButton uiButton, OrnamentButton button)
            {
                string id = button.Upgrade.Item1;

                void OnStateComplete(string state)
                {
                    gameManager.UpgradeOrnament(id, ActiveWorld);
                    PanelData.menuStateSelector.stateCompleteAction -= OnStateComplete;
                }

                if (gameManager.GetOrnamentUnlocked(id, ActiveWorld) == true)
                {
                    PanelData.menuStateSelector.stateCompleteAction += OnStateComplete;
                    DelayedActionBlocked(PanelData.ornamentUpgradeEffectDelay.AssignedValue, () => PanelData.menuStateSelector.CurrentState = MenuState.None);
                }
                else
                {
                    gameManager.UnlockOrnament(id, ActiveWorld);
                }
            }

            /// <summary>
            /// The enum name is used both as the cloned cell's id and in the localisation key under
            /// "idle". The first Update draws the button before any event arrives.
            /// </summary>
            private void SetupIdleUpgradeButton(UiDataStorageNodeList list, IdleUpgrade upgrade)
            {
                IdleUpgradeButton button = SetupButton<IdleUpgradeButton, IdleUpgrade>(list, upgrade, upgrade.ToString(), PanelData.GetUpgradeSprite(upgrade) as UiDataStorageNodeSpriteValue);
                button.Title.text.Value = LocalisationHelper.FormatLocalisationKey("idle", upgrade.ToString());

                upgradeButtonMap.Add(upgrade, button);
                button.UiButton.pressedAction += () => ButtonPressed(button.UiButton, button);

                button.Update(gameManager.GetUpgradeLevel(upgrade, ActiveWorld));
            }

            private void SetupOrnamentButton(UiDataStorageNodeList list, Tuple<string, int> ornament)
            {
                string id = ornament.Item1;
                int world = ornament.Item2;
                // The cell id is the ornament id alone, so ornaments with the same id in different
                // worlds get cells with the same id.
                OrnamentButton button = SetupButton<OrnamentButton, Tuple<string, int>>(list, ornament, id, PanelData.GetOrnamentSprite(id) as UiDataStorageNodeSpriteValue);
                button.Title.text.Value = LocalisationHelper.FormatLocalisationKey("ornaments", id);

                // Builds the key with GetOrnamentTuple, so it matches by value the tuples used in
                // events and lookups. A repeated (id, world) would make Add throw.
                ornamentButtonMap.Add(gameManager.GetOrnamentTuple(id, world), button);
                button.UiButton.pressedAction += () => ButtonPressed(button.UiButton, button);

                button.Update();
            }

            /// <summary>
            /// The title key uses a 1-based world number: world 0 looks up "world_1".
            /// </summary>
            private WorldButton SetupWorldButton(UiDataStorageNodeList list, int world)
            {
                WorldButton button = SetupButton<WorldButton, int>(list, world, world.ToString(), PanelData.GetWorldSprite(world) as UiDataStorageNodeSpriteValue);
                button.Title.text.Value = LocalisationHelper.FormatLocalisationKey("worlds", "world_" + (world + 1));

                button.UiButton.pressedAction += () => ButtonPressed(button.UiButton, button);

                button.Update();

                return button;
            }

            /// <summary>
            /// Clones a list element and builds TButton by reflection. Activator.CreateInstance
            /// needs a public constructor taking (panel, upgrade, cell), which each concrete button
            /// type declares. The icon is replaced only when the sprite node exists and has a value
            /// assigned.
            /// </summary>
            private TButton SetupButton<TButton, TUpgrade>(UiDataStorageNodeList list, TUpgrade upgrade, string id, UiDataStorageNodeSpriteValue sprite) where TButton : Button<TUpgrade>
            {
                UiDataStorageNodeCell cell = Manager.CloneListElement<UiDataStorageNodeCell>(this, list, id);
                UiDataStorageNodeImage image = cell.FindNode<UiDataStorageNodeImage>(PanelData.menuButtonIcon);
                TButton button = (TButton)Activator.CreateInstance(typeof(TButton), this, upgrade, cell);

                if (sprite != null && sprite.Assigned)
                {
                    image.sprite.Value = sprite.AssignedValue;
                }

                return button;
            }
            #endregion // Buttons
        }
        #endregion // Panels

        #region Constants
        /// <summary>
        /// States of menuStateSelector. None closes every menu and popup, and the numbered pairs
        /// are the first and second screens of the offline and level-up reward flows.
        /// </summary>
        public enum MenuState
        {
            None = 0,
            SideMenu1 = 1,
            SideMenu2 = 2,
            Settings = 3,
            OfflineRewards1 = 4,
            OfflineRewards2 = 5,
            LevelUp1 = 6,
            LevelUp2 = 7,
            Ornaments = 8,
            Worlds = 9,
        }

        /// <summary>
        /// Powers of two, so the layout values can be combined as flags.
        /// </summary>
        [Flags]
        public enum MenuLayout
        {
            SideMenu1 = 1,
            SideMenu2 = 2,
            Ornaments = 4,
            Worlds = 8,
        }

        /// <summary>
        /// Saved keys are built as prefix + "_" + name, for example "IdleGameManager_Currency".
        /// </summary>
        protected const string GameManagerKeyPrefix = "IdleGameManager";
        private const string CurrencyKey = "Currency";
        private const string DeferredCurrencyKey = "DeferredCurrency";
        private const string OfflineTimeKey = "OfflineTime";
        private const string XpKey = "XP";
        private const string LevelKey = "Level";
        private const string HapticEnabledKey = "Haptic";
        private const string SoundEnabledKey = "SoundEnabled";
        private const string OrnamentUnlockedKey = "OrnamentUnlocked";
        private const string WorldUnlockedKey = "WorldUnlocked";
        #endregion // Constants

        #region Event
        public event Action<double, double> OnCurrencyChange;
        public event Action<IdleUpgrade, int> OnLevelChange;
        public event Action<int, int> OnWorldChange;
        public event Action<Tuple<string, int>, int> OnOrnamentLevelChange;
        /// <summary>
        /// Arguments are the product count, the value of a single product after multipliers, and
        /// the caller's reference object.
        /// </summary>
        public event Action<int, double, object> OnProcessProduct;
        public event Action<MetaDataStorageIdleBoostOpportunity.Type> OnBoost;
        public event Action<MetaDataStorageIdleBoostOpportunity.Type> OnBoostEnded;
        public event Action<double> OnSpeedBoost;
        public event Action OnSpeedBoostEnded;
        public event Action<int> OnLevelUp;
        public event Action<Tuple<string, int>> OnUnlockOrnament;
        public event Action<int> OnUnlockWorld;
        /// <summary>
        /// Arguments are the offline duration in seconds and the pending reward, which stays unpaid
        /// until someone releases it.
        /// </summary>
        public event Action<int, DeferredCurrencyChange> OnOnline;
        public event Action<double> OnReward;
        #endregion // Event

        #region Public Properties
        /// <summary>
        /// Index of the active world. It is not saved, so it starts at 0 on each run until
        /// SelectWorld changes it.
        /// </summary>
        public int World { get; private set; }

        protected override string GameManagerKey
        {
            get { return GameManagerKeyPrefix; }
        }

        /// <summary>
        /// Hides the base property and casts it. The initialiser must be an
        /// IdleTemplateInitialiser, or the cast throws.
        /// </summary>
        public new IdleTemplateInitialiser Initialiser
        {
            get { return (IdleTemplateInitialiser)base.Initialiser; }
        }

        public MetaDataStorage MetaDataStorage
        {
            get { return Initialiser.MetaDataStorage; }
        }

        public IdleTemplateOpportunityManager OpportunityManager { get; private set; }

        /// <summary>
        /// Looked up from metadata storage on every access; it is not cached.
        /// </summary>
        public MetaDataStorageIdleGlobals Globals
        {
            get { return MetaDataStorage.GetSingleDataStorage<MetaDataStorageIdleGlobals>(); }
        }
        #endregion // Public Properties

        #region Helpers
        private double StartingCurrency
        {
            get { return Globals.initialCurrency; }
        }
        #endregion // Helpers

        #region Save / Load
        /// <summary>
        /// PlayerPrefs has no double type, so the value is stored as a string. "G17" keeps enough
        /// digits for the double to parse back to the same value.
        /// </summary>
        public void SaveDouble(string key, double value)
        {
            PlayerPrefs.SetString(key, value.ToString("G17"));
        }

        /// <summary>
        /// A missing key returns the default, passed through its own string form. An unparseable
        /// string is overwritten with the default. A stored NaN or infinity loads as 0, not as the
        /// default.
        /// </summary>
        public double LoadDouble(string key, double defaultValue)
        {
            if (Double.TryParse(PlayerPrefs.GetString(key, defaultValue.ToString("G17")), out double loadedValue))
            {
                if (Double.IsNaN(loadedValue) || Double.IsInfinity(loadedValue))
                {
                    loadedValue = 0.0;
                }
                return loadedValue;
            }
            else
            {
                SaveDouble(key, defaultValue);
                return defaultValue;
            }
        }
        #endregion // Save / Load

        #region Game Manager
        #region Currency
        /// <summary>
        /// Lazily loaded caches: null means the saved value has not been read yet.
        /// </summary>
        private double? currency;
        private double? deferredCurrency;

        /// <summary>
        /// Credits amounts left pending by rewards that were never released, such as an offline
        /// reward whose advert did not finish. For example, deferred 250 and currency 1000 become
        /// 1250 and 0.
        /// </summary>
        private void ApplyDeferredCurrency()
        {
            Currency += DeferredCurrency;
            DeferredCurrency = 0.0;
        }

        /// <summary>
        /// Loaded on first read with 0 as the default. The setter writes PlayerPrefs only when the
        /// value actually changes.
        /// </summary>
        public double DeferredCurrency
        {
            get
            {
                if (deferredCurrency == null)
                {
                    deferredCurrency = LoadDouble(GameManagerDeferredCurrencyKey, 0.0);
                }
                return deferredCurrency.Value;
            }
            protected set
            {
                if (deferredCurrency == null || deferredCurrency.Value != value)
                {
                    deferredCurrency = value;
                    SaveDouble(GameManagerDeferredCurrencyKey, value);
                }
            }
        }

        /// <summary>
        /// First read loads the saved balance, defaulting to Globals.initialCurrency for a new
        /// player. The setter saves and raises OnCurrencyChange(previous, new) only when the value
        /// differs. If nothing was loaded yet, previous is reported as the new value.
        /// </summary>
        public double Currency
        {
            get
            {
                if (currency == null)
                {
                    currency = LoadDouble(GameManagerCurrencyKey, StartingCurrency);
                }
                return currency.Value;
            }
            set
            {
                if (currency == null || currency.Value != value)
                {
                    double previousCurrency = currency == null ? value : currency.Value;
                    currency = value;
                    SaveDouble(GameManagerCurrencyKey, value);
                    OnCurrencyChange?.Invoke(previousCurrency, value);
                }
            }
        }
        #endregion // Currency

        #region Private
        private const string GameManagerCurrencyKey = GameManagerKeyPrefix + "_" + CurrencyKey;
        private const string GameManagerDeferredCurrencyKey = GameManagerKeyPrefix + "_" + DeferredCurrencyKey;
        private const string GameManagerOfflineTimeKey = GameManagerKeyPrefix + "_" + OfflineTimeKey;
        private const string GameManagerXpKey = GameManagerKeyPrefix + "_" + XpKey;
        private const string GameManagerLevelKey = GameManagerKeyPrefix + "_" + LevelKey;
        private const string GameManagerHapticKey = GameManagerKeyPrefix + "_" + HapticEnabledKey;
        private const string GameManagerSoundEnabledKey = GameManagerKeyPrefix + "_" + SoundEnabledKey;
        private const string GameManagerOrnamentUnlockedKey = GameManagerKeyPrefix + "_" + OrnamentUnlockedKey;
        private const string GameManagerWorldUnlockedKey = GameManagerKeyPrefix + "_" + WorldUnlockedKey;

        /// <summary>
        /// Seconds value saved on pause. With no saved value it defaults to the current
        /// EpochSeconds, so a first launch computes an offline duration of 0 and pays nothing.
        /// </summary>
        private int OfflineTime
        {
            get { return PlayerPrefs.GetInt(GameManagerOfflineTimeKey, EpochSeconds); }
            set { PlayerPrefs.SetInt(GameManagerOfflineTimeKey, value); }
        }

        /// <summary>
        /// Progress toward the next level. ProcessProduct caps it at the current level's threshold,
        /// and LevelUp sets it back to 0.
        /// </summary>
        public int Xp
        {
            get { return PlayerPrefs.GetInt(GameManagerXpKey, 0); }
            set { PlayerPrefs.SetInt(GameManagerXpKey, value); }
        }

        /// <summary>
        /// 0-based saved level. It is also the row index into the level-up table, and the UI shows
        /// it plus 1.
        /// </summary>
        public int Level
        {
            get { return PlayerPrefs.GetInt(GameManagerLevelKey, 0); }
            set { PlayerPrefs.SetInt(GameManagerLevelKey, value); }
        }

        public float CycleTime
        {
            get { return Globals.cycleTime; }
        }

        /// <summary>
        /// Indexed by the Product upgrade level in the current world. A saved level outside the
        /// product table would throw ArgumentOutOfRangeException.
        /// </summary>
        public double ProductValue
        {
            get { return productValueList[GetUpgradeLevel(IdleUpgrade.Product, World)]; }
        }
        #endregion // Private
        #endregion // Game Manager

        #region Init
        /// <summary>
        /// The opportunity manager must exist before any getter that multiplies by it, and before
        /// the panel subscribes to it in Setup.
        /// </summary>
        protected override void OnRegister()
        {
            base.OnRegister();

            OpportunityManager = Initialiser.AcquireManager<IdleTemplateOpportunityManager>();
            OpportunityManager.OnOfferActivated += OnOpportunityOfferActivated;
            OpportunityManager.OnComplete += OnOpportunityOfferComplete;
        }

        protected override void OnInitialise()
        {
            base.OnInitialise();

            // World 0 is marked unlocked on every start, so a new player always has a world to
            // play in.
            PlayerPrefs.SetInt(GetWorldUnlockedKey(0), 1);

            // Must run before any cost, rate, capacity, product or level-up lookup, because those
            // getters index the maps built here.
            SetupData();

            // Assigning each setting to itself re-applies the saved value to AudioListener and
            // HapticFeedback at start-up. For haptics the value is unchanged, so nothing is saved
            // and no vibration plays.
            SoundEnabled = SoundEnabled;
            HapticEnabled = HapticEnabled;
        }

        /// <summary>
        /// Banner requests are refused here; all other advert types are allowed.
        /// </summary>
        protected override bool AllowRequestAdvert(AdType adType)
        {
            return adType != AdType.Banner;
        }

        protected override void OnShutdown()
        {
            OpportunityManager.OnOfferActivated -= OnOpportunityOfferActivated;
            base.OnShutdown();
        }
        #endregion // Init

        #region Analytics
        /// <summary>
        /// The amount is narrowed to float for the analytics call, so very large balances lose
        /// precision in the logs only.
        /// </summary>
        private void LogCurrencySource(string type, string id, double amount)
        {
            AnalyticsManager.LogResourceEvent(TemplateAnalyticsManager.Flow.Source, type, id, (float)amount, CurrencyKey);
        }

        /// <summary>
        /// Flushes pending product income first, so earnings are logged before the spend that
        /// follows them.
        /// </summary>
        private void LogCurrencySink(string type, string id, double cost)
        {
            LogAccumulatedProduct();
            AnalyticsManager.LogResourceEvent(TemplateAnalyticsManager.Flow.Sink, type, id, (float)cost, CurrencyKey);
        }

        /// <summary>
        /// Product income is batched into one source event instead of one per product. The batch is
        /// flushed before each sink and on pause.
        /// </summary>
        private void AccumulateProduct(int count, double amount)
        {
            accumulatedProduct += count;
            accumulatedCurrency += amount;
        }

        /// <summary>
        /// Logs the batch with the product count as its id, then clears the totals. It does nothing
        /// when no product was made since the last flush.
        /// </summary>
        private void LogAccumulatedProduct()
        {
            if (accumulatedProduct > 0)
            {
                LogCurrencySource("Product", accumulatedProduct.ToString(), accumulatedCurrency);
                accumulatedProduct = 0;
                accumulatedCurrency = 0.0;
            }
        }
        #endregion // Analytics

        #region Opportunity
        /// <summary>
        /// Turns boost activations into game events. A speed boost also raises OnSpeedBoost with
        /// its multiplier, so listeners can change the tempo without knowing about opportunities.
        /// </summary>
        private void OnOpportunityOfferActivated(MetaDataStorageIdleOpportunity opportunity)
        {
            MetaDataStorageIdleBoostOpportunity boostOpportunity = opportunity as MetaDataStorageIdleBoostOpportunity;
            if (boostOpportunity != null)
            {
                OnBoost?.Invoke(boostOpportunity.type);
                if (boostOpportunity.type == MetaDataStorageIdleBoostOpportunity.Type.Speed)
                {
                    OnSpeedBoost?.Invoke(boostOpportunity.multiplier);
                }
            }
        }

        /// <summary>
        /// The ending counterpart: OnBoostEnded for every boost, and OnSpeedBoostEnded as well for
        /// speed boosts.
        /// </summary>
        private void OnOpportunityOfferComplete(MetaDataStorageIdleOpportunity opportunity)
        {
            MetaDataStorageIdleBoostOpportunity boostOpportunity = opportunity as MetaDataStorageIdleBoostOpportunity;
            if (boostOpportunity != null)
            {
                OnBoostEnded?.Invoke(boostOpportunity.type);
                if (boostOpportunity.type == MetaDataStorageIdleBoostOpportunity.Type.Speed)
                {
                    OnSpeedBoostEnded?.Invoke();
                }

            }
        }
        #endregion // Opportunity

        #region Data
        /// <summary>
        /// Caches one (upgrade, level) tuple per pair, so repeated lookups reuse the same key
        /// object instead of allocating a new one each time.
        /// </summary>
        private Dictionary<IdleUpgrade, Dictionary<int, Tuple<IdleUpgrade, int>>> tupleMap;
        private Dictionary<Tuple<IdleUpgrade, int>, double> upgradeCostMap;
        private Dictionary<Tuple<IdleUpgrade, int>, double> upgradeLevelDisplayMap;
        /// <summary>
        /// Highest valid level per upgrade, equal to the number of metadata rows minus one.
        /// </summary>
        private Dictionary<IdleUpgrade, int> maximumUpgradeLevelMap;
        private Dictionary<Tuple<IdleUpgrade, int>, double> rateMap;
        private Dictionary<Tuple<IdleUpgrade, int>, int> capacityMap;
        /// <summary>
        /// Currency per product, indexed by the Product upgrade level.
        /// </summary>
        List<double> productValueList;
        private Dictionary<Tuple<string, int>, MetaDataStorageIdleOrnament> ornamentMap;
        private List<MetaDataStorageIdleWorld> cachedWorldList;
        private List<MetaDataStorageIdleLevelUp> cachedLevelUpList;

        /// <summary>
        /// Rebuilds every lookup map from metadata. In each upgrade table the row index is the
        /// level: row 0 describes level 0 and its cost to advance.
        /// </summary>
        private void SetupData()
        {
            tupleMap = new Dictionary<IdleUpgrade, Dictionary<int, Tuple<IdleUpgrade, int>>>();
            upgradeCostMap = new Dictionary<Tuple<IdleUpgrade, int>, double>();
            upgradeLevelDisplayMap = new Dictionary<Tuple<IdleUpgrade, int>, double>();
            maximumUpgradeLevelMap = new Dictionary<IdleUpgrade, int>();
            rateMap = new Dictionary<Tuple<IdleUpgrade, int>, double>();
            capacityMap = new Dictionary<Tuple<IdleUpgrade, int>, int>();

            AddUpgrade<MetaDataStorageIdleInputCapacity1>(IdleUpgrade.InputCapacity1);
            AddUpgrade<MetaDataStorageIdleInputCapacity2>(IdleUpgrade.InputCapacity2);
            AddUpgrade<MetaDataStorageIdleInputRate>(IdleUpgrade.InputRate);
            AddUpgrade<MetaDataStorageIdleOutputCapacity1>(IdleUpgrade.OutputCapacity1);
            AddUpgrade<MetaDataStorageIdleOutputCapacity2>(IdleUpgrade.OutputCapacity2);
            AddUpgrade<MetaDataStorageIdleOutputRate>(IdleUpgrade.OutputRate);
            AddUpgrade<MetaDataStorageIdleProcessingCapacity1>(IdleUpgrade.ProcessingCapacity1);
            AddUpgrade<MetaDataStorageIdleProcessingCapacity2>(IdleUpgrade.ProcessingCapacity2);
            AddUpgrade<MetaDataStorageIdleProcessingRate>(IdleUpgrade.ProcessingRate);
            AddUpgrade<MetaDataStorageIdleProduct>(IdleUpgrade.Product);

            SetupProductLevelData();
            SetupLevelUpData();
            SetupOrnaments();
        }

        /// <summary>
        /// Creates and stores the tuple the first time a pair is asked for, so it never returns
        /// null.
        /// </summary>
        private Tuple<IdleUpgrade, int> GetUpgradeTuple(IdleUpgrade idleUpgrade, int level)
        {
            Dictionary<int, Tuple<IdleUpgrade, int>> map;
            if (!tupleMap.TryGetValue(idleUpgrade, out map))
            {
                map = new Dictionary<int, Tuple<IdleUpgrade, int>>();
                tupleMap.Add(idleUpgrade, map);
            }

            Tuple<IdleUpgrade, int> tuple;
            if (!map.TryGetValue(level, out tuple))
            {
                tuple = new Tuple<IdleUpgrade, int>(idleUpgrade, level);
                map.Add(level, tuple);
            }

            return tuple;
        }

        /// <summary>
        /// Cached on first use. Its row index is the 0-based Level, and each row holds that level's
        /// XP threshold and reward.
        /// </summary>
        private List<MetaDataStorageIdleLevelUp> LevelUpList
        {
            get
            {
                if (cachedLevelUpList == null)
                {
                    cachedLevelUpList = MetaDataStorage.GetDataStorage<MetaDataStorageIdleLevelUp>();
                }
                return cachedLevelUpList;
            }
        }

        /// <summary>
        /// A new list is built on each access by mapping metadata rows to their upgrade type.
        /// </summary>
        protected List<IdleUpgrade> BottomButtonList
        {
            get { return MetaDataStorage.GetDataStorage<MetaDataStorageIdleBottomButton>().ConvertAll(item => item.type); }
        }

        protected List<IdleUpgrade> SideButton1List
        {
            get { return MetaDataStorage.GetDataStorage<MetaDataStorageIdleSideButton1>().ConvertAll(item => item.type); }
        }

        protected List<IdleUpgrade> SideButton2List
        {
            get { return MetaDataStorage.GetDataStorage<MetaDataStorageIdleSideButton2>().ConvertAll(item => item.type); }
        }

        /// <summary>
        /// Each access creates new tuples. They still match the map keys, because Tuple compares by
        /// value.
        /// </summary>
        protected List<Tuple<string, int>> OrnamentList
        {
            get { return MetaDataStorage.GetDataStorage<MetaDataStorageIdleOrnament>().ConvertAll(item => GetOrnamentTuple(item.id, item.world)); }
        }

        /// <summary>
        /// Cached on first use. WorldCount below reads storage directly instead of using this
        /// cache.
        /// </summary>
        protected List<MetaDataStorageIdleWorld> WorldList
        {
            get
            {
                if (cachedWorldList == null)
                {
                    cachedWorldList = MetaDataStorage.GetDataStorage<MetaDataStorageIdleWorld>();
                }
                return cachedWorldList;
            }
        }

        protected int WorldCount
        {
            get { return MetaDataStorage.GetDataStorage<MetaDataStorageIdleWorld>().Count; }
        }

        private Tuple<string, int> GetOrnamentTuple(string id, int world)
        {
            return new Tuple<string, int>(id, world);
        }

        /// <summary>
        /// Dictionary.Add throws if two ornament rows share the same id and world.
        /// </summary>
        private void SetupOrnaments()
        {
            ornamentMap = new Dictionary<Tuple<string, int>, MetaDataStorageIdleOrnament>();
            MetaDataStorage.GetDataStorage<MetaDataStorageIdleOrnament>().ForEach(ornament => ornamentMap.Add(GetOrnamentTuple(ornament.id, ornament.world), ornament));
        }

        /// <summary>
        /// The last row is the top level: 10 rows give a MaximumLevel of 9, shown as 10. No
        /// level-up is offered from that level.
        /// </summary>
        private void SetupLevelUpData()
        {
            MaximumLevel = LevelUpList.Count - 1;
        }

        private void SetupProductLevelData()
        {
            List<MetaDataStorageIdleProduct> productLevels = MetaDataStorage.GetDataStorage<MetaDataStorageIdleProduct>();
            productValueList = productLevels.ConvertAll(item => item.value);
        }

        /// <summary>
        /// Each row stores cost and display value. A rate multiplier is stored only when the row is
        /// a rate type, and a capacity amount only when it is a capacity type. The maximum level is
        /// the row count minus one, which is -1 for an empty table.
        /// </summary>
        private void AddUpgrade<TUpgrade>(IdleUpgrade idleUpgrade) where TUpgrade : MetaDataStorageIdleUpgrade
        {
            List<TUpgrade> upgradeList = MetaDataStorage.GetDataStorage<TUpgrade>();
            int count = upgradeList.Count;
            for (int index = 0; index < count; ++index)
            {
                TUpgrade item = upgradeList[index];
                Tuple<IdleUpgrade, int> tuple = GetUpgradeTuple(idleUpgrade, index);
                upgradeCostMap.Add(tuple, item.cost);
                upgradeLevelDisplayMap.Add(tuple, item.display);
                MetaDataStorageIdleRate rateItem = item as MetaDataStorageIdleRate;
                if (rateItem != null)
                {
                    rateMap[tuple] = rateItem.multiplier;
                }
                MetaDataStorageIdleCapacity capacityItem = item as MetaDataStorageIdleCapacity;
                if (capacityItem != null)
                {
                    capacityMap[tuple] = capacityItem.amount;
                }
            }
            maximumUpgradeLevelMap.Add(idleUpgrade, count - 1);
        }
        #endregion // Data

        #region Scene
        /// <summary>
        /// Adds the main-menu UI scene to the scene's asset loading, under the same parent handle.
        /// </summary>
        public override void OnLoadSceneAssets(AssetManager.IHandle parentHandle)
        {
            base.OnLoadSceneAssets(parentHandle);

            LoadMainMenu(parentHandle);
        }

        private void LoadMainMenu(AssetManager.IHandle parentHandle)
        {
            // Runs when the UI scene has loaded. The panel is stored and linked before any of its
            // handlers can fire.
            DefaultAsynchronousOperation<MainMenuPanel> loader = new DefaultAsynchronousOperation<MainMenuPanel>(panel =>
            {
                mainMenuPanel = panel;
                mainMenuPanel.Setup(this);
            });

            UiManager.Load("uiscene_idle", loader, parentHandle);
        }

        /// <summary>
        /// Registers for per-frame updates. It then credits pending deferred currency before Online
        /// creates new offline rewards, so the two are not confused.
        /// </summary>
        protected override void SetupScene(IScene scene)
        {
            base.SetupScene(scene);

            RegisterForUpdate(UpdateType.Update);
            ApplyDeferredCurrency();
            Online();
        }
        #endregion // Scene

        #region Online Offline
        /// <summary>
        /// On pause, batched income is logged and the time saved. On resume, Online pays for the
        /// time spent away.
        /// </summary>
        protected override void OnPause(bool paused)
        {
            base.OnPause(paused);

            if (paused == true)
            {
                LogAccumulatedProduct();
                OfflineTime = EpochSeconds;
            }
            else
            {
                Online();
            }
        }

        /// <summary>
        /// The time away is capped: 10000 seconds with a maximum of 7200 pays for 7200. Short
        /// absences are still credited and logged, but below minimumOfflineTime they are released
        /// at once, with no popup.
        /// </summary>
        private void Online()
        {
            int duration = Mathf.Min(EpochSeconds - OfflineTime, Globals.maximumOfflineTime);
            if (duration > 0)
            {
                DeferredCurrencyChange reward = UpdateOfflineEarnings(OfflineTime, duration);
                LogCurrencySource("Offline", duration.ToString(), reward.Amount);
                if (duration >= Globals.minimumOfflineTime)
                {
                    OnOnline?.Invoke(duration, reward);
                }
                else
                {
                    reward.Release();
                }
            }
        }

        /// <summary>
        /// Offline income assumes the current bottleneck volume for each cycle. For example, 600 s
        /// at a cycle time of 2 gives 300 cycles, and with Volume 4, ProductValue 5 and multiplier
        /// 1 that pays 6000. Virtual so a game can model offline income differently.
        /// </summary>
        protected virtual DeferredCurrencyChange UpdateOfflineEarnings(int offlineTime, int duration)
        {
            float cycles = duration / CycleTime;
            double earnings = Volume * cycles * ProductValue * OpportunityManager.GetOfflineProductMultiplier(offlineTime, duration);
            return new DeferredCurrencyChange(this, earnings);
        }

        /// <summary>
        /// Creating one adds its amount to the saved DeferredCurrency. Release moves that amount
        /// into Currency and zeroes it, so a second Release adds nothing. A linked change releases
        /// its chain too. Amounts never released are credited by ApplyDeferredCurrency on the next
        /// SetupScene.
        /// </summary>
        public class DeferredCurrencyChange
        {
            private readonly IdleTemplateGameManager Manager;
            private DeferredCurrencyChange Link;
            public double Amount { get; private set; }

            /// <summary>
            /// Sums this amount with every linked amount: a bonus of 200 linked to a reward of 100
            /// gives 300.
            /// </summary>
            public double LinkedAmount
            {
                get
                {
                    if (Link == null)
                    {
                        return Amount;
                    }
                    else
                    {
                        return Amount + Link.LinkedAmount;
                    }
                }
            }

            public DeferredCurrencyChange(IdleTemplateGameManager manager, double amount)
            {
                Manager = manager;
                Amount = amount;
                Manager.DeferredCurrency += Amount;
            }

            /// <summary>
            /// Creates a change linked to an existing one. It uses the same manager, so releasing
            /// this change also releases the earlier one.
            /// </summary>
            public DeferredCurrencyChange(DeferredCurrencyChange link, double amount)
            {
                Link = link;
                Manager = Link.Manager;
                Amount = amount;
                Manager.DeferredCurrency += Amount;
            }

            public void Release()
            {
                Manager.DeferredCurrency -= Amount;
                Manager.Currency += Amount;
                Amount = 0.0;
                if (Link != null)
                {
                    Link.Release();
                }
            }
        }

        private DeferredCurrencyChange LevelUp()
        {
            return LevelUp(LevelUpReward);
        }

        /// <summary>
        /// Multiplies the base reward before leveling up: a reward of 50 with a multiplier of 3
        /// gives 150. The extra is logged as a separate LevelUpBonus source.
        /// </summary>
        private DeferredCurrencyChange LevelUpMultiplied(double multiplier)
        {
            DeferredCurrencyChange reward = LevelUp(LevelUpReward * multiplier);
            LogCurrencySource("LevelUpBonus", multiplier.ToString(), reward.Amount);
            return reward;
        }

        /// <summary>
        /// Throws unless a level-up is available. The reward is created as deferred first, then
        /// Level rises and Xp resets. Analytics receive the new 1-based level, so going from 2 to 3
        /// logs "4", while OnLevelUp receives the 0-based 3.
        /// </summary>
        private DeferredCurrencyChange LevelUp(double levelUpReward)
        {
            if (LevelUpAvailable == false)
            {
                throw new InvalidOperationException("Level up is not available");
            }

            DeferredCurrencyChange reward = new DeferredCurrencyChange(this, levelUpReward);

            ++Level;
            Xp = 0;

            int level = Level + 1;
            LogCurrencySource("LevelUp", level.ToString(), reward.Amount);
            AnalyticsManager.LogLevelProgression(level);
            OnLevelUp?.Invoke(Level);

            return reward;
        }

        /// <summary>
        /// Both conditions must hold: the current row's XP threshold is reached, and this is not
        /// the last row.
        /// </summary>
        public bool LevelUpAvailable
        {
            get { return Level < MaximumLevel && Xp >= LevelUpList[Level].xp; }
        }

        private int LevelUpXp
        {
            get { return LevelUpList[Level].xp; }
        }

        /// <summary>
        /// InverseLerp clamps to 0..1, so 30 of 120 XP gives 0.25. A threshold of 0 gives 0.
        /// </summary>
        public float LevelUpProgress
        {
            get { return Mathf.InverseLerp(0, LevelUpXp, Xp); }
        }

        public double LevelUpReward
        {
            get { return LevelUpList[Level].reward; }
        }

        public double LevelUpAdvertMultiplier
        {
            get { return Globals.levelUpAdvertMultiplier; }
        }

        /// <summary>
        /// Every outcome calls onComplete exactly once. Completing the advert pays the multiplied
        /// reward. Cancel, error, or ShowVideoReward returning false pays the plain reward with
        /// success = false.
        /// </summary>
        private void LevelUpAdvert(Action<bool, DeferredCurrencyChange> onComplete)
        {
            if (LevelUpAvailable == false)
            {
                throw new InvalidOperationException("Level up is not available");
            }
            if (ShowVideoReward(AdvertServedReason.LevelUp, () => onComplete(true, LevelUpMultiplied(LevelUpAdvertMultiplier)), () => onComplete(false, LevelUp()), error => onComplete(false, LevelUp()), "level_up") == false)
            {
                onComplete(false, LevelUp());
            }
        }

        /// <summary>
        /// On completion, the bonus is the multiplied total minus the original. With 100 earned and
        /// a multiplier of 3 the bonus is 200, linked to the original so that releasing it pays
        /// 300. Cancel and failure have no handler here.
        /// </summary>
        private void OfflineRewardAdvert(DeferredCurrencyChange reward, Action<DeferredCurrencyChange> onSuccess)
        {
            ShowVideoReward(AdvertServedReason.Offline, () =>
            {
                double amount = reward.Amount;
                double multipliedAmount = amount * Globals.offlineAdvertMultiplier;
                DeferredCurrencyChange bonus = new DeferredCurrencyChange(reward, multipliedAmount - amount);
                LogCurrencySource("OfflineBonus", Globals.offlineAdvertMultiplier.ToString(), bonus.Amount);
                onSuccess?.Invoke(bonus);
            }, null, null, "offline_earnings");
        }
        #endregion // Online Offline

        #region Product

        private int accumulatedProduct;
        private double accumulatedCurrency;

        /// <summary>
        /// Each product is worth ProductValue × ProductMultiplier: 10 × 2 over 3 products adds 60.
        /// XP gained is count × XpMultiplier, then capped at the current threshold so no surplus
        /// carries into the next level.
        /// </summary>
        public void ProcessProduct(int count = 1, object reference = null)
        {
            double singleProductValue = ProductValue * OpportunityManager.ProductMultiplier;
            double productValue = singleProductValue * count;
            Currency += productValue;
            Xp += count * OpportunityManager.XpMultiplier;
            Xp = Mathf.Min(Xp, LevelUpXp);
            AccumulateProduct(count, productValue);
            OnProcessProduct?.Invoke(count, singleProductValue, reference);
        }

        public void CompleteCycle()
        {
        }
        #endregion // Product

        #region Settings

        #region Reward

        /// <summary>
        /// Default lets the panel show reward offers; a derived game can return false to hide them.
        /// </summary>
        protected virtual bool CanShowRewardOpportunity
        {
            get { return true; }
        }
        #endregion // Reward

        #region Sound
        /// <summary>
        /// On by default. The setter saves the flag and sets AudioListener.volume to 1 or 0, which
        /// mutes all audio.
        /// </summary>
        public virtual bool SoundEnabled
        {
            get { return PlayerPrefs.GetInt(GameManagerSoundEnabledKey, 1) != 0; }
            set
            {
                int soundEnabled = (value == true ? 1 : 0);
                PlayerPrefs.SetInt(GameManagerSoundEnabledKey, soundEnabled);
                UnityEngine.AudioListener.volume = soundEnabled;
            }
        }
        #endregion // Sound

        #region Haptic
        /// <summary>
        /// HapticFeedback.enabled is updated on every assignment. Saving and the confirmation
        /// vibration happen only when the value differs from the saved one.
        /// </summary>
        public virtual bool HapticEnabled
        {
            get { return PlayerPrefs.GetInt(GameManagerHapticKey, 1) != 0; }
            set
            {
                HapticFeedback.enabled = value;
                if (HapticEnabled != value)
                {
                    PlayerPrefs.SetInt(GameManagerHapticKey, (value == true ? 1 : 0));
                    PlayerPrefs.Save();
                    HapticFeedback.SelectionVibrate();
                }
            }
        }
        #endregion // Haptic
        #endregion // Settings

        #region Advert
        /// <summary>
        /// Public entry point for opportunity adverts, tagged with the Opportunity reason. It
        /// returns ShowVideoReward's result.
        /// </summary>
        public bool ShowOpportunityAdvert(Action completeAction, Action cancelledAction = null, Action<string> failedAction = null, string placement = null)
        {
            return ShowVideoReward(AdvertServedReason.Opportunity, completeAction, cancelledAction, failedAction, placement);
        }
        #endregion // Advert

        #region Upgrade
        /// <summary>
        /// A stage's volume is its smaller capacity times its rate. Capacities 5 and 8 with rate
        /// 1.5 give 7.5.
        /// </summary>
        private double GetVolume(IdleUpgrade rateIdleUpgrade, IdleUpgrade capacity1IdleUpgrade, IdleUpgrade capacity2IdleUpgrade, int world)
        {
            double rate = GetRate(rateIdleUpgrade, world);
            return GetCapacity(capacity1IdleUpgrade, capacity2IdleUpgrade, world) * rate;
        }

        /// <summary>
        /// Unlocking costs nothing. It only saves the flag and raises the event.
        /// </summary>
        protected void UnlockOrnament(string id, int world)
        {
            PlayerPrefs.SetInt(GetOrnamentUnlockedKey(id, world), 1);
            OnUnlockOrnament?.Invoke(GetOrnamentTuple(id, world));
        }

        /// <summary>
        /// Throws when the cost exceeds Currency. The level is saved and announced before the
        /// charge, so level-change listeners still see the old balance, and the currency event
        /// follows.
        /// </summary>
        protected void UpgradeOrnament(string id, int world)
        {
            double cost = GetOrnamentUpgradeCost(id, world);
            if (cost > Currency)
            {
                throw new InvalidOperationException("Insufficient currency to upgrade ornament: " + id + ": have: " + Currency + ": require: " + cost);
            }
            int level = GetOrnamentLevel(id, world) + 1;
            PlayerPrefs.SetInt(GetOrnamentLevelKey(id, world), level);
            OnOrnamentLevelChange?.Invoke(GetOrnamentTuple(id, world), level);
            Currency -= cost;
            LogCurrencySink("Ornament", id, cost);
        }

        /// <summary>
        /// Same order as ornaments: level saved and announced, then the charge. The design event
        /// logs the new level plus 1, so going from 0 to 1 logs "2".
        /// </summary>
        protected void Upgrade(IdleUpgrade idleUpgrade, int world)
        {
            double cost = GetUpgradeCost(idleUpgrade, world);
            if (cost > Currency)
            {
                throw new InvalidOperationException("Insufficient currency to upgrade: " + idleUpgrade + ": have: " + Currency + ": require: " + cost);
            }
            int level = GetUpgradeLevel(idleUpgrade, world) + 1;
            PlayerPrefs.SetInt(GetUpgradeLevelKey(idleUpgrade, world), level);
            OnLevelChange?.Invoke(idleUpgrade, level);
            Currency -= cost;
            string identifier = idleUpgrade.ToString();
            int identifierLevel = level + 1;
            LogCurrencySink("Upgrade", identifier, cost);
            AnalyticsManager.LogDesignEvent(new string[] { "Upgrade", identifier, identifierLevel.ToString() });
        }

        /// <summary>
        /// Saves the unlock and notifies listeners. World selection is done separately by
        /// SelectWorld.
        /// </summary>
        protected void UnlockWorld(int world)
        {
            PlayerPrefs.SetInt(GetWorldUnlockedKey(world), 1);
            OnUnlockWorld?.Invoke(world);
        }

        /// <summary>
        /// Not saved, and the change event fires even when the same world is chosen again.
        /// </summary>
        protected void SelectWorld(int world)
        {
            int previousWorld = World;
            World = world;
            OnWorldChange?.Invoke(previousWorld, World);
        }

        #region Key
        /// <summary>
        /// World 0 gets no suffix: "IdleGameManager_InputRate" for world 0, and
        /// "IdleGameManager_InputRate_2" for world 2.
        /// </summary>
        private string GetWorldKey(string key, string id, int world)
        {
            return key + "_" + id + (world > 0 ? "_" + world : "");
        }

        private string GetUpgradeLevelKey(IdleUpgrade idleUpgrade, int world)
        {
            return GetWorldKey(GameManagerKey, idleUpgrade.ToString(), world);
        }

        private string GetOrnamentLevelKey(string id, int world)
        {
            return GetWorldKey(GameManagerKey, id, world);
        }

        private string GetOrnamentUnlockedKey(string id, int world)
        {
            return GetWorldKey(GameManagerOrnamentUnlockedKey, id, world);
        }

        /// <summary>
        /// Unlike the other world keys, this one always has a suffix, including "_0" for world 0.
        /// </summary>
        private string GetWorldUnlockedKey(int world)
        {
            return GameManagerWorldUnlockedKey + "_" + world;
        }
        #endregion // Key

        #region Public
        /// <summary>
        /// Unsaved upgrades start at level 0 in every world.
        /// </summary>
        public int GetUpgradeLevel(IdleUpgrade idleUpgrade, int world)
        {
            return PlayerPrefs.GetInt(GetUpgradeLevelKey(idleUpgrade, world), 0);
        }

        /// <summary>
        /// Returns the cost stored in the current level's row, which is the price of the next
        /// upgrade. A level beyond the table makes the dictionary throw KeyNotFoundException.
        /// </summary>
        public double GetUpgradeCost(IdleUpgrade idleUpgrade, int world)
        {
            int level = GetUpgradeLevel(idleUpgrade, world);
            return upgradeCostMap[GetUpgradeTuple(idleUpgrade, level)];
        }

        public double GetUpgradeLevelDisplay(IdleUpgrade idleUpgrade, int world)
        {
            int level = GetUpgradeLevel(idleUpgrade, world);
            return upgradeLevelDisplayMap[GetUpgradeTuple(idleUpgrade, level)];
        }

        /// <summary>
        /// Returns false when the conversion gives back the key unchanged, so the caller clears the
        /// subtitle instead of showing the raw key.
        /// </summary>
        public bool GetUpgradeSubtitle(IdleUpgrade idleUpgrade, out string subtitle)
        {
            string key = LocalisationHelper.FormatLocalisationKey("idle", "level_prefix_" + idleUpgrade.ToString().ToLower());
            subtitle = DataManager.ConvertLocalisationText(key);
            return subtitle != key;
        }

        public int GetOrnamentLevel(string id, int world)
        {
            return PlayerPrefs.GetInt(GetOrnamentLevelKey(id, world), 0);
        }

        /// <summary>
        /// Takes the cost from the ornament's upgradeCost array at the current level.
        /// </summary>
        public double GetOrnamentUpgradeCost(string id, int world)
        {
            int level = GetOrnamentLevel(id, world);
            return ornamentMap[GetOrnamentTuple(id, world)].upgradeCost[level];
        }

        /// <summary>
        /// The last index of the cost array is the highest ornament level.
        /// </summary>
        public int GetMaximumOrnamentUpgradeLevel(string id, int world)
        {
            return GetOrnament(id, world).upgradeCost.Length - 1;
        }

        public int GetMaximumUpgradeLevel(IdleUpgrade idleUpgrade)
        {
            return maximumUpgradeLevelMap[idleUpgrade];
        }

        public bool GetOrnamentUnlocked(string id, int world)
        {
            return PlayerPrefs.GetInt(GetOrnamentUnlockedKey(id, world), 0) != 0;
        }

        public int GetOrnamentUnlockLevel(string id, int world)
        {
            return GetOrnament(id, world).unlockLevel;
        }

        /// <summary>
        /// Both values are 0-based; the UI adds 1 to each when displaying them.
        /// </summary>
        public bool CanUnlockOrnament(string id, int world)
        {
            return Level >= GetOrnamentUnlockLevel(id, world);
        }

        /// <summary>
        /// The maximum-level check runs first, and &amp;&amp; skips the cost lookup when it fails.
        /// </summary>
        public bool CanUpgradeOrnament(string id, int world)
        {
            return GetOrnamentLevel(id, world) < GetMaximumOrnamentUpgradeLevel(id, world) && GetOrnamentUpgradeCost(id, world) <= Currency;
        }

        public bool GetWorldUnlocked(int world)
        {
            return PlayerPrefs.GetInt(GetWorldUnlockedKey(world), 0) != 0;
        }

        public int GetWorldUnlockLevel(int world)
        {
            return GetWorld(world).unlockLevel;
        }

        public bool CanUnlockWorld(int world)
        {
            return Level >= GetWorldUnlockLevel(world);
        }

        /// <summary>
        /// Requires both room to level up and enough currency. Buttons use this to decide whether
        /// they can be pressed.
        /// </summary>
        public bool CanUpgrade(IdleUpgrade idleUpgrade, int world)
        {
            return GetUpgradeLevel(idleUpgrade, world) < GetMaximumUpgradeLevel(idleUpgrade) && GetUpgradeCost(idleUpgrade, world) <= Currency;
        }

        /// <summary>
        /// The stage's capacity is the smaller of its two capacity upgrades.
        /// </summary>
        private int GetCapacity(IdleUpgrade capacity1IdleUpgrade, IdleUpgrade capacity2IdleUpgrade, int world)
        {
            return Mathf.Min(GetCapacity(capacity1IdleUpgrade, world), GetCapacity(capacity2IdleUpgrade, world));
        }

        /// <summary>
        /// A level with no capacity row returns Int32.MaxValue, so it never ends up as the smaller
        /// capacity.
        /// </summary>
        private int GetCapacity(IdleUpgrade capacityIdleUpgrade, int world)
        {
            Tuple<IdleUpgrade, int> tuple = GetUpgradeTuple(capacityIdleUpgrade, GetUpgradeLevel(capacityIdleUpgrade, world));
            int value;
            if (capacityMap.TryGetValue(tuple, out value))
            {
                return value;
            }
            else
            {
                return Int32.MaxValue;
            }
        }

        /// <summary>
        /// A level with no rate row returns Double.MaxValue.
        /// </summary>
        private double GetRate(IdleUpgrade rateIdleUpgrade, int world)
        {
            Tuple<IdleUpgrade, int> tuple = GetUpgradeTuple(rateIdleUpgrade, GetUpgradeLevel(rateIdleUpgrade, world));
            double value;
            if (rateMap.TryGetValue(tuple, out value))
            {
                return value;
            }
            else
            {
                return Double.MaxValue;
            }
        }

        public MetaDataStorageIdleOrnament GetOrnament(string id, int world)
        {
            return ornamentMap[GetOrnamentTuple(id, world)];
        }

        public MetaDataStorageIdleWorld GetWorld(int world)
        {
            // Indexes the cached world list directly; a world outside the list throws
            // ArgumentOutOfRangeException.
            return WorldList[world];
        }
        #endregion // Public
        #endregion // Upgrade

        #region Update
        /// <summary>
        /// Returns right only when it is strictly smaller. Ties, and any comparison involving NaN,
        /// return left.
        /// </summary>
        public double Minimum(double left, double right)
        {
            if (right < left)
            {
                return right;
            }
            else
            {
                return left;
            }
        }

        public double InputVolume
        {
            get { return GetVolume(IdleUpgrade.InputRate, IdleUpgrade.InputCapacity1, IdleUpgrade.InputCapacity2, World); }
        }

        public double ProcessingVolume
        {
            get { return GetVolume(IdleUpgrade.ProcessingRate, IdleUpgrade.ProcessingCapacity1, IdleUpgrade.ProcessingCapacity2, World); }
        }

        public double OutputVolume
        {
            get { return GetVolume(IdleUpgrade.OutputRate, IdleUpgrade.OutputCapacity1, IdleUpgrade.OutputCapacity2, World); }
        }

        /// <summary>
        /// The bottleneck of the three stages: volumes of 10, 6 and 8 give 6.
        /// </summary>
        public double Volume
        {
            get { return Minimum(Minimum(InputVolume, ProcessingVolume), OutputVolume); }
        }

        public double InputRateMultiplier
        {
            get { return GetRate(IdleUpgrade.InputRate, World); }
        }

        public double ProcessingRateMultiplier
        {
            get { return GetRate(IdleUpgrade.ProcessingRate, World); }
        }

        public double OutputRateMultiplier
        {
            get { return GetRate(IdleUpgrade.OutputRate, World); }
        }

        public int InputCapacity1
        {
            get { return GetCapacity(IdleUpgrade.InputCapacity1, World); }
        }

        public int InputCapacity2
        {
            get { return GetCapacity(IdleUpgrade.InputCapacity2, World); }
        }

        public int ProcessingCapacity1
        {
            get { return GetCapacity(IdleUpgrade.ProcessingCapacity1, World); }
        }

        public int ProcessingCapacity2
        {
            get { return GetCapacity(IdleUpgrade.ProcessingCapacity2, World); }
        }

        public int OutputCapacity1
        {
            get { return GetCapacity(IdleUpgrade.OutputCapacity1, World); }
        }

        public int OutputCapacity2
        {
            get { return GetCapacity(IdleUpgrade.OutputCapacity2, World); }
        }

        public double SpeedBoostMultiplier
        {
            get { return OpportunityManager.SpeedBoostMultiplier; }
        }

        /// <summary>
        /// Set in SetupLevelUpData from the size of the level-up table.
        /// </summary>
        public int MaximumLevel { get; private set; }

        /// <summary>
        /// Each frame lets the opportunity manager check its offers and timers, and always returns
        /// Updating.
        /// </summary>
        public override UpdateState OnUpdate()
        {
            OpportunityManager.Check();
            return UpdateState.Updating;
        }
        #endregion // Update

        #region Debug
        /// <summary>
        /// Debug option that adds money through the Currency setter, so it is saved and raises the
        /// change event like real income.
        /// </summary>
        [DallaVo.DebugManager.Option("Add Money", DallaVo.DebugManager.OptionFlag.HideValue)]
        public double DebugMoney { set { Currency += value; } }
        #endregion // Debug
    }
}
