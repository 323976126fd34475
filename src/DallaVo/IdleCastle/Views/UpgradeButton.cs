/*
 * Priced UI button that tracks the player's currency. Each LevelManager currency change enables
 * the button when the player has at least cost and canUseButton is true, and tints the cost image
 * to match. Pressing charges the current cost, raises the cost by one costIncreaseMultiple-th and
 * updates the label. Subclasses add conditions through canUseButton and may override the press and
 * pricing steps.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DallaVo.IdleCastle.Views
{
    public class UpgradeButton : MonoBehaviour
    {
        [SerializeField]
        protected int cost = 100;

        [SerializeField]
        private Image costImage;

        [SerializeField]
        private Text costText;

        [SerializeField]
        private Color availableColour, unavailableColour;

        [SerializeField]
        protected int costIncreaseMultiple = 10;

        [SerializeField]
        private Button button;

        protected bool canUseButton = true;

        private void Awake() {
            var b = GetComponent<Button>();

            SetCostText(cost);
        }

        virtual protected void OnEnable() {
            Managers.LevelManager.OnSetCurrency += HandlePlayerCurrencyChange;
        }

        protected void HandlePlayerCurrencyChange(int currency) {
            // An exactly equal amount counts as affordable: currency 100 against a cost of 100
            // enables the button.
            if (currency >= cost && canUseButton)
                EnableButton(true);
            else
                EnableButton(false);
        }

        protected void EnableButton(bool value) {
            button.interactable = value;

            if (value) {
                SetCostImageColour(availableColour);
            } else {
                SetCostImageColour(unavailableColour);
            }
        }

        void SetCostImageColour(Color c) {
            costImage.color = c;
        }

        protected virtual void OnDisable() {
            Managers.LevelManager.OnSetCurrency -= HandlePlayerCurrencyChange;
        }

        virtual public void ButtonPressed() {        
            // The charge uses the old cost, before CalculateNewCost raises it.
            Managers.LevelManager.Instance.TakeFromPlayerCurrency(cost);
            CalculateNewCost();
        }

        virtual protected void CalculateNewCost() {
            // Uses integer division: with a multiple of 10, a cost of 100 becomes 110 and then
            // 121. Any cost below the multiple gains 0, so a cost of 9 never grows, and a multiple
            // of 0 throws DivideByZeroException.
            var c = (cost / costIncreaseMultiple) + cost;

            SetCost(c);
        }

        virtual public void SetCost(int amount) {
            this.cost = amount;
            SetCostText(cost);
        }

        private void SetCostText(int cost) {
            // Shows a dollar sign followed by the number, such as $110.
            costText.text = "$" + cost.ToString();
        }

        protected void SetCanUseButton(bool v) {
            canUseButton = v;
        }
    }
}
