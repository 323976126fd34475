using UnityEngine.Purchasing;

namespace Template.Iap
{
    /// <summary>
    /// Receives the results of the IAP manager's initialisation, purchases and restores.
    /// </summary>
    public interface IIapListener
    {
        void OnInitializeSuccess();

        void OnInitializeFailure(InitializationFailureReason reason);

        bool OnPurchaseComplete(string productId);

        void OnPurchaseFailure(string productId, PurchaseFailureReason reason);

        void OnRestorePurchasesComplete(bool result);
    }
}
