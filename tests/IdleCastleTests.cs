/*
 * Drives whole idle-castle runs through IdleRun, which steps time, taps world points, clicks UI
 * paths and presses keys. The tests assert on the managers, the scene and PlayerPrefs. Several
 * read private state of WaveManager and CastleManager by name through Field. Persistence tests
 * start a second IdleRun on the first run's Folder, so the new run reads what the first one left.
 * Monsters are killed with 1e6 damage, which the tests rely on as enough for any monster, the boss
 * included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DallaVo.IdleCastle.Managers;
using DallaVo.IdleCastle.Views;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The castle jobs of the idle start, run as the host runs it: its scenes, its initialiser, frames of 1/60 s.</summary>
    public class IdleCastleTests
    {
        /// <summary>
        /// Reads a member by name through Build.Get and casts it to T. The cast throws if the
        /// member holds another type.
        /// </summary>
        private static T Field<T>(object target, string name)
        {
            return (T)Build.Get(target, name);
        }

        [Fact]
        public void WavesGrowByFivePercentSplitIntoSectionsAndFollowEachOther()
        {
            var run = new IdleRun();
            WaveManager wave = run.Level.waveManager;
            Assert.Equal(1, wave.GetCurrentWave());
            // Wave 1 holds 16 monsters. Wave 2 below expects 17: 16 × 1.05 = 16.8, which becomes
            // 17.
            Assert.Equal(16, PlayerPrefs.GetInt("Enemy_Wave_Count"));
            var sections = Field<List<int>>(wave, "currentWaveSpawnCounts");
            Assert.Equal(16, sections.Sum());
            // The wave is split into sections, each with at least one monster, whose sum is the
            // whole wave.
            Assert.All(sections, count => Assert.InRange(count, 1, 16));

            float progress = 0f;
            WaveManager.WaveProgressAction onProgress = p => progress = p;
            // OnWaveProgress is static, so the handler is removed in finally to keep it out of
            // later tests.
            WaveManager.OnWaveProgress += onProgress;
            try
            {
                // Each section spawns a monster every 0.2 s: the monsters are killed once it has spawned them all.
                for (int i = 0; i < 10 && wave.GetCurrentWave() == 1; i++)
                {
                    // At most ten rounds of 3 s. Each round kills whatever is alive, and the loop
                    // ends early once wave 2 has begun.
                    run.Wait(3f);
                    run.Alive().ForEach(m => m.TakeDamage(1e6f));
                }
                // Up to 5 more seconds are allowed for the change of wave after the last kills.
                Assert.True(run.WaitUntil(() => wave.GetCurrentWave() == 2, 5f));
            }
            finally
            {
                WaveManager.OnWaveProgress -= onProgress;
            }
            // The progress event must have reported completion, a value of 1 or more, during the
            // wave.
            Assert.True(progress >= 1f);
            Assert.Equal(17, PlayerPrefs.GetInt("Enemy_Wave_Count"));
            Assert.Equal(17, Field<List<int>>(wave, "currentWaveSpawnCounts").Sum());
        }

        [Fact]
        public void MonstersSpawnArmedAndWalkToTheCastle()
        {
            var run = new IdleRun(seconds: 2f);
            List<Monster> monsters = run.Alive();
            Assert.NotEmpty(monsters);
            Assert.All(monsters, m => Assert.NotNull(m.GetComponentInChildren<Weapon>()));
            // Distance from the world origin, which these checks treat as the castle. Each monster
            // must come more than 1 unit closer within 3 s.
            Dictionary<Monster, float> before = monsters.ToDictionary(m => m, m => m.transform.position.magnitude);

            run.Wait(3f);

            Assert.All(monsters, m => Assert.True(m.transform.position.magnitude < before[m] - 1f));
        }

        [Fact]
        public void BossComesLastAndItsChestPaysWhenTapped()
        {
            var run = new IdleRun();
            // KillUntil keeps killing until a boss is alive, within 30 s. The wave must be at its
            // end while the boss is present.
            Assert.True(run.KillUntil(() => run.Alive().Any(m => m is EnemyBoss), 30f));
            Assert.True(run.Level.waveManager.IsEndOfWave());
            run.Alive().First(m => m is EnemyBoss).TakeDamage(1e6f);
            Assert.True(run.WaitUntil(() => UnityEngine.Object.FindObjectOfType<RewardChest>() != null, 2f));
            // Half a second passes after the chest appears before it is tapped.
            run.Wait(0.5f);
            double before = run.Level.idleGameManager.Currency;

            run.Tap(UnityEngine.Object.FindObjectOfType<RewardChest>().transform.position + Vector3.up);

            // The chest pays 100 times the current wave number: on wave 1, that is 100.
            Assert.Equal(before + run.Level.GetCurrentWave() * 100, run.Level.idleGameManager.Currency, 3);
        }

        [Fact]
        public void AKillPaysATenthOfItsHealthAndTheIdleProduct()
        {
            var run = new IdleRun(seconds: 2f);
            // Picks a plain Monster, not a subclass such as EnemyBoss.
            Monster monster = run.Alive().First(m => m.GetType() == typeof(Monster));
            int local = run.Level.GetPlayerCurrency();
            double idle = run.Level.idleGameManager.Currency;
            double product = run.Level.idleGameManager.ProductValue;

            monster.TakeDamage(1e6f);
            run.Wait(0.2f);

            // The cast comes before the division, so integer division applies: a maximum health of
            // 55 pays 55 / 10 = 5.
            Assert.Equal(local + (int)monster.GetMaxHealth() / 10, run.Level.GetPlayerCurrency());
            // The idle currency must gain at least one ProductValue. Other kills during the 0.2 s
            // wait can only add to it.
            Assert.True(run.Level.idleGameManager.Currency >= idle + product && product > 0);
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<MoneyTextPopUp>());
        }

        [Fact]
        public void HeroesRecruitedIntoSlotsShootTheMonsters()
        {
            var run = new IdleRun();
            int heroes = UnityEngine.Object.FindObjectsOfType<Hero>().Length;
            int taken = CastleManager.Instance.GetSlots().Count(s => s.IsAssigned());
            // A new hero must take exactly one more castle slot.
            run.Level.GetComponent<HeroManager>().CreateNewHero();
            Assert.Equal(heroes + 1, UnityEngine.Object.FindObjectsOfType<Hero>().Length);
            Assert.Equal(taken + 1, CastleManager.Instance.GetSlots().Count(s => s.IsAssigned()));
            int kills = 0;
            Monster.MonsterDeathAction onDeath = m => kills++;
            Monster.OnMonsterDeath += onDeath;
            try
            {
                // Up to 40 s for any monster death after recruiting. OnMonsterDeath is static, so
                // the handler is removed in finally.
                Assert.True(run.WaitUntil(() => kills > 0, 40f));
            }
            finally
            {
                Monster.OnMonsterDeath -= onDeath;
            }
            // Arrows still in the scene show that the heroes fired.
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<ArrowProjectile>());
        }

        [Fact]
        public void ATapOnTheFieldShootsATapOnAMonsterKillsItAndATapOnTheCastleOpensTheUpgradeMenu()
        {
            var run = new IdleRun(seconds: 2f);
            // A tap on open ground 30 units along z must fire a player projectile.
            run.Tap(new Vector3(0f, 0f, 30f));
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<PlayerProjectile>());
            // Waits for a monster within 26 units of the origin before tapping on it.
            Assert.True(run.WaitUntil(() => run.Alive().Any(m => m.transform.position.magnitude < 26f), 30f));
            Monster monster = run.Alive().First(m => m.transform.position.magnitude < 26f);
            run.Tap(monster.transform.position + Vector3.up);
            Assert.True(run.WaitUntil(() => monster.IsDead(), 3f));
            // The projectile that hit it must end up among the monster's children.
            Assert.NotNull(monster.GetComponentInChildren<PlayerProjectile>());

            var menu = GameObject.Find("Canvas/UpgradeMenu").GetComponent<CanvasGroup>();
            Assert.False(menu.interactable);
            // A tap at (0, 8, 0), which the test treats as the castle, opens the menu. After 0.5 s
            // it must be fully shown and interactable.
            run.Tap(new Vector3(0f, 8f, 0f));
            run.Wait(0.5f);
            Assert.Equal(1f, menu.alpha);
            Assert.True(menu.interactable);
        }

        [Fact]
        public void UpgradeButtonsSpendTheCastleCurrencyAndRaiseTheirCost()
        {
            var run = new IdleRun();
            // 150 buys a castle upgrade costing 100 and leaves 50. Afterwards its label shows the
            // next cost, $110.
            run.Level.SetPlayerCurrency(150);
            run.Tap(new Vector3(0f, 8f, 0f));
            run.Wait(0.5f);
            run.Click("Canvas/UpgradeMenu/CastleUpgradeButton");
            run.Wait(0.1f);
            Assert.Equal(50, run.Level.GetPlayerCurrency());
            Assert.Equal(1, PlayerPrefs.GetInt("Castle_Level"));
            Assert.Equal("$110", GameObject.Find("Canvas/UpgradeMenu/CastleUpgradeButton/Cost").GetComponent<UnityEngine.UI.Text>().text);

            int heroes = UnityEngine.Object.FindObjectsOfType<Hero>().Length;
            run.Click("Canvas/UpgradeMenu/SpawnHeroButton");
            run.Wait(0.1f);
            Assert.Equal(50, run.Level.GetPlayerCurrency());
            Assert.Equal(heroes, UnityEngine.Object.FindObjectsOfType<Hero>().Length);
            // With 50 left, the hero button is disabled and pressing it changes nothing. With 200,
            // one hero costs 100, and the button is disabled again with 100 left.
            Assert.False(GameObject.Find("Canvas/UpgradeMenu/SpawnHeroButton").GetComponent<UnityEngine.UI.Button>().interactable);

            run.Level.SetPlayerCurrency(200);
            run.Click("Canvas/UpgradeMenu/SpawnHeroButton");
            run.Wait(0.1f);
            Assert.Equal(100, run.Level.GetPlayerCurrency());
            Assert.Equal(heroes + 1, UnityEngine.Object.FindObjectsOfType<Hero>().Length);
            Assert.False(GameObject.Find("Canvas/UpgradeMenu/SpawnHeroButton").GetComponent<UnityEngine.UI.Button>().interactable);
        }

        [Fact]
        public void CastleStageAndTheUnfinishedWaveAreKeptForTheNextRun()
        {
            var run = new IdleRun();
            string folder = run.Folder;
            // Advances the castle to stage 1. The second run starts after a 0.5 s wait, on the
            // same folder.
            CastleManager.Instance.NextCastleStage();
            run.Wait(0.5f);
            int slots = CastleManager.Instance.GetSlots().Count;

            run = new IdleRun(folder);

            // The restored run keeps castle stage 1 and its slot count, while its wave is again 1
            // with all 16 monsters.
            Assert.Equal(1, Field<int>(CastleManager.Instance, "castleStage"));
            Assert.Equal(slots, CastleManager.Instance.GetSlots().Count);
            Assert.Equal(1, run.Level.waveManager.GetCurrentWave());
            Assert.Equal(16, Field<List<int>>(run.Level.waveManager, "currentWaveSpawnCounts").Sum());
        }

        [Fact]
        public void FeverBringsTrebuchetsAndAWaveThatDoesNotCount()
        {
            var run = new IdleRun(seconds: 2f);
            // Fever starts from its button. Two seconds later, two trebuchets must exist and
            // isFeverMode must be set.
            run.Click("Canvas/FeverButton");
            run.Wait(2f);
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Trebuchet>().Length);
            Assert.True(Field<bool>(run.Level.waveManager, "isFeverMode"));
            int kills = Field<int>(run.Level.waveManager, "currentWaveKillCount");

            run.Alive().ForEach(m => m.TakeDamage(1e6f));
            run.Wait(0.2f);

            // Kills during fever leave currentWaveKillCount unchanged.
            Assert.Equal(kills, Field<int>(run.Level.waveManager, "currentWaveKillCount"));

            // When the fever wave is over, the wave it interrupted goes on with the monsters it had left.
            Assert.True(run.KillUntil(() => !Field<bool>(run.Level.waveManager, "isFeverMode"), 120f));
            // After fever ends, 3.5 s let the interrupted wave resume. Its sections must add up to
            // 16 minus the kills counted before fever: with 3 such kills, 13 remain.
            run.Wait(3.5f);
            Assert.Equal(1, run.Level.waveManager.GetCurrentWave());
            Assert.Equal(16 - kills, Field<List<int>>(run.Level.waveManager, "currentWaveSpawnCounts").Sum());
        }

        [Fact]
        public void KeysNAndDTurnNightAndDay()
        {
            var run = new IdleRun();
            run.Key(KeyCode.N);
            run.Wait(1.5f);
            // N sets the night ambient colour and D the day colour. Each is checked 1.5 s after
            // its key.
            Assert.Equal(new Color(0.1f, 0.1f, 0.3f), RenderSettings.ambientLight);

            run.Key(KeyCode.D);
            run.Wait(1.5f);
            Assert.Equal(new Color(0.8f, 0.8f, 0.8f), RenderSettings.ambientLight);
        }
    }
}
