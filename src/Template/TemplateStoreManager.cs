/*
 * Runs a soft-currency shop whose product list is loaded once from a Resources catalogue in
 * OnInitialise. It builds a definition map and a product list for each class, and every class gets
 * a list even when empty. Product objects hold a reference back to the manager and ask it for
 * class rules, costs and currency. Purchase and selection state live only in PlayerPrefs, keyed by
 * product id or class, so they survive restarts and are read fresh on each query. Currency changes
 * go through one private setter that saves and sends a CurrencyChangeNotification, and the store's
 * answers fall back to defaults when no catalogue loaded.
 */
using System;
using System.Collections.Generic;
using DallaVo;
using DallaVo.NotificationManagement;
using UnityEngine;

namespace Template
{
    /// <summary>
    /// The soft-currency store of the arcade lineage: products of each class are bought with the
    /// currency (at their own cost or, for a random unlock, at the class cost), then selected. The
    /// catalogue comes from Resources; without one the store is unavailable. Currency, purchases and
    /// selections are kept in PlayerPrefs.
    /// </summary>
    public class TemplateStoreManager : Manager
    {
        #region Constants
        /// <summary>
        /// The catalogue asset's Resources path. Without it Available is false, and the class
        /// getters cannot be used because the definition map stays empty.
        /// </summary>
        public const string CatalogueName = "configuration/store_catalogue";

        private const string StoreManagerKey = "StoreManager";
        private const string CurrencyKey = StoreManagerKey + "_Currency";
        /// <summary>
        /// Purchase flags are stored under this prefix plus the product id, with a value of 1.
        /// </summary>
        private const string PurchasedKey = StoreManagerKey + "_Purchased_";
        /// <summary>
        /// Selections are stored under this prefix plus the class name, and in Multiple mode also
        /// "_" and the product id.
        /// </summary>
        private const string SelectedKey = StoreManagerKey + "_Selected_";

        public enum ProductClass
        {
            Basic,
            Premium,
            Special,
            Environment,
        }

        public enum SelectMode
        {
            Single,
            Multiple,
        }

        public enum PageMode
        {
            Nine,
            Four,
        }
        #endregion // Constants

        #region Catalogue
        [Serializable]
        public class ProductDefinition
        {
            public string id;
            public string name;
            public Sprite icon;
            public Sprite previewIcon;
            public int cost;
        }

        [Serializable]
        public class ProductClassDefinition
        {
            public ProductClass productClass;
            public bool show = true;
            public bool combined;
            /// <summary>
            /// When false, every product of the class costs the class cost instead of its own.
            /// </summary>
            public bool individualCost;
            public int cost;
            public SelectMode selectMode;
            public PageMode pageMode;
            public string title;
            public string subtitle;
            public string menuSubtitle;
            public bool showPurchaseEffect;
            public GameObject purchaseEffect;
            public ProductDefinition[] products = new ProductDefinition[0];
        }

        /// <summary>
        /// The products on sale, by class.
        /// </summary>
        public class Catalogue : ScriptableObject
        {
            /// <summary>
            /// The currency reported until a value is first saved.
            /// </summary>
            public int initialCurrency;
            public int rewardCurrency;
            public bool showCombined;
            public string combinedMenuSubtitle;
            public ProductClassDefinition[] productClassList = new ProductClassDefinition[0];
        }
        #endregion // Catalogue

        #region Product
        public class Product
        {
            /// <summary>
            /// Kept so the product can resolve its class cost, the currency and its selection
            /// state.
            /// </summary>
            private readonly TemplateStoreManager manager;
            private readonly ProductDefinition definition;

            public Product(TemplateStoreManager storeManager, ProductClass productClass, ProductDefinition productDefinition)
            {
                manager = storeManager;
                Class = productClass;
                definition = productDefinition;
            }

            public ProductClass Class { get; private set; }
            public string Id => definition.id;
            public string Name => definition.name;
            public Sprite Icon => definition.icon;
            public Sprite PreviewIcon => definition.previewIcon;
            public int IndividualCost => definition.cost;

            /// <summary>
            /// When individualCost is off, a product priced 50 in a class costing 30 costs 30.
            /// </summary>
            private int Cost => manager.ProductClassHasIndividualCost(Class) ? IndividualCost : manager.GetProductClassCost(Class);

