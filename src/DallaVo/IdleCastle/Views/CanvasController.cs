/*
 * Shows the upgrade menu when the castle is tapped, subscribing to the static InputManager event
 * while enabled and unsubscribing when disabled.
 */
using DallaVo.IdleCastle.Managers;
using UnityEngine;
using DG.Tweening;

namespace DallaVo.IdleCastle.Views
{
    public class CanvasController : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup upgradeMenu;

        private void OnEnable()
        {
            InputManager.OnCastleTapped += handleCastleTapped;
        }

        private void handleCastleTapped()
        {
            EnableUpgradeMenu(true);
        }

        private void OnDisable()
        {
            InputManager.OnCastleTapped -= handleCastleTapped;
        }

        public void EnableUpgradeMenu(bool on)
        {
            float makeAlpha = 0f;

            if(on)
            {
                makeAlpha = 1f;
            }

            // The interaction flags change only when the 0.3 s fade ends, so a closing menu still
            // takes clicks while it fades and an opening one takes none until fully visible.
            upgradeMenu.DOFade(makeAlpha, 0.3f).OnComplete(() =>
            {
                upgradeMenu.interactable = on;
                upgradeMenu.blocksRaycasts = on;
            });
        }
    }
}
