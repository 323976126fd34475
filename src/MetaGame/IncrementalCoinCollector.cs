/*
 * Takes a payout request, saves the currency node, text transform and start amount, and activates
 * itself at a vertical offset. On its next Update it deactivates and tells the recorded
 * CollectDialogue, if there is one. ExecuteInEditMode lets Update also run in the editor. The
 * methods are virtual, so subclasses can replace this immediate finish.
 */
using DallaVo.Ui;
using UnityEngine;

namespace MetaGame
{
    [ExecuteInEditMode]
    public class IncrementalCoinCollector : MonoBehaviour
    {
		protected CollectDialogue collectDialogue;
        
		protected float animTime = 0;
		protected float animDuration = 0;
		protected double currentAmount = 0;

        protected UiDataStorageNodeStringValue currencyValue;
        protected RectTransform currencyText;

        public virtual void Collect(CollectDialogue cDialogue, UiDataStorageNodeStringValue currency, RectTransform currencyTextTransform, bool collectDouble, long startingAmount, long amount)
		{
			collectDialogue = cDialogue;

            currentAmount = startingAmount;
            currencyValue = currency;
            currencyText = currencyTextTransform;

            gameObject.SetActive(true);
			((RectTransform)transform).anchoredPosition = new Vector2(0, collectDouble ? -130 : 190);
		}

        /// <summary>
        /// Unlike Collect, this leaves collectDialogue unchanged, so any dialogue recorded by an
        /// earlier Collect is still the one notified.
        /// </summary>
        public virtual void CollectMidGame(UiDataStorageNodeStringValue currency, RectTransform currencyTextTransform, long startingAmount, long amount)
        {
            currentAmount = startingAmount;
            currencyValue = currency;
            currencyText = currencyTextTransform;

            gameObject.SetActive(true);
            ((RectTransform)transform).anchoredPosition = new Vector2(0, 190);
        }

        /// <summary>
        /// Update runs only while the object is active, so a collection ends on the first Update
        /// after activation.
        /// </summary>
        public virtual void Update()
        {
            OnCollectDone();
        }

        /// <summary>
        /// The dialogue is notified before deactivation. Because of the activeSelf check, repeated
        /// calls finish each collection only once.
        /// </summary>
        public virtual void OnCollectDone()
		{
			if (gameObject.activeSelf)
			{
                if (collectDialogue != null)
                    collectDialogue.CoinsCollected();
                gameObject.SetActive(false);
            }
		}
	}
}
