/*
 * Builds an inactive GameIdleTemplateInitialiser whose data lists one experiment per weight, with
 * mode i taking weight i, then checks which mode CurrentExperiment holds. Over 20 seeds, with
 * PlayerPrefs cleared each time, the weights 0, 30, 0, 70 only ever give the two modes that have
 * nonzero weight. After a pick, a second initialiser keeps that mode even when its weights point
 * elsewhere. A stored name that matches no mode gives None.
 */
using Game;
using Host;
using Template;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The experiment pick of the idle initialiser: drawn by weight, then kept in PlayerPrefs.</summary>
    public class ExperimentTests
    {
        private static GameIdleTemplateInitialiser Initialiser(params int[] weights)
        {
            var experiments = new IdleTemplateInitialiser.Experiment[weights.Length];
            for (int i = 0; i < weights.Length; i++)
            {
                experiments[i] = new IdleTemplateInitialiser.Experiment
                {
                    mode = (GameIdleTemplateInitialiser.ExperimentMode)i,
                    probability = weights[i],
                    metaDataStorage = null,
                };
            }
            var holder = new GameObject("Initialiser");
            // The GameObject is already inactive when Build.Add attaches the initialiser and its
            // data.
            holder.SetActive(false);
            return Build.Add<GameIdleTemplateInitialiser>(holder, "embeddedData",
                Build.So<IdleTemplateInitialiserData>("experimentList", experiments));
        }

        [Fact]
        public void OnlyWeightedExperimentsArePickedAndThePickIsKept()
        {
            World.Fresh();
            for (int seed = 0; seed < 20; seed++)
            {
                PlayerPrefs.DeleteAll();
                // Each seed fixes UnityEngine.Random, so the 20 draws repeat the same way on every
                // run.
                UnityEngine.Random.InitState(seed);
                var mode = Initialiser(0, 30, 0, 70).CurrentExperiment.mode;
                Assert.True(mode == GameIdleTemplateInitialiser.ExperimentMode.DayTwoRetention
                    || mode == GameIdleTemplateInitialiser.ExperimentMode.DayTwoRetentionFast, mode.ToString());
            }

            PlayerPrefs.DeleteAll();
            Assert.Equal(GameIdleTemplateInitialiser.ExperimentMode.DayTwoRetentionSlow, Initialiser(0, 0, 1, 0).CurrentExperiment.mode);
            // PlayerPrefs were not cleared after the previous line, so the Slow pick is kept
            // although only mode 0 has weight here.
            Assert.Equal(GameIdleTemplateInitialiser.ExperimentMode.DayTwoRetentionSlow, Initialiser(1, 0, 0, 0).CurrentExperiment.mode);

            // The stored pick is read back by name; this one matches no mode, so the result is
            // None even though mode 1 is weighted.
            PlayerPrefs.SetString("TemplateInitialiser_Experiment", "Withdrawn");
            Assert.Equal(GameIdleTemplateInitialiser.ExperimentMode.None, Initialiser(0, 1, 0, 0).CurrentExperiment.mode);
        }
    }
}
