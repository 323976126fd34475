/*
 * Upgrade button that switches itself off once the castle has no next stage. It checks at Start
 * and again whenever CastleManager raises OnLastStage, subscribing after the base class's
 * OnEnable.
 */
using DallaVo.IdleCastle.Managers;
using UnityEngine;
using DallaVo.IdleCastle.Views;

namespace DallaVo.IdleCastle.Views
{
    public class CastleUpgradeButton : UpgradeButton
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            CastleManager.OnLastStage += HandleLastStage;
        }

        void Start()
        {
            if (!CastleManager.Instance.IsNextStageAvailable())
            {
                DisableButton();
            }
        }

        void HandleLastStage()
        {
            DisableButton();
        }

        private void DisableButton()
        {
            SetCanUseButton(false);
            EnableButton(false);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            CastleManager.OnLastStage -= HandleLastStage;
        }
    }
}
