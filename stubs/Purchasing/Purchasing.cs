// Stands in for Unity IAP (namespace UnityEngine.Purchasing): the types the game names beyond its own
// ProductCollection. No store is reached here; the game's IAP manager answers unpaid, so no failure
// reason is ever given and the reasons name no values.
namespace UnityEngine.Purchasing
{
    /// <summary>Why the store could not be initialised.</summary>
    public enum InitializationFailureReason
    {
    }

    /// <summary>Why a purchase failed.</summary>
    public enum PurchaseFailureReason
    {
    }

    /// <summary>A product of the store.</summary>
    public class Product
    {
    }
}
