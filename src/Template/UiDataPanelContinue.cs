/*
 * Holds the continue panel's node references: selectors, the continue, skip, no-thanks and share
 * buttons, and the score, high score and countdown readouts.
 */
using DallaVo.Ui;

namespace Template
{
    /// <summary>
    /// The continue offer panel ("uiscene_continue").
    /// </summary>
    public class UiDataPanelContinue : UiDataStorageNodePanel
    {
        /// <summary>
        /// A bitmask selector over TemplateGameManager.ContinueButton, unlike the plain enumeration
        /// selectors used for menu state and layout.
        /// </summary>
        public UiDataStorageNodeSelectorContinueButton continueState;
        public UiDataStorageNodeSelectorMenuState menuSelector;
        public UiDataStorageNodeSelectorContinueLayout layoutSelector;
        public UiDataStorageNodeSelectorToggle scoreSelector;
        public UiDataStorageNodeSelectorToggle noThanksSelector;

        public UiDataStorageNodeButton continueButton;
        public UiDataStorageNodeButton skipButton;
        public UiDataStorageNodeButton skipButtonIAP;
        public UiDataStorageNodeButton noThanksButton;
        public UiDataStorageNodeButton shareButton;

        public UiDataStorageNodeText noThanksText;
        public UiDataStorageNodeText skipPrice;

        public UiDataStorageNodeNumberText score;
        public UiDataStorageNodeNumberText highScore;
        public UiDataStorageNodeNumberText countdownText;
        public UiDataStorageNodeProgress countdownProgress;
    }
}
