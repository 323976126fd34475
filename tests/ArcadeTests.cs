/*
 * Drives the arcade game from start to finish through an ArcadeRun. Each test presses menu buttons
 * by name, clicks in-game buttons, advances time with Wait, then checks the game manager's Status
 * text and counters and the text that Screen returns. Play clicks its buttons in the order given,
 * then waits one second, so a sequence of taps and misses has settled before the checks that
 * follow it. Engine.Pause switches the background state; the last test reads the screen around it
 * to see the scheduled notifications. Each test builds its own new ArcadeRun.
 */
using System;
using System.Linq;
using Host.Arcade;
using Template;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The arcade lineage of the template, through the host's `arcade` start and its minimal game.</summary>
    public class ArcadeTests
    {
        private class ArcadeRun : Run
        {
            public ArcadeRun(string folder = null) : base(new ArcadeStart(), folder, 3f)
            {
            }

            /// <summary>
            /// Looked up again on every read, so it returns whichever ArcadeGameManager is in the
            /// scene at that moment, or null if there is none.
            /// </summary>
            public ArcadeGameManager Game { get { return UnityEngine.Object.FindObjectOfType<ArcadeGameManager>(); } }

            /// <summary>
            /// Clicks each named button under GameCanvas in the order given, then waits one second
            /// so the game reacts before the caller checks it. Called with no names, it only waits.
            /// </summary>
            public void Play(params string[] buttons)
            {
                foreach (string button in buttons)
                {
                    Click("GameCanvas/" + button);
                }
                Wait(1f);
            }
        }

        [Fact]
        public void AGameStartsFromTheMainMenuAndEndsBackOnItWithTheScoreKept()
        {
            var run = new ArcadeRun();
            run.Press("startButton");
            run.Wait(1f);
            Assert.StartsWith("playing, score 0", run.Game.Status);

            // Three taps score 3. The miss brings up the continue offer, and the next line
            // declines it; after two seconds the main menu shows previousScore 3, and the game
            // counts as one game played.
            run.Play("Tap", "Tap", "Tap", "Miss");
            run.Press("noThanksButton");
            run.Wait(2f);

            Assert.StartsWith("not playing", run.Game.Status);
            Assert.Equal(3, run.Game.HighScore);
            Assert.Equal(1, run.Game.TotalGamesPlayed);
            Assert.Contains("previousScore: text=\"3\"", run.Screen());
            Assert.Contains("startButton: [button]", run.Screen());
        }

        [Fact]
        public void TheContinueOfferResumesTheGameAfterARewardedAdvert()
        {
            var run = new ArcadeRun();
            run.Press("startButton");
            run.Play("Tap", "Tap", "Miss");
            // After two taps and a miss, the continue panel's state lists Skip, Continue and
            // SkipIap.
            Assert.Contains("continueState: state=Skip|Continue|SkipIap", run.Screen());

            run.Press("continueButton");
            run.Wait(1f);

            // Continuing resumes the same game: score and high score stay at 2 and lives read 1.
            // TotalGamesPlayed stays 0 because this game has not ended.
            Assert.StartsWith("playing, score 2, high score 2, lives 1", run.Game.Status);
            Assert.Equal(0, run.Game.TotalGamesPlayed);
        }

        [Fact]
        public void TheSkipBoughtByIapAnswersUnpaidAndTheOfferStays()
        {
            var run = new ArcadeRun();
            run.Press("startButton");
            run.Play("Tap", "Miss");

            run.Press("skipButtonIAP");
            run.Wait(1f);

            // After skipButtonIAP the game is stopped at score 1, but the continue panel and its
            // button are still shown, and NoAdsPurchased stays false.
            Assert.StartsWith("not playing, score 1", run.Game.Status);
            Assert.Contains("-- panel uiscene_continue", run.Screen());
            Assert.Contains("continueButton: [button]", run.Screen());
            Assert.False(run.Game.IapManager.NoAdsPurchased);
        }

        [Fact]
        public void AnExtraLifeWonByAdvertGivesTheNextGameTwoLives()
        {
            var run = new ArcadeRun();
            run.Press("extraLifeButton");
            run.Wait(1f);
            // Pressing extraLifeButton on the menu turns extraLifeSelector Off. The next game then
            // keeps playing after its first miss, with lives 1 in the status.
            Assert.Contains("extraLifeSelector: state=Off", run.Screen());

            run.Press("startButton");
            run.Wait(1f);
            run.Play("Miss");

            Assert.StartsWith("playing, score 0, high score 0, lives 1", run.Game.Status);
        }

        [Fact]
        public void TheBonusOfferedInGamePaysAfterItsAdvert()
        {
            var run = new ArcadeRun();
            run.Press("startButton");
            run.Play("Bonus");
            // This check spans two screen lines joined by a newline, so carriage returns are
            // stripped first for screens that end their lines with CRLF.
            Assert.Contains("-- panel uiscene_bonus\n   rootCanvas: disabled=False", run.Screen().Replace("\r", ""));

            run.Press("proceedButton");
            run.Wait(1f);

            // Proceeding past the bonus advert leaves the game playing at score 10.
            Assert.StartsWith("playing, score 10", run.Game.Status);
        }

        [Fact]
        public void TheStoreSellsForSoftCurrencyOnlyWhatIsAffordableAndNotOwned()
        {
            var run = new ArcadeRun();
            TemplateStoreManager store = UnityEngine.Object.FindObjectOfType<TemplateStoreManager>();
            Assert.Equal(100, store.Currency);
            run.Press("storeBasicButton");
            run.Wait(1f);

            // Basic 2 costs 100 − 50 = 50 here: buying it lowers Currency from 100 to 50, and the
            // currency text shows that it is counting to 50.
            run.Press("productButton[Basic 2]");
            Assert.Contains("purchaseButton: [button]", run.Screen());
            run.Press("purchaseButton");
            run.Wait(1f);
            Assert.Equal(50, store.Currency);
            Assert.Contains("currency: text=\"50\" counting to 50", run.Screen());
            Assert.Matches("productState\\[Basic 2\\]: state=(Purchased|Selected)", run.Screen());

            // With 50 left, Basic 3 shows a disabled purchase button, and pressing it anyway
            // leaves Currency at 50.
            run.Press("productButton[Basic 3]");
            Assert.Contains("purchaseButton: [button, disabled]", run.Screen());
            run.Press("purchaseButton");
            run.Wait(1f);
            Assert.Equal(50, store.Currency);

            // Basic 2 is now owned, so selecting it again shows Selected with the purchase button
            // still disabled.
            run.Press("productButton[Basic 2]");
            run.Wait(0.5f);
            Assert.Contains("productState[Basic 2]: state=Selected", run.Screen());
            Assert.Contains("purchaseButton: [button, disabled]", run.Screen());
        }

        [Fact]
        public void SettingsToggleSoundAndTheKeyboardEntersThePlayerName()
        {
            var run = new ArcadeRun();
            // Volume is set to 0.5 first so the second sound press can be checked to restore the
            // listener volume to 0.5.
            run.Game.Volume = 0.5f;
            run.Press("settingsButton");
            run.Press("soundButton");
            Assert.Contains("soundEnabledSelector: state=Off", run.Screen());
            Assert.False(run.Game.SoundEnabled);
            Assert.Equal(0f, AudioListener.volume);
            run.Press("soundButton");
            Assert.Equal(0.5f, AudioListener.volume);

            run.Press("nameButton");
            run.Wait(0.5f);
            Assert.True(TouchScreenKeyboard.visible);
            // Thirteen keys are clicked, but the name kept has twelve characters: the final J is
            // dropped.
            foreach (char key in "ZOEABCDEFGHIJ")
            {
                run.Click("Keyboard/" + key);
            }
            run.Click("Keyboard/Done");
            run.Wait(0.5f);

            Assert.Equal("ZOEABCDEFGHI", run.Game.PlayerName);
            Assert.Contains("nameText: text=\"ZOEABCDEFGHI\"", run.Screen());
        }

        [Fact]
        public void GoingToTheBackgroundAfterARecordInASecondGameSchedulesTheNotifications()
        {
            var run = new ArcadeRun();
            foreach (string[] game in new[] { new[] { "Tap", "Miss" }, new[] { "Tap", "Tap", "Miss" } })
            {
                // Pausing before each game shows no scheduled notifications. Both games then end
                // on NewRecord, with scores 1 and then 2.
                Engine.Pause(true);
                Assert.DoesNotContain("-- notifications scheduled", run.Screen());
                Engine.Pause(false);
                run.Press("startButton");
                run.Play(game);
                run.Press("noThanksButton");
                run.Wait(2f);
                Assert.Contains("stateSelector: state=NewRecord", run.Screen());
            }

            Engine.Pause(true);
            // The screen is captured while paused, and the pause is lifted before the checks.
            // Three of its lines contain " min: ".
            string screen = run.Screen();
            Engine.Pause(false);

            Assert.Contains("-- notifications scheduled", screen);
            Assert.Equal(3, screen.Split('\n').Count(line => line.Contains(" min: ")));
        }
    }
}
