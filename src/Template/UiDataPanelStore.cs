/*
 * Holds the store panel's node references. These cover page titles, navigation and purchase
 * buttons, cost, reward and currency texts, two page lists with a page snap, the purchase effect
 * nodes, and one product cell prototype.
 */
using DallaVo.Ui;

namespace Template
{
    /// <summary>
    /// The soft-currency store ("uiscene_store"): pages of product cells (cloned from pageListX4 or
    /// pageListX9; the product* nodes are the cell prototypes), purchase, reward and purchase effect.
    /// </summary>
    public class UiDataPanelStore : UiDataStorageNodePanel
    {
        public UiDataStorageNodeAnimate rootAnimate;

        public UiDataStorageNodeButton backButton;
        public UiDataStorageNodeButton purchaseButton;
        public UiDataStorageNodeButton rewardButton;
        public UiDataStorageNodeButton purchaseEffectButton;

        public UiDataStorageNodeNumberText cost;
        public UiDataStorageNodeNumberText purchaseBadgeText;
        public UiDataStorageNodeNumberText reward;
        public UiDataStorageNodeNumberCountText currency;

        public UiDataStorageNodeSelectorToggle costSelector;
        public UiDataStorageNodeSelectorToggle productSelectSelector;
        public UiDataStorageNodeSelectorToggle purchaseBadgeSelector;
        public UiDataStorageNodeSelectorToggle purchaseEffectSelector;
        public UiDataStorageNodeSelectorToggle rewardAvailableSelector;

        public UiDataStorageNodeText pageTitle;
        public UiDataStorageNodeText pageSubtitle;
        public UiDataStorageNodeText productSelectText;
        public UiDataStorageNodeText purchaseText;
        public UiDataStorageNodeText puchaseEffectProductText;

        /// <summary>
        /// Two page lists of different sizes, with productsPageSnap as the scroll view that snaps
        /// between the pages.
        /// </summary>
        public UiDataStorageNodeList pageListX4;
        public UiDataStorageNodeList pageListX9;
        public UiDataStorageNodeScrollViewPageSnap productsPageSnap;

        public UiDataStorageNodeBounce purchaseBounce;
        public UiDataStorageNodeBounce purchaseEffectBounce;
        /// <summary>
        /// Holds a UiDataStorageNodeBounce.Animation as a value, kept apart from the
        /// purchaseEffectBounce node itself.
        /// </summary>
        public UiDataStorageNodeBounceAnimationValue purchaseEffectBounceAnimation;
        public UiDataStorageNodeAnimate purchaseEffectAnimation;
        public UiDataStorageNodeImage purchaseEffectImage;
        public UiDataStorageNodePrefab purchaseEffectPrefab;
        public UiDataStorageNodeTransform purchaseEffectTransform;
        /// <summary>
        /// Holds a Material as a node value, not as a setting on any image node.
        /// </summary>
        public UiDataStorageNodeMaterialValue unpurchasedProductMaterial;

        /// <summary>
        /// These cell nodes belong to each product; productState and productHeaderSelector select
        /// per cell, while costSelector and the other selectors above belong to the panel.
        /// </summary>
        public UiDataStorageNodeImage productIcon;
        public UiDataStorageNodeText productFooter;
        public UiDataStorageNodeText productHeader;
        public UiDataStorageNodeSelectorToggle productHeaderSelector;
        public UiDataStorageNodeSelectorStoreProductState productState;
        public UiDataStorageNodeButton productButton;
        public UiDataStorageNodeTransform productTransform;
    }
}
