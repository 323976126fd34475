/*
 * Copies the current and next level numbers and their bonus values from ProfileManager into
 * incremental UI nodes, and shows or dismisses the popup by activating its GameObject.
 */
using DallaVo.Ui;
using Template;
using TMPro;
using UnityEngine;

namespace MetaGame
{

    public class LevelInfoPopup : MonoBehaviour
    {
        
        public void Refresh(ProfileManager profileManager, UiDataPanelIncremental incrementalUI)
        {
            incrementalUI.levelInfoCurrentLevel.number = profileManager.CurrentLevel;
            incrementalUI.levelInfoNextLevel.number = profileManager.CurrentLevel + 1;

            // ProfileManager works out these bonuses as (level-1)*increment for the current level
            // and level*increment for the next. At level 3 with an increment of 3, that gives 6
            // and 9.
            incrementalUI.levelInfoCurrentUpgradeBonus.Override("" + profileManager.LevelUpgradeBonus);
            incrementalUI.levelInfoCurrentEarningsBonus.Override("" + profileManager.LevelCurrencyBonus);
            incrementalUI.levelInfoNextUpgradeBonus.Override("" + profileManager.NextLevelUpgradeBonus);
            incrementalUI.levelInfoNextEarningsBonus.Override("" + profileManager.NextLevelCurrencyBonus);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Dismiss()
        {
            gameObject.SetActive(false);
        }
    }
}
