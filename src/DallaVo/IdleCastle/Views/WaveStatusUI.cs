/*
 * Wave progress bar driven by WaveManager and LevelManager events. Each wave start shows WAVE n,
 * resets the fill and the skull marker to zero and plays the intro animation. Progress events move
 * the fill and the skull together, and a wave end plays its animation and resets both. Fever mode
 * hides the bar through the animator's Hide flag, and the end of the fever wave shows it again.
 * Subscriptions last from OnEnable to OnDisable.
 */
using TMPro;
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public class WaveStatusUI : MonoBehaviour
    {
        [SerializeField]
        private DallaVo.Ui.DallaVoImage fillBar;
        [SerializeField]
        private RectTransform skullIcon;
        [SerializeField]
        private TextMeshProUGUI waveBarText;

        Animator animator;

        private void Awake() {
            animator = GetComponent<Animator>();

            // On devices that DeviceHelper flags as IsIPhoneX, the panel is moved 100 units down
            // from its anchored position, once, in Awake.
            if (DallaVo.Helper.DeviceHelper.IsIPhoneX) {
                RectTransform rectTransform = GetComponent<RectTransform>();
                rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x,
                    rectTransform.anchoredPosition.y - 100);
            }
        }

        private void OnEnable() {
            Managers.WaveManager.OnWaveProgress += HandleWaveProgress;
            Managers.WaveManager.OnEndOfWave += HandleEndOfWave;
            Managers.WaveManager.OnStartWave += HandleStartWave;
            Managers.WaveManager.OnEndOfFeverWave += HandleEndFeverMode;
            Managers.LevelManager.OnFeverMode += HandleFeverMode;
        }

        private void HandleEndFeverMode() {
            HideWaveProgressBar(false);
        }

        private void HandleFeverMode() {
            HideWaveProgressBar(true);
        }

        private void HandleStartWave(int wave) {
            // Built from the wave number, so wave 4 reads "WAVE 4".
            SetWaveText("WAVE " + wave);

            SetFillBar(0);
            SetSkullPosition(0);

            animator.SetTrigger("Intro");
        }

        private void HandleEndOfWave() {
            this.animator.SetTrigger("WaveEnd");

            SetFillBar(0);
            SetSkullPosition(0);
        }

        private void SetWaveText(string text) {
            waveBarText.text = text;
        }

        private void HandleWaveProgress(float progress) {
            SetFillBar(progress);
            SetSkullPosition(progress);
        }

        private void SetFillBar(float progress) {
            // progress is treated as a 0 to 1 fraction, the same value that sets the skull
            // position.
            fillBar.fillAmount = progress;
        }

        private void SetSkullPosition(float progress) {        
            // Mathf.Lerp clamps progress to 0..1, so the skull slides from x = -85 to x = 85 while
            // its y stays the same. Progress 0.5 places it at 0 and 0.25 at -42.5.
            skullIcon.anchoredPosition = new Vector2(Mathf.Lerp(-85F, 85, progress), skullIcon.anchoredPosition.y);
        }

        /// <summary>
        /// true hides the bar and false shows it; the animator carries out the transition.
        /// </summary>
        public void HideWaveProgressBar(bool on) {
            animator.SetBool("Hide", on);
        }

        private void OnDisable() {
            Managers.WaveManager.OnWaveProgress -= HandleWaveProgress;
            Managers.WaveManager.OnEndOfWave -= HandleEndOfWave;
            Managers.WaveManager.OnStartWave -= HandleStartWave;
            Managers.WaveManager.OnEndOfFeverWave -= HandleEndFeverMode;
            Managers.LevelManager.OnFeverMode -= HandleFeverMode;
        }
    }
}
