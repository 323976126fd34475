/*
 * Runs a Slider that spans the current level's start score to its target score, with marker panels
 * for the current and best scores placed along it. Init caches the nodes and the Slider.
 * UpdateAllScores refreshes the range and both markers, while UpdateCurrentScore moves only the
 * current-score marker.
 */
using DallaVo.Ui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MetaGame
{
    public class ScoreBar : MonoBehaviour
    {
        [SerializeField]
        DistancePanel currentScorePanel;
        [SerializeField]
        DistancePanel bestScorePanel;

        UiDataStorageNodeNumberText currentScore;
        UiDataStorageNodeNumberText bestScore;
        Slider slider;

        UiDataStorageNodeNumberText startScore;
        UiDataStorageNodeNumberText targetScore;

        ProfileManager profileManager;

        public void Init(ProfileManager profileManager, Template.UiDataPanelIncremental incrementalUI)
        {
            this.profileManager = profileManager;
            this.startScore = incrementalUI.topBarStartScore;
            this.targetScore = incrementalUI.topBarTargetScore;
            this.currentScore = incrementalUI.currentScore;
            this.bestScore = incrementalUI.bestScore;
            this.slider = GetComponent<Slider>();
        }

        public void UpdateAllScores(float score)
        {
            startScore.number = profileManager.StartScore;
            targetScore.number = profileManager.TargetScore;

            // The range is set before the value so the slider clamps the score into the new range.
            slider.minValue = profileManager.StartScore;
            slider.maxValue = profileManager.TargetScore;
            slider.value = score;

            currentScorePanel.SetText((int)score, currentScore);
            // With start 500, target 1500 and score 1000, the normalized value is 0.5, which puts
            // the marker halfway.
            currentScorePanel.SetPosition(slider.normalizedValue);

            bestScorePanel.gameObject.SetActive(profileManager.BestScore > 0);
            bestScorePanel.SetText(profileManager.BestScore, bestScore);
            // The best score is not on the slider, so its fraction is worked out directly. With a
            // best of 2000 in a 500..1500 range the fraction is 1.5, which SetPosition clamps to
            // the right edge.
            bestScorePanel.SetPosition((profileManager.BestScore - profileManager.StartScore) / (profileManager.TargetScore - profileManager.StartScore));
        }

        public void UpdateCurrentScore(float score)
        {
            // Depends on the range set by an earlier UpdateAllScores.
            slider.value = score;
            currentScorePanel.SetText((int)score, currentScore);
            currentScorePanel.SetPosition(slider.normalizedValue);
        }
    }
}