            public bool Purchased => PlayerPrefs.GetInt(PurchasedKey + Id, 0) != 0;

            /// <summary>
            /// Always false once purchased.
            /// </summary>
            public bool Affordable => !Purchased && Cost <= manager.Currency;

            public bool Selected
            {
                // An unpurchased product never reports as selected, even if a stored key names it.
                get { return Purchased && manager.IsSelected(this); }
                set
                {
                    // Only selecting needs a purchase; deselecting is always allowed.
                    if (value && !Purchased)
                    {
                        throw new InvalidOperationException("Cannot select a product that is not purchased: " + Id);
                    }
                    manager.Select(this, value);
                }
            }

            public void Purchase()
            {
                if (!Affordable)
                {
                    throw new InvalidOperationException("Cannot purchase product: " + Id + ": purchased: " + Purchased + ": currency: " + manager.Currency + ": cost: " + Cost);
                }
                // Goes through the Currency setter, which saves and notifies before the purchase
                // flag is written.
                manager.Currency -= Cost;
                PlayerPrefs.SetInt(PurchasedKey + Id, 1);
                PlayerPrefs.Save();
            }
        }

        public class CurrencyChangeNotification : BaseNotification
        {
            public readonly TemplateStoreManager Manager;

            public CurrencyChangeNotification(TemplateStoreManager manager)
            {
                Manager = manager;
            }
        }
        #endregion // Product

        #region Private
        private Catalogue catalogue;
        private Dictionary<ProductClass, ProductClassDefinition> definitionMap;

        /// <summary>
        /// Returns null for a class missing from the catalogue. The public getters below
        /// dereference it, so they need a class that has products.
        /// </summary>
        private ProductClassDefinition GetDefinition(ProductClass productClass)
        {
            ProductClassDefinition definition;
            definitionMap.TryGetValue(productClass, out definition);
            return definition;
        }

        private string GetSelectedKey(Product product)
        {
            // In Single mode the whole class shares one key, so selecting a product replaces the
            // previous choice.
            return SelectedKey + product.Class + (GetProductClassSelectMode(product.Class) == SelectMode.Single ? "" : "_" + product.Id);
        }

        private bool IsSelected(Product product)
        {
            // In Single mode only the most recently selected product matches the stored id.
            return PlayerPrefs.GetString(GetSelectedKey(product), null) == product.Id;
        }

        private void Select(Product product, bool selected)
        {
            if (selected)
            {
                PlayerPrefs.SetString(GetSelectedKey(product), product.Id);
            }
            else if (IsSelected(product))
            {
                PlayerPrefs.DeleteKey(GetSelectedKey(product));
            }
            PlayerPrefs.Save();
        }
        #endregion // Private

        #region Init
        protected override void OnInitialise()
        {
            base.OnInitialise();

            catalogue = Resources.Load<Catalogue>(CatalogueName);
            definitionMap = new Dictionary<ProductClass, ProductClassDefinition>();
            ProductMap = new Dictionary<ProductClass, List<Product>>();
            // Every class gets an empty list first, so ProductMap lookups never miss, even without
            // a catalogue.
            foreach (ProductClass productClass in Enum.GetValues(typeof(ProductClass)))
            {
                ProductMap.Add(productClass, new List<Product>());
            }
            if (catalogue != null)
            {
                foreach (ProductClassDefinition definition in catalogue.productClassList)
                {
                    // A class listed twice keeps the later definition, but the products from both
                    // entries are added.
                    definitionMap[definition.productClass] = definition;
                    foreach (ProductDefinition productDefinition in definition.products)
                    {
                        ProductMap[definition.productClass].Add(new Product(this, definition.productClass, productDefinition));
                    }
                }
            }
        }
        #endregion // Init

        #region Public
        public bool Available => catalogue != null;

        public Dictionary<ProductClass, List<Product>> ProductMap { get; private set; }

        public int Currency
        {
            get { return PlayerPrefs.GetInt(CurrencyKey, catalogue != null ? catalogue.initialCurrency : 0); }
            private set
            {
                PlayerPrefs.SetInt(CurrencyKey, value);
                PlayerPrefs.Save();
                // Raised on every change, including AwardCurrency.
                Trigger(new CurrencyChangeNotification(this));
            }
        }

