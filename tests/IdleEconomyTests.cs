/*
 * Plays the idle economy through IdleRun by pressing named menu elements and reading the screen
 * description that Screen returns. It then checks IdleGameManager's currency, levels, upgrades and
 * settings. Some tests seed PlayerPrefs in a fresh folder before the run starts, to imitate a
 * crash, a stretch offline or an earlier offer. Others restart on the same folder to check what
 * was kept. EpochNow supplies the Unix seconds those keys hold, and LevelUpAvailable kills
 * monsters until a level-up can be taken.
 */
using System;
using System.Globalization;
using System.Linq;
using DallaVo.IdleCastle.Managers;
using DallaVo.IdleCastle.Views;
using Game;
using Host;
using Template;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The idle economy of the idle start, through its main menu panel as the player presses it.</summary>
    public class IdleEconomyTests
    {
        private static int Heroes()
        {
            return UnityEngine.Object.FindObjectsOfType<Hero>().Length;
        }

        private static int EpochNow()
        {
            // Seconds since the Unix epoch, truncated by the int cast.
            return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>A new run whose monsters are killed until a level-up is available, with the currency and the level-up reward then.</summary>
        private static IdleRun LevelUpAvailable(out double currency, out double reward)
        {
            var run = new IdleRun(seconds: 2f);
            // Fails if no level-up becomes available within 30 s of kills. The currency and reward
            // are captured at that moment, so later checks can add the reward to them.
            Assert.True(run.KillUntil(() => run.Idle.LevelUpAvailable, 30f));
            currency = run.Idle.Currency;
            reward = run.Idle.LevelUpReward;
            return run;
        }

        [Fact]
        public void BootLinksTheCastleToTheIdleEconomyOfThePickedExperiment()
        {
            var run = new IdleRun(seconds: 2f);

            Assert.NotNull(run.Idle);
            // The initialiser's GameManager is the very object the run exposes as Idle, and the
            // stored experiment names a mode found in ExperimentList.
            Assert.Same(run.Initialiser.GameManager, run.Idle);
            string picked = PlayerPrefs.GetString("TemplateInitialiser_Experiment");
            Assert.Contains(run.Initialiser.ExperimentList, e => e.mode.ToString() == picked);
            // A new save starts with 50 currency.
            Assert.Equal(50.0, run.Idle.Currency);
        }

        [Fact]
        public void UpgradesAreBoughtWithCurrencyOnlyWhenAffordableAndDriveTheCastle()
        {
            var run = new IdleRun(seconds: 2f);
            IdleGameManager idle = run.Idle;
            int heroes = Heroes();
            // ProcessingRate starts disabled, so pressing it leaves its level at 0.
            Assert.Contains("menuButton[ProcessingRate]: [button, disabled]", run.Screen());

            run.Press("menuButton[ProcessingRate]");
            Assert.Equal(0, idle.GetUpgradeLevel(IdleUpgrade.ProcessingRate, 0));

            double recruit = idle.GetUpgradeCost(IdleUpgrade.ProcessingCapacity2, 0);
            var log = new System.IO.StringWriter();
            System.IO.TextWriter console = Console.Out;
            // Console output is captured during the purchase to find the analytics design event
            // line for this upgrade. The original writer is restored in finally.
            Console.SetOut(log);
            try
            {
                run.Press("menuButton[ProcessingCapacity2]");
            }
            finally
            {
                Console.SetOut(console);
            }
            run.Wait(0.2f);
            Assert.Equal(50.0 - recruit, idle.Currency, 6);
            Assert.Contains("[GameAnalytics] design Upgrade:ProcessingCapacity2:2", log.ToString());
            // Buying ProcessingCapacity2 costs its level-0 price and recruits one hero.
            Assert.Equal(heroes + 1, Heroes());

            // With 1000 debug money, ProcessingRate is bought, which must shorten the global
            // reload time. ProcessingCapacity1 is bought too, which must raise Castle_Level to 1.
            idle.DebugMoney = 1000.0;
            float reload = run.Level.GetComponent<HeroManager>().GetGlobalReloadTime();
            run.Press("menuButton[ProcessingRate]");
            run.Press("menuButton[ProcessingCapacity1]");
            run.Wait(0.5f);
            Assert.True(run.Level.GetComponent<HeroManager>().GetGlobalReloadTime() < reload);
            Assert.Equal(1, PlayerPrefs.GetInt("Castle_Level"));
        }

        [Fact]
        public void ProgressAndRecruitedHeroesAreRestoredAfterQuit()
        {
            var run = new IdleRun(seconds: 2f);
            run.Press("menuButton[ProcessingCapacity2]");
            run.Idle.DebugMoney = 123.0;
            run.Wait(0.2f);
            double currency = run.Idle.Currency;
            int heroes = Heroes();

            // A second run on the same folder, as after quitting, with its first two seconds
            // played.
            run = new IdleRun(run.Folder, 2f);

            // Kills in the new run's first two seconds may pay a little more.
            Assert.InRange(run.Idle.Currency, currency, currency + 100.0);
            Assert.Equal(1, run.Idle.GetUpgradeLevel(IdleUpgrade.ProcessingCapacity2, 0));
            Assert.Equal(heroes, Heroes());
        }

        [Fact]
        public void LevelUpWithTheRewardedAdvertPaysTheMultipliedReward()
        {
            var run = LevelUpAvailable(out double currency, out double reward);
            IdleGameManager idle = run.Idle;

            run.Press("levelUpButton");
            run.Press("levelUp.multiplierButton");
            Assert.True(run.WaitUntil(() => run.Screen().Contains("menuStateSelector: state=LevelUp2"), 2f));
            run.Press("levelUp.collectButton");
            run.Wait(0.2f);

            Assert.Equal(1, idle.Level);
            Assert.Equal(0, idle.Xp);
            // With the advert watched, the payout is reward × LevelUpAdvertMultiplier. For
            // example, a reward of 40 with a multiplier of 3 adds 120, while Xp returns to 0.
            Assert.Equal(currency + reward * idle.LevelUpAdvertMultiplier, idle.Currency, 6);
        }

        [Fact]
        public void OfflineEarningsArePaidOnResumeUpToTheCap()
        {
            var run = new IdleRun(seconds: 2f);
            IdleGameManager idle = run.Idle;
            // Backdates the saved offline time by the given seconds while paused, so that resuming
            // shows the offline reward. Collecting moves all deferred currency into Currency, and
            // the amount is returned.
            double Offline(int seconds)
            {
                Engine.Pause(true);
                PlayerPrefs.SetInt("IdleGameManager_OfflineTime", EpochNow() - seconds);
                Engine.Pause(false);
                run.Wait(0.2f);
                Assert.Contains("menuStateSelector: state=OfflineRewards1", run.Screen());
                double deferred = idle.DeferredCurrency;
                double before = idle.Currency;
                run.Press("offlineReward.collectButton");
                run.Wait(0.5f);
                Assert.Equal(before + deferred, idle.Currency, 6);
                Assert.Equal(0.0, idle.DeferredCurrency);
                return deferred;
            }

            double hour = Offline(3600);
            double day = Offline(86400);
            double twoDays = Offline(2 * 86400);

            Assert.True(hour > 0);
            // A day pays 24 times an hour, so earnings grow linearly up to then. Two days pay the
            // same as one, so the cap is reached at one day.
            Assert.Equal(24.0, day / hour, 1);
            Assert.Equal(day, twoDays, 6);
        }

        [Fact]
        public void CurrencyLeftDeferredByACrashIsPaidAtTheNextStart()
        {
            string folder = World.Fresh();
            // Currency 40 with 500 deferred and the offline time set to now, imitating a run that
            // stopped before collecting. The next start must pay both, 540, plus at most 100 from
            // kills.
            PlayerPrefs.SetString("IdleGameManager_Currency", "40");
            PlayerPrefs.SetString("IdleGameManager_DeferredCurrency", "500");
            PlayerPrefs.SetInt("IdleGameManager_OfflineTime", EpochNow());
            PlayerPrefs.Save();

            var run = new IdleRun(folder, 2f);

            // Kills in the first two seconds may pay a little more.
            Assert.InRange(run.Idle.Currency, 540.0, 640.0);
            Assert.Equal(0.0, run.Idle.DeferredCurrency, 3);
        }

        [Fact]
        public void OpportunitiesAreOfferedOutsideTheirLockoutAndARewardIsPaidAfterItsAdvert()
        {
            string folder = World.Fresh();
            // Records an offer of timed_income_boost_1 at the current time before the run starts.
            // With that record, the screen must show the boost advert expanded, the multiplier
            // advert not expanded, and the bounce advert on.
            PlayerPrefs.SetInt("IdleGameOpportunityManager_Offered_timed_income_boost_1", EpochNow());
            PlayerPrefs.Save();
            var run = new IdleRun(folder, 2f);
            string screen = run.Screen();
            Assert.Contains("boostAdvertLayoutElement: expanded=True", screen);
            Assert.DoesNotContain("multiplierAdvertLayoutElement: expanded=True", screen);
            Assert.Contains("bounceAdvertSelector: state=On", screen);
            double currency = run.Idle.Currency;

            run.Press("bounceAdvertButton");
            run.Wait(0.5f);

            // The bounce reward is 5 × Volume × ProductValue: for example, a volume of 2 and a
            // product of 3 pay 30. The selector then turns off.
            Assert.Equal(currency + 5.0 * run.Idle.Volume * run.Idle.ProductValue, run.Idle.Currency, 6);
            Assert.Contains("bounceAdvertSelector: state=Off", run.Screen());
        }

        [Fact]
        public void AnAcceptedIncomeBoostDoublesWhatAKillPays()
        {
            var run = new IdleRun(seconds: 2f);
            run.Press("boostAdvertButton");
            run.Wait(0.5f);
            // The accepted boost sets ProductMultiplier to 2. One plain Monster kill must then add
            // twice ProductValue, checked straight after the kill with no wait.
            Assert.Equal(2.0, run.Idle.OpportunityManager.ProductMultiplier);
            double currency = run.Idle.Currency;

            run.Alive().First(m => m.GetType() == typeof(Monster)).TakeDamage(1e6f);

            Assert.Equal(currency + 2.0 * run.Idle.ProductValue, run.Idle.Currency, 6);
        }

        [Fact]
        public void WorldsAndOrnamentsUnlockByLevelAndOrnamentsCostCurrency()
        {
            var run = new IdleRun(seconds: 2f);
            IdleGameManager idle = run.Idle;
            // Nothing can be unlocked at the start. Level 5 and 1000 debug money are then set
            // before using the menus.
            Assert.False(idle.CanUnlockOrnament("banner", 0));
            Assert.False(idle.CanUnlockWorld(1));
            idle.Level = 5;
            idle.DebugMoney = 1000.0;
            run.Wait(0.2f);

            run.Press("ornamentsMenuButton");
            // The cost is read after the first press on the banner, and only the second press is
            // checked against it.
            run.Press("menuButton[banner]");
            double cost = idle.GetOrnamentUpgradeCost("banner", 0);
            double currency = idle.Currency;
            run.Press("menuButton[banner]");
            run.Wait(0.2f);
            Assert.Equal(currency - cost, idle.Currency, 6);
            Assert.Equal(1, idle.GetOrnamentLevel("banner", 0));
            run.Press("worldsMenuButton");
            run.Press("menuButton[1]");
            run.Wait(0.2f);
            Assert.True(idle.GetWorldUnlocked(1));
        }

        [Fact]
        public void SoundAndHapticSettingsAreToggledAndKept()
        {
            var run = new IdleRun(seconds: 2f);
            run.Press("settingsButton");
            run.Press("soundButton");
            run.Press("hapticButton");
            run.Wait(0.1f);
            // Sound off must mute the AudioListener and haptics off must clear
            // HapticFeedback.enabled. A run on the same folder must read both back as off.
            Assert.Equal(0f, AudioListener.volume);
            Assert.False(HapticFeedback.enabled);

            run = new IdleRun(run.Folder, 2f);

            Assert.False(run.Idle.SoundEnabled);
            Assert.False(run.Idle.HapticEnabled);
            Assert.Contains("soundEnabledSelector: state=Off", run.Screen());
            Assert.Contains("hapticEnabledSelector: state=Off", run.Screen());
        }

        [Fact]
        public void ACancelledRewardedAdvertLevelsUpWithoutTheMultiplier()
        {
            var run = LevelUpAvailable(out double currency, out double reward);
            IdleGameManager idle = run.Idle;
            // The advert result is static, so it is set back to Complete in finally for later
            // tests.
            IronSourceAdvertPlatform.Result = IronSourceAdvertPlatform.DisplayResult.Cancel;
            try
            {
                run.Press("levelUpButton");
                run.Press("levelUp.multiplierButton");
                run.Wait(0.5f);
            }
            finally
            {
                IronSourceAdvertPlatform.Result = IronSourceAdvertPlatform.DisplayResult.Complete;
            }

            Assert.Equal(1, idle.Level);
            // A cancelled advert still levels up, paying the plain reward with no multiplier, and
            // the LevelUp2 state is not shown.
            Assert.Equal(currency + reward, idle.Currency, 6);
            Assert.DoesNotContain("menuStateSelector: state=LevelUp2", run.Screen());
        }
    }
}
