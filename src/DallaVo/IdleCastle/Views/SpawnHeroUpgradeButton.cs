/*
 * Hero-spawn upgrade button that also needs a free castle slot. It is enabled only when the player
 * can afford the cost and CastleManager reports an available slot. The check runs at start, after
 * each press and whenever HeroManager raises OnHasSlots.
 */
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public class SpawnHeroUpgradeButton : UpgradeButton
    {
        protected override void OnEnable() {
            base.OnEnable();
            Managers.HeroManager.OnHasSlots += HandleSlots;
        }

        void HandleSlots(bool hasSlots) {
            SetCanUseButton(hasSlots);
            HandlePlayerCurrencyChange(Managers.LevelManager.Instance.GetPlayerCurrency());
        }

        private void Start() {
            HandleSlots(CheckIfSlotAvailable());
        }

        /// <summary>
        /// This writes the result into canUseButton, and HandleSlots then sets it again to the same
        /// value.
        /// </summary>
        private bool CheckIfSlotAvailable() {
            SetCanUseButton(Managers.CastleManager.Instance.CastleHasAvailableSlots());
            return canUseButton;
        }

        /// <summary>
        /// base.ButtonPressed charges the player and raises the cost before the recheck, so
        /// availability is judged against the new price.
        /// </summary>
        public override void ButtonPressed() {
            base.ButtonPressed();
            HandleSlots(CheckIfSlotAvailable());
        }

        protected override void OnDisable() {
            base.OnDisable();
            Managers.HeroManager.OnHasSlots -= HandleSlots;
        }
    }
}
