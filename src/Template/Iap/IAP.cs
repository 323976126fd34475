/*
 * Buttons that show only while buying ad removal is possible. Initialise stores the game manager
 * and registers with its IAP manager. After a successful init, the click handler is attached and
 * Update sets visibility from Active every frame. A press sets Pressed, raising
 * pressedEvent(true), and the purchase, failure and restore callbacks clear it, raising
 * pressedEvent(false).
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using DallaVo;
using System;

namespace Template.Iap
{
    public abstract class IapButton : MonoBehaviour, IIapListener, IDebugLogType
    {
        public event Action<bool> pressedEvent;
        [SerializeField]
        private Button button;

        protected TemplateGameManager gameManager;
        protected TemplateIapManager IapManager { get { return gameManager.IapManager; } }

        bool pressed = false;

        /// <summary>
        /// Hidden if there is no IAP manager, no-ads is already owned, ads are disabled, or adverts
        /// are unsupported.
        /// </summary>
        protected virtual bool Active { get { return IapManager != null && !IapManager.NoAdsPurchased && !gameManager.AdsDisabledMode && gameManager.AdvertsSupported; } }

        /// <summary>
        /// Must run before the first Update, because Active reads gameManager.
        /// </summary>
        public virtual void Initialise(TemplateGameManager templateGameManager)
        {
            gameManager = templateGameManager;

            if (IapManager != null)
            {
                IapManager.RegisterListener(this);
            }
        }

        protected bool Pressed
        {
            get
            {
                return pressed;
            }
            private set
            {
                pressed = value;
                if (pressedEvent != null)
                {
                    pressedEvent(value);
                }
            }
        }
        protected virtual void OnPressed()
        {
            Pressed = true;
        }

        #region IIAPListenerInterface   
        public virtual void OnInitializeSuccess()
        {
            // The handler is attached only after a successful init, so a failed init leaves the
            // button without a click handler.
            button.onClick.AddListener(OnPressed);
            button.gameObject.SetActive(Active);
        }

        protected virtual void Update()
        {
            button.gameObject.SetActive (Active);
        }

        public virtual void OnInitializeFailure(InitializationFailureReason reason)
        {
        }


        /// <summary>
        /// Always returns false, after clearing any pending press.
        /// </summary>
        public virtual bool OnPurchaseComplete(string productId)
        {
            if (Pressed)
            {
                Pressed = false;
            }
            return false;
        }

        public virtual void OnPurchaseFailure(string productId, PurchaseFailureReason reason)
        {
            if (Pressed)
            {
                Pressed = false;
            }
        }

        public virtual void OnRestorePurchasesComplete(bool result)
        {
            if(Pressed)
            {
                Pressed = false;
            }
        }

        public virtual void OnInitializeFailure()
        {
            
        }
        #endregion

    }

    public class NoAdsPurchaseButton : IapButton
    {
        protected override void OnPressed()
        {
            base.OnPressed();

            // Both callbacks are null, so Pressed is cleared only by the listener methods above.
            IapManager.PurchaseNoAds(null, null);
        }        
    }

    public class RestorePurchasesButton : IapButton
    {
        /// <summary>
        /// Always false, so Update keeps this button hidden whatever the purchase state.
        /// </summary>
        protected override bool Active { get { return false; } }

        protected override void OnPressed()
        {
            base.OnPressed();

            IapManager.RestorePurchases(null);
        }
    }

}
