/*
 * Drives the incremental start through its tap mini-game and checks the text that Screen returns
 * together with the profile's state. The tests cover the collect dialogue's single and doubled
 * rewards, the score bar and best score, upgrade purchases and their persistence in the run's
 * folder, the level-up panel and the level info panel. A nested run class adds helpers to play a
 * round and to read the reward the dialogue shows.
 */
using System.Text.RegularExpressions;
using Host;
using Host.Incremental;
using MetaGame;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The MetaGame kit through the host's `incremental` start and its tap mini-game.</summary>
    public class IncrementalTests
    {
        private class IncrementalRun : Run
        {
            public IncrementalRun(string folder = null) : base(new IncrementalStart(), folder, 2f)
            {
            }

            /// <summary>
            /// Looked up through the scene's TapMiniGame on each access, so it always reflects the
            /// current run's profile.
            /// </summary>
            public ProfileManager Profile { get { return UnityEngine.Object.FindObjectOfType<TapMiniGame>().Meta.ProfileManager; } }

            public long Coins { get { return Profile.GetCurrency(CurrencyId.Coins); } }

            /// <summary>Plays a round of the mini-game with some taps, to its collect dialogue.</summary>
            public void Round(int taps = 0)
            {
                Click("Canvas/Play");
                for (int i = 0; i < taps; i++)
                {
                    // Every tap goes to the same screen point and adds to the round's score.
                    Program.Tap(Start, new Vector2(540f, 960f));
                }
                // Waits long enough for the round to end and its collect dialogue to show.
                Wait(12f);
            }

            public long Reward()
            {
                // If the dialogue line is absent, the group's value is empty and long.Parse
                // throws, so the test fails instead of getting a reward.
                return long.Parse(Regex.Match(Screen(), "collect dialogue: shown, reward (\\d+)").Groups[1].Value);
            }
        }

        [Fact]
        public void TheCollectDialoguePaysTheRewardOrTwiceItAfterTheRewardedAdvertOfferedAgainAfterACancel()
        {
            var run = new IncrementalRun();
            run.Round();
            long first = run.Reward();
            Assert.True(first > 0);
            // The advert is set to cancel before double is pressed, so that press pays nothing and
            // the dialogue stays up for a plain collect.
            IronSourceAdvertPlatform.Result = IronSourceAdvertPlatform.DisplayResult.Cancel;
            try
            {
                run.Press("collectDoubleButton");
                run.Wait(2f);
            }
            finally
            {
                // Restored in finally because the result is static and would otherwise leak into
                // later tests if the press threw.
                IronSourceAdvertPlatform.Result = IronSourceAdvertPlatform.DisplayResult.Complete;
            }
            run.Click("Canvas/CollectDialogue/Collect");
            run.Wait(2f);
            // Coins equal first exactly, which shows that the cancelled double added nothing.
            Assert.Equal(first, run.Coins);
            Assert.Contains("collect dialogue: hidden", run.Screen());

            run.Round();
            long second = run.Reward();
            run.Press("collectDoubleButton");
            run.Wait(2f);

            // Doubling pays twice the second reward on top of the first: with first 10 and second
            // 12, the total is 10 + 24 = 34.
            Assert.Equal(first + 2 * second, run.Coins);
            Assert.Contains("collect dialogue: hidden", run.Screen());
        }

        [Fact]
        public void TheScoreBarFollowsTheRoundAndKeepsTheBest()
        {
            var run = new IncrementalRun();
            TapMiniGame game = UnityEngine.Object.FindObjectOfType<TapMiniGame>();
            run.Click("Canvas/Play");
            run.Wait(5f);
            Assert.Contains("score bar: 0..500 at " + Mathf.RoundToInt(game.Score) + " ", run.Screen());

            run.Wait(7f);

            // After the round ends, the bar still shows the final score, and both the best-score
            // text and the stored high score match it.
            Assert.Contains("score bar: 0..500 at " + Mathf.RoundToInt(game.Score) + " ", run.Screen());
            Assert.Contains("bestScore: text=\"" + game.Meta.GetHighScore() + "\"", run.Screen());
            Assert.Equal(Mathf.RoundToInt(game.Score), game.Meta.GetHighScore());
        }

        [Fact]
        public void UpgradesAreBoughtWithCoinsOnlyWhenAffordableAndTheProfileIsKept()
        {
            var run = new IncrementalRun();
            long cost = run.Profile.GetUpgradeCost(UpgradeId.Upgrade0);
            run.Click("Canvas/Upgrades/Upgrade0");
            // With no coins, the click leaves the level at 1 and the coins at 0, so nothing was
            // bought.
            Assert.Equal(1, run.Profile.GetUpgradeLevel(UpgradeId.Upgrade0));
            Assert.Equal(0, run.Coins);

            run.Round();
            run.Click("Canvas/CollectDialogue/Collect");
            run.Wait(2f);
            long coins = run.Coins;
            run.Click("Canvas/Upgrades/Upgrade0");

            Assert.Equal(2, run.Profile.GetUpgradeLevel(UpgradeId.Upgrade0));
            Assert.Equal(coins - cost, run.Coins);
            Assert.True(run.Profile.GetUpgradeCost(UpgradeId.Upgrade0) > cost);

            // A new run on the same folder reloads the saved profile, which must still hold the
            // bought level and the remaining coins.
            run = new IncrementalRun(run.Folder);
            Assert.Equal(2, run.Profile.GetUpgradeLevel(UpgradeId.Upgrade0));
            Assert.Equal(coins - cost, run.Coins);
        }

        [Fact]
        public void ReachingTheTargetScoreShowsTheLevelUpPanelUntilContinued()
        {
            var run = new IncrementalRun();
            // Twenty taps reach the target score, so collecting raises the current level to 2.
            run.Round(taps: 20);
            run.Click("Canvas/CollectDialogue/Collect");
            run.Wait(3f);
            Assert.Contains("level-up panel: shown", run.Screen());
            Assert.Equal(2, run.Profile.CurrentLevel);

            run.Click("Canvas/LevelUp/Continue");
            run.Wait(2f);

            Assert.Contains("level-up panel: hidden", run.Screen());
            // The search starts at the level-up panel's line, so the hide clip must be reported
            // there or after it, not for a dialogue listed earlier.
            Assert.Contains("last clip anim_ui_dialogue_hide", run.Screen().Substring(run.Screen().IndexOf("level-up panel")));
        }

        [Fact]
        public void TheLevelInfoOpensAndCloses()
        {
            var run = new IncrementalRun();
            run.Click("Canvas/TopBar/LevelButton");
            Assert.Contains("level info: shown", run.Screen());
            // On a fresh profile, the panel names 2 as the next level.
            Assert.Contains("levelInfoNextLevel: text=\"2\"", run.Screen());

            run.Click("Canvas/LevelInfo/Close");
            run.Wait(1f);

            Assert.Contains("level info: hidden", run.Screen());
        }
    }
}
