/*
 * Level-up dialogue: it chooses a title by level, sets the badge, and shows the bonuses at their
 * values before the level-up. After delayNumbersIncrement it counts them up to the new values over
 * incrementTime. ShowUIPanel saves the UI panel and the meta-game manager that the text helpers
 * and HideUIPanel rely on, so it must be called first. HideUIPanel tells the manager the panel was
 * dismissed.
 */
using DallaVo.Ui;
using Template;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

namespace MetaGame
{
    public class PlayerLevelUpController : MonoBehaviour
    {
        private Animation anim;
		private const string HidePanel = "anim_ui_dialogue_hide";
		private const string ShowPanel = "anim_ui_dialogue_show";

		[SerializeField]
		StringsList levelUpTitles;

        private UiDataPanelIncremental incrementalUI;
        private MetaGameManager metagameManager;
        [SerializeField] float delayNumbersIncrement;
        [SerializeField] float incrementTime;

        void EnableUIPanel(bool toggle)
        {
            incrementalUI.levelUpCanvas.interactable.Value = toggle;
            incrementalUI.levelUpCanvas.blocksRaycasts.Value = toggle;
        }

        public void ShowUIPanel(LevelUpInfo levelUpinfo, UiDataPanelIncremental incrementalUI, MetaGameManager metaManager)
        {
            this.incrementalUI = incrementalUI;
            this.metagameManager = metaManager;

            // Levels start at 1, so level 1 uses entry 0. GetString clamps the index, so levels
            // past the end of the list reuse the last title.
            incrementalUI.levelUpTitle.text.Value = levelUpTitles.GetString(levelUpinfo.level - 1);
            incrementalUI.levelUpBadgeLevelText.text.Value = levelUpinfo.level.ToString();
            UpdateUpgrade0Text(levelUpinfo.currentUpgrade0Bonus - levelUpinfo.upgrade0PercentIncrement);
            UpdateCurrencyText(levelUpinfo.currentCurrencyBonus - levelUpinfo.currencyPercentIncrement);

            anim = GetComponent<Animation>();
            // Turning the object off and on makes it active, which Unity requires before
            // StartCoroutine can start a coroutine on it.
            gameObject.SetActive(false);
            gameObject.SetActive(true);

            StartCoroutine(LerpLevelIncrease(levelUpinfo));
            EnableUIPanel(true);
            anim.Play(ShowPanel);
            
        }

        public void HideUIPanel()
        {
            EnableUIPanel(false);
            anim.Play(HidePanel);
            metagameManager.LevelUpPanelDismissed();
        }

        /// <summary>
        /// Example with a current bonus of 9, an increment of 3 and incrementTime 1: the text
        /// starts at 6, and at time 0.5 it shows (int)7.5=7. When time passes incrementTime the
        /// loop ends and the exact final values are written.
        /// </summary>
        IEnumerator LerpLevelIncrease(LevelUpInfo levelUpinfo)
        {
            float time = 0;

            yield return new WaitForSeconds(delayNumbersIncrement);

            while (time <= incrementTime)
            {
                // Time is added before sampling, so the first animated frame is already past the
                // starting value.
                time += Time.deltaTime;
                var nT = Mathf.InverseLerp(0, incrementTime, time); 
                UpdateUpgrade0Text((int)Mathf.Lerp(levelUpinfo.currentUpgrade0Bonus - levelUpinfo.upgrade0PercentIncrement, levelUpinfo.currentUpgrade0Bonus, nT));
                UpdateCurrencyText((int)Mathf.Lerp(levelUpinfo.currentCurrencyBonus - levelUpinfo.currencyPercentIncrement, levelUpinfo.currentCurrencyBonus, nT));
                yield return null;
            }

            UpdateUpgrade0Text(levelUpinfo.currentUpgrade0Bonus);
            UpdateCurrencyText(levelUpinfo.currentCurrencyBonus);

            yield return null;
        }

        void UpdateUpgrade0Text(int value)
        {
            incrementalUI.levelUpUpgradeBonusValue.Override("" + value);
        }

        void UpdateCurrencyText(int value)
        {
            incrementalUI.levelUpCurrencyBonusValue.Override("" + value);
        }

    }

}
