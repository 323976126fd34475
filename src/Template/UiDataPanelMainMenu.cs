/*
 * Holds the arcade main menu's node references. These cover header items, and selectors for menu
 * state, banner, navigation bar and settings. They also cover toggles and buttons for start, extra
 * life, settings, sound, music and haptics, the score and currency texts, and one button group for
 * each store product class.
 */
using DallaVo.Ui;

namespace Template
{
    /// <summary>
    /// The arcade main menu ("uiscene_main_menu"): start, extra life, settings, navigation bar and
    /// the store buttons of each product class.
    /// </summary>
    public class UiDataPanelMainMenu : UiDataStorageNodePanel
    {
        public UiDataStorageNodeCanvas rootCanvas;
        public UiDataStorageNodeImage logo;
        public UiDataStorageNodeText nameText;

        /// <summary>
        /// An enumeration selector over TemplateGameManager.MenuState, the same enum that the
        /// continue panel's menuSelector uses.
        /// </summary>
        public UiDataStorageNodeSelectorMenuState stateSelector;
        /// <summary>
        /// Selects by RuntimeConfiguration.BannerSetting.
        /// </summary>
        public UiDataStorageNodeSelectorBannerSetting bannerSelector;
        public UiDataStorageNodeSelectorNavigationBarBitmask navigationButtonMask;
        /// <summary>
        /// A bitmask selector over TemplateGameManager.SettingsAvailability, so it can carry
        /// several availability flags at once.
        /// </summary>
        public UiDataStorageNodeSelectorSettingsAvailability settingsAvailability;
        public UiDataStorageNodeAnimate settingsMenuAnimate;

        public UiDataStorageNodeSelectorToggle currencySelector;
        public UiDataStorageNodeSelectorToggle extraLifeSelector;
        public UiDataStorageNodeSelectorToggle scoreSelector;
        public UiDataStorageNodeSelectorToggle settingsMenuSelector;
        public UiDataStorageNodeSelectorToggle soundEnabledSelector;
        public UiDataStorageNodeSelectorToggle musicEnabledSelector;
        public UiDataStorageNodeSelectorToggle hapticEnabledSelector;
        public UiDataStorageNodeSelectorToggle startButtonSelector;
        public UiDataStorageNodeSelectorToggle streakSelector;

        public UiDataStorageNodeButton startButton;
        public UiDataStorageNodeButton extraLifeButton;
        public UiDataStorageNodeButton leaderboardButton;
        public UiDataStorageNodeButton rewardButton;
        public UiDataStorageNodeButton settingsButton;
        public UiDataStorageNodeButton settingsCloseButton;
        public UiDataStorageNodeButton soundButton;
        public UiDataStorageNodeButton musicButton;
        public UiDataStorageNodeButton hapticButton;
        public UiDataStorageNodeButton nameButton;

        /// <summary>
        /// Number texts for the currency, the high and previous scores and the reward amount; each
        /// store group below has its own badge number text.
        /// </summary>
        public UiDataStorageNodeNumberText currency;
        public UiDataStorageNodeNumberText highScore;
        public UiDataStorageNodeNumberText previousScore;
        public UiDataStorageNodeNumberText rewardAmountText;

        /// <summary>
        /// Each store product class has the same six nodes in the same order: button, text, text
        /// backing image, bounce, badge toggle and badge number. A new class needs all six.
        /// </summary>
        public UiDataStorageNodeButton storeCombinedButton;
        public UiDataStorageNodeText storeCombinedText;
        public UiDataStorageNodeImage storeCombinedTextBackingImage;
        public UiDataStorageNodeBounce storeCombinedBounce;
        public UiDataStorageNodeSelectorToggle storeCombinedButtonBadgeSelector;
        public UiDataStorageNodeNumberText storeCombinedBadgeText;

        public UiDataStorageNodeButton storeBasicButton;
        public UiDataStorageNodeText storeBasicText;
        public UiDataStorageNodeImage storeBasicTextBackingImage;
        public UiDataStorageNodeBounce storeBasicBounce;
        public UiDataStorageNodeSelectorToggle storeBasicButtonBadgeSelector;
        public UiDataStorageNodeNumberText storeBasicBadgeText;

        public UiDataStorageNodeButton storePremiumButton;
        public UiDataStorageNodeText storePremiumText;
        public UiDataStorageNodeImage storePremiumTextBackingImage;
        public UiDataStorageNodeBounce storePremiumBounce;
        public UiDataStorageNodeSelectorToggle storePremiumButtonBadgeSelector;
        public UiDataStorageNodeNumberText storePremiumBadgeText;

        public UiDataStorageNodeButton storeSpecialButton;
        public UiDataStorageNodeText storeSpecialText;
        public UiDataStorageNodeImage storeSpecialTextBackingImage;
        public UiDataStorageNodeBounce storeSpecialBounce;
        public UiDataStorageNodeSelectorToggle storeSpecialButtonBadgeSelector;
        public UiDataStorageNodeNumberText storeSpecialBadgeText;

        public UiDataStorageNodeButton storeEnvironmentButton;
        public UiDataStorageNodeText storeEnvironmentText;
        public UiDataStorageNodeImage storeEnvironmentTextBackingImage;
        public UiDataStorageNodeBounce storeEnvironmentBounce;
        public UiDataStorageNodeSelectorToggle storeEnvironmentButtonBadgeSelector;
        public UiDataStorageNodeNumberText storeEnvironmentBadgeText;
    }
}
