using DallaVo.Hierarchy;
using Template;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The billing of the template: every purchase answers unpaid and owns nothing.</summary>
    public class IapTests
    {
        private class IapInitialiser : Initialiser
        {
            public TemplateIapManager Iap;
            protected override void OnInitialise()
            {
                base.OnInitialise();
                Iap = AcquireManager<TemplateIapManager>();
            }
        }

        [Fact]
        public void PurchasesAnswerUnpaidAndNothingIsOwned()
        {
            World.Fresh();
            var initialiser = new GameObject("Initialiser").AddComponent<IapInitialiser>();
            World.Frames(1);
            TemplateIapManager iap = initialiser.Iap;
            int answers = 0;

            Assert.False(iap.PurchaseNoAds(receipt => answers++, (product, reason) => answers++));
            Assert.False(iap.PurchaseProductAndConfirm(Application.identifier + ".iap1", id => answers++, (id, reason) => answers++));
            Assert.False(iap.RestorePurchases(restored => answers++));
            World.Frames(2);

            Assert.Equal(0, answers);
            Assert.False(iap.NoAdsPurchased);
            Assert.False(iap.HasProductReceipt(Application.identifier + ".iap1"));
            Assert.False(iap.ContinueSkipSupported);
        }
    }
}
