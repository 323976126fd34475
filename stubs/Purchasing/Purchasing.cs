// Stands in for Unity IAP (namespace UnityEngine.Purchasing): the types the game names beyond its own
// ProductCollection. No store is reached here; the game's IAP manager answers unpaid.
namespace UnityEngine.Purchasing
{
    /// <summary>Why the store could not be initialised.</summary>
    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    /// <summary>Why a purchase failed.</summary>
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    /// <summary>A product of the store.</summary>
    public class Product
    {
    }
}
