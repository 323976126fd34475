/*
 * Holds the idle main menu's node references and resolves menu icons by identifier. Each
 * Get*Sprite method turns an upgrade, an ornament id or a world index into a string. It passes
 * that string, with the matching sprite array, to FindSprite. FindSprite returns the first
 * non-null node whose identifier equals the string, or null if none does. The two RewardDialog
 * instances group the same five nodes for the level-up and offline reward dialogs.
 */
using System;
using DallaVo.Ui;

namespace Template
{
    /// <summary>
    /// The idle main menu ("uiscene_idle"): currency, level up, the upgrade, ornament and world menus,
    /// the opportunity adverts, the offline and level-up reward dialogs and the settings. The menuButton*
    /// nodes are the prototypes found in each cloned menu cell.
    /// </summary>
    public class UiDataPanelIdleMainMenu : UiDataStorageNodePanel
    {
        /// <summary>
        /// A reward dialog: collect, or watch an advert to multiply.
        /// </summary>
        [Serializable]
        public class RewardDialog
        {
            public UiDataStorageNodeButton collectButton;
            public UiDataStorageNodeButton multiplierButton;
            public UiDataStorageNodeNumberText rewardText;
            public UiDataStorageNodeParticlePrefab collectEffect;
            public UiDataStorageNodeFloatValue collectEffectDelay;
        }

        public UiDataStorageNodeSelectorToggle bannerSelector;
        public UiDataStorageNodeSelectorToggle soundEnabledSelector;
        public UiDataStorageNodeSelectorToggle hapticEnabledSelector;
        public UiDataStorageNodeSelectorToggle levelUpSelector;
        public UiDataStorageNodeSelectorToggle bounceAdvertSelector;
        /// <summary>
        /// A bitmask selector over IdleTemplateGameManager.MenuLayout, so it can hold a combination
        /// of layout flags, while menuStateSelector picks a single
        /// IdleTemplateGameManager.MenuState.
        /// </summary>
        public UiDataStorageNodeSelectorIdleMenuLayout topRightSelector;
        public UiDataStorageNodeSelectorIdleMenuState menuStateSelector;
        /// <summary>
        /// Selects by MetaDataStorageIdleBoostOpportunity.Type, the boost opportunity type.
        /// </summary>
        public UiDataStorageNodeSelectorBoostType boostAdvertSelector;

        public UiDataStorageNodeNumberCountText currencyText;
        public UiDataStorageNodeNumberText levelText;
        public UiDataStorageNodeNumberText levelMultiplierText;
        public UiDataStorageNodeNumberText multiplierAdvertRewardText;
        public UiDataStorageNodeProgress levelUpProgress;
        public UiDataStorageNodeProgress boostProgress;

        public UiDataStorageNodeButton soundButton;
        public UiDataStorageNodeButton hapticButton;
        public UiDataStorageNodeButton levelUpButton;
        public UiDataStorageNodeButton sideMenu1Button;
        public UiDataStorageNodeButton sideMenu2Button;
        public UiDataStorageNodeButton ornamentsMenuButton;
        public UiDataStorageNodeButton worldsMenuButton;
        public UiDataStorageNodeButton settingsButton;
        public UiDataStorageNodeButton closeMenuButton;
        public UiDataStorageNodeButton multiplierAdvertButton;
        public UiDataStorageNodeButton boostAdvertButton;
        public UiDataStorageNodeButton bounceAdvertButton;

        public UiDataStorageNodeResizableLayoutElement multiplierAdvertLayoutElement;
        public UiDataStorageNodeResizableLayoutElement boostAdvertLayoutElement;
        public UiDataStorageNodeResizableLayoutElement multiplierTimerLayoutElement;
        /// <summary>
        /// Counts down to an end time given in epoch seconds, rounding up and clamping at zero. For
        /// example, 3661.2 seconds left shows as 1:01:02.
        /// </summary>
        public UiDataStorageNodeTimer multiplierTimer;
        /// <summary>
        /// Shows whole seconds as m:ss, so a duration of 90 shows as 1:30.
        /// </summary>
        public UiDataStorageNodeDuration multiplierAdvertDuration;

        /// <summary>
        /// Created here, so both dialogs exist as objects even before any node is assigned to their
        /// fields.
        /// </summary>
        public RewardDialog levelUp = new RewardDialog();
        public RewardDialog offlineReward = new RewardDialog();
        public UiDataStorageNodeFloatValue ornamentUpgradeEffectDelay;

        public UiDataStorageNodeList bottomMenuList;
        public UiDataStorageNodeList sideMenu1List;
        public UiDataStorageNodeList sideMenu2List;
        public UiDataStorageNodeList ornamentMenuList;
        public UiDataStorageNodeList worldMenuList;

        public UiDataStorageNodeButton menuButton;
        public UiDataStorageNodeText menuButtonTitle;
        public UiDataStorageNodeText menuButtonSubtitle;
        public UiDataStorageNodeNumberText menuButtonLevel;
        public UiDataStorageNodeNumberText menuButtonCost;
        public UiDataStorageNodeSelectorIdleUnlock menuButtonSelector;
        public UiDataStorageNodeNumberText menuButtonUnlockLevel;
        public UiDataStorageNodeEnable menuButtonEnable;
        public UiDataStorageNodeParticlePrefab menuButtonPressEffect;
        public UiDataStorageNodeImage menuButtonIcon;

        /// <summary>
        /// Icons of the menu buttons; each node's identifier is the upgrade name, the ornament id or
        /// the world index.
        /// </summary>
        public UiDataStorageNodeSpriteValue[] upgradeSpriteList = new UiDataStorageNodeSpriteValue[0];
        public UiDataStorageNodeSpriteValue[] ornamentSpriteList = new UiDataStorageNodeSpriteValue[0];
        public UiDataStorageNodeSpriteValue[] worldSpriteList = new UiDataStorageNodeSpriteValue[0];

        public UiDataStorageNode GetUpgradeSprite(IdleUpgrade upgrade)
        {
            // Matches on the upgrade's ToString text, so the node identifiers must use exactly
            // that spelling and case.
            return FindSprite(upgradeSpriteList, upgrade.ToString());
        }

        public UiDataStorageNode GetOrnamentSprite(string id)
        {
            return FindSprite(ornamentSpriteList, id);
        }

        public UiDataStorageNode GetWorldSprite(int world)
        {
            // The index is matched as its text, so world 3 finds the node whose identifier is "3".
            return FindSprite(worldSpriteList, world.ToString());
        }

        /// <summary>
        /// Returns the base UiDataStorageNode type rather than the sprite value type.
        /// </summary>
        private static UiDataStorageNode FindSprite(UiDataStorageNodeSpriteValue[] spriteList, string identifier)
        {
            // Array.Find scans in order and yields the first match, so with duplicate identifiers
            // the earlier node wins. Null entries are skipped, and an empty array or no match
            // gives null.
            return Array.Find(spriteList, item => item != null && item.identifier == identifier);
        }
    }
}
