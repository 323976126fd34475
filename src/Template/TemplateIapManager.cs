/*
 * Provides the in-app purchase manager's members, but none of them completes a purchase: each
 * purchase, restore and receipt query returns false, the events discard subscribers, Initialised
 * and Populated report false, and prices and product lists are empty. Its only state is two
 * product ids built at initialisation from the application identifier, plus NoAdsPurchased, which
 * nothing here sets. The product-specific purchase methods forward to the generic PurchaseProduct
 * or PurchaseProductAndConfirm overloads with one of those ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace Template
{
    public class TemplateIapManager : DallaVo.Manager
    {
        /// <summary>
        /// As a const, this value is compiled into every call site, so code that reads it takes the
        /// false branch.
        /// </summary>
        public const bool Functional = false;

        public class Receipt
        {
            public readonly string productId;

            public Receipt(string id)
            {
                productId = id;
            }
        }

        /// <summary>
        /// The empty add and remove accessors discard handlers, so a subscriber is never called.
        /// </summary>
        public event Action<ProductCollection> OnIapInitialised
        {
            add
            {
            }
            remove
            {
            }
        }

        public event Action OnInitialised
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// The setter is private and never called here, so the value stays false.
        /// </summary>
        public bool NoAdsPurchased
        {
            get; private set;
        }

        public bool ContinueSkipSupported
        {
            get
            {
                return false;
            }
        }

        public string ContinueSkipPrice
        {
            get
            {
                // continueSkipIap is null until OnInitialise runs, but GetLocalisedPrice returns
                // an empty string either way.
                return GetLocalisedPrice(continueSkipIap);
            }
        }

        public bool Initialised
        {
            get
            {
                return false;
            }
        }

        public bool Populated
        {
            get
            {
                return false;
            }
        }

        protected override void OnInitialise()
        {
            base.OnInitialise();

            // Each id is the application identifier plus a suffix, e.g. "com.example.game" gives
            // "com.example.game.iap1".
            noAdsIap = UnityEngine.Application.identifier + ".iap1";
            continueSkipIap = UnityEngine.Application.identifier + ".iap22";
        }

        public void Populate()
        {
        }

        public void ConfirmPurchase(Receipt receipt)
        {
        }

        public bool PurchaseNoAds(DallaVo.IAsynchronousOperation<Receipt> operation)
        {
            return PurchaseProduct(noAdsIap, operation);
        }

        public bool PurchaseNoAds(Action<Receipt> completionAction, Action<Product, PurchaseFailureReason> failureAction)
        {
            return PurchaseProduct(noAdsIap, completionAction, failureAction);
        }

        public bool PurchaseNoAdsAndConfirm(Action<string> completionAction, Action<string, PurchaseFailureReason> failureAction)
        {
            return PurchaseProductAndConfirm(noAdsIap, completionAction, failureAction);
        }

        public bool PurchaseContinueSkipAndConfirm(Action<string> completionAction, Action<string, PurchaseFailureReason> failureAction)
        {
            return PurchaseProductAndConfirm(continueSkipIap, completionAction, failureAction);
        }

        public bool PurchaseContinueSkip(Action<Receipt> completionAction, Action<Product, PurchaseFailureReason> failureAction)
        {
            return PurchaseProduct(continueSkipIap, completionAction, failureAction);
        }

        /// <summary>
        /// Returns false without invoking either callback, so the return value is the only result a
        /// caller receives.
        /// </summary>
        public bool PurchaseProductAndConfirm(string id, Action<string> completionAction, Action<string, PurchaseFailureReason> failureAction)
        {
            return false;
        }

        public bool PurchaseProduct(string id, Action<Receipt> completionAction, Action<Product, PurchaseFailureReason> failureAction)
        {
            return false;
        }

        public bool PurchaseProduct(string id, DallaVo.IAsynchronousOperation<Receipt> operation)
        {
            return false;
        }

        /// <summary>
        /// Always false, whatever id is passed.
        /// </summary>
        public bool HasProductReceipt(string id)
        {
            return false;
        }

        /// <summary>
        /// onComplete is never invoked, and the false return is the only result.
        /// </summary>
        public bool RestorePurchases(Action<bool> onComplete)
        {
            return false;
        }

        public string GetLocalisedPrice(string id)
        {
            var price = "";

            return price;
        }

        public List<string> ProductIdList
        {
            get
            {
                // A new empty list is returned on each read, so anything added to it is not kept.
                return new List<string>();
            }
        }

        public void RegisterListener(Iap.IIapListener listener)
        {
        }

        public void UregisterListener(Iap.IIapListener listener)
        {
        }

        private string noAdsIap;
        private string continueSkipIap;
    }
}