        public int RewardCurrency => catalogue != null ? catalogue.rewardCurrency : 0;

        public void AwardCurrency(int amount)
        {
            Currency += amount;
        }

        public bool HasProductsOfClass(ProductClass productClass) => ProductMap[productClass].Count > 0;

        /// <summary>
        /// The short-circuit skips the definition lookup for a class with no products, so the null
        /// is never dereferenced.
        /// </summary>
        public bool ShowProductClass(ProductClass productClass) => HasProductsOfClass(productClass) && GetDefinition(productClass).show;

        public SelectMode GetProductClassSelectMode(ProductClass productClass) => GetDefinition(productClass).selectMode;

        public PageMode GetProductClassPageMode(ProductClass productClass) => GetDefinition(productClass).pageMode;

        public bool ProductClassHasIndividualCost(ProductClass productClass) => GetDefinition(productClass).individualCost;

        public int GetProductClassCost(ProductClass productClass) => GetDefinition(productClass).cost;

        public string GetProductClassTitle(ProductClass productClass) => GetDefinition(productClass).title;

        public string GetProductClassSubtitle(ProductClass productClass) => GetDefinition(productClass).subtitle;

        public string GetProductClassMenuSubtitle(ProductClass productClass) => GetDefinition(productClass).menuSubtitle;

        public bool ShowPurchaseEffect(ProductClass productClass) => GetDefinition(productClass).showPurchaseEffect;

        public GameObject GetPurchaseEffectObject(ProductClass productClass) => GetDefinition(productClass).purchaseEffect;

        /// <summary>
        /// Returns null when nothing in the class is selected. In Multiple mode it returns the
        /// first selected product.
        /// </summary>
        public Product GetSelectedProduct(ProductClass productClass) => ProductMap[productClass].Find(product => product.Selected);

        /// <summary>
        /// Individual-cost classes: the unpurchased products within reach; otherwise as many random
        /// unlocks as the currency pays for, up to the unpurchased count.
        /// </summary>
        public int GetAffordableProductCount(ProductClass productClass)
        {
            if (!HasProductsOfClass(productClass))
            {
                return 0;
            }
            if (ProductClassHasIndividualCost(productClass))
            {
                return ProductMap[productClass].FindAll(product => product.Affordable).Count;
            }
            int unpurchased = ProductMap[productClass].FindAll(product => !product.Purchased).Count;
            int cost = GetProductClassCost(productClass);
            // With a class cost of 30, 100 currency and 5 unpurchased products, the count is
            // min(5, 3) = 3. A cost of 0 makes all 5 affordable.
            return cost > 0 ? Mathf.Min(unpurchased, Currency / cost) : unpurchased;
        }

        /// <summary>
        /// Compares only the class cost, even for individual-cost classes.
        /// </summary>
        public bool IsProductClassAffordable(ProductClass productClass) => GetProductClassCost(productClass) <= Currency;

        public bool ShowCombined => catalogue != null && catalogue.showCombined;

        public string CombinedMenuSubtitle => catalogue != null ? catalogue.combinedMenuSubtitle : null;

        /// <summary>
        /// The first product class shown under the combined store button.
        /// </summary>
        public ProductClass CombinedProductClass
        {
            get
            {
                // Searches in enum order and falls back to Basic when no class is combined.
                foreach (ProductClass productClass in Enum.GetValues(typeof(ProductClass)))
                {
                    if (IsCombined(productClass))
                    {
                        return productClass;
                    }
                }
                return ProductClass.Basic;
            }
        }

        public void ForEachCombined(Action<ProductClass> action)
        {
            foreach (ProductClass productClass in Enum.GetValues(typeof(ProductClass)))
            {
                if (IsCombined(productClass))
                {
                    action(productClass);
                }
            }
        }

        /// <summary>
        /// Checks products first, so a class without a definition answers false instead of
        /// throwing.
        /// </summary>
        private bool IsCombined(ProductClass productClass) => HasProductsOfClass(productClass) && GetDefinition(productClass).combined;
        #endregion // Public
    }
}
