/*
 * Holds the incremental panel's node references in four groups: the collect dialog, the top bar
 * and scores, the level info, and the level-up popup.
 */
using DallaVo.Ui;

namespace Template
{
    /// <summary>
    /// The incremental meta-game panel: the collect dialog, the level info and level-up popups and
    /// the top score bar.
    /// </summary>
    public class UiDataPanelIncremental : UiDataStorageNodePanel
    {
        public UiDataStorageNodeCanvasGroup collectCanvas;
        public UiDataStorageNodeText collectTitle;
        public UiDataStorageNodeText collectDescription;
        /// <summary>
        /// Currency amounts and multipliers here are string-value nodes, unlike the number-text
        /// nodes used for the scores and levels.
        /// </summary>
        public UiDataStorageNodeStringValue collectCurrencyValue;
        public UiDataStorageNodeStringValue collectCurrencyMultipliedValue;
        public UiDataStorageNodeStringValue collectMultiplierValue;
        public UiDataStorageNodeStringValue collectBaseMultiplierValue;
        public UiDataStorageNodeButton collectDoubleButton;
        public UiDataStorageNodeSelectorToggle collectDoubleToggle;

        public UiDataStorageNodeStringValue topBarCurrency;
        public UiDataStorageNodeNumberText topBarStartScore;
        public UiDataStorageNodeNumberText topBarTargetScore;
        public UiDataStorageNodeNumberText currentScore;
        public UiDataStorageNodeNumberText bestScore;

        /// <summary>
        /// Current and next values come in matching pairs, for the level, the upgrade bonus and the
        /// earnings bonus.
        /// </summary>
        public UiDataStorageNodeNumberText levelInfoCurrentLevel;
        public UiDataStorageNodeNumberText levelInfoNextLevel;
        public UiDataStorageNodeStringValue levelInfoCurrentUpgradeBonus;
        public UiDataStorageNodeStringValue levelInfoCurrentEarningsBonus;
        public UiDataStorageNodeStringValue levelInfoNextUpgradeBonus;
        public UiDataStorageNodeStringValue levelInfoNextEarningsBonus;

        /// <summary>
        /// A canvas group like collectCanvas, with a title, a badge level and two bonus values.
        /// </summary>
        public UiDataStorageNodeCanvasGroup levelUpCanvas;
        public UiDataStorageNodeText levelUpTitle;
        public UiDataStorageNodeText levelUpBadgeLevelText;
        public UiDataStorageNodeStringValue levelUpUpgradeBonusValue;
        public UiDataStorageNodeStringValue levelUpCurrencyBonusValue;
    }
}
