/*
 * Sets up and runs the idle game. Build registers template resources, two panels and the castle
 * scene, and builds one experiment for each ExperimentMode value. It then registers a bootstrap
 * scene holding the GameIdleTemplateInitialiser and loads it. Frame plays the trebuchet's
 * animation events by watching its Animator triggers and running release and reload on timers kept
 * in the due list. Show writes a text summary of the running game, reading private fields by name,
 * and prints only a not-loaded line until LevelManager.Instance exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using DallaVo.DataManagement;
using DallaVo.IdleCastle.Managers;
using DallaVo.IdleCastle.Views;
using Game;
using Template;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Host.Build;

namespace Host.Idle
{
    /// <summary>
    /// The game's own start: the bootstrap scene with the GameIdleTemplateInitialiser (its experiments, each
    /// with the idle economy sheets), the castle as its asset scene, the idle lineage's panels and the data.
    /// Plays the trebuchet's animation events; shows the castle's state.
    /// </summary>
    public class IdleStart : IStart
    {
        const string BootstrapScene = "bootstrap";
        /// <summary>
        /// Pending actions, keyed by the Time.time at which they fall due; entries stay across
        /// frames until Frame runs them.
        /// </summary>
        readonly List<KeyValuePair<float, Action>> due = new List<KeyValuePair<float, Action>>();

        public string Name { get { return "idle"; } }

        public void Build()
        {
            // Everything is registered before LoadScene at the end of Build, which is the step
            // that builds the bootstrap scene.
            TemplateResources.Register();
            Panels.Register("uiscene_busy", typeof(UiDataPanelBusy));
            Panels.Register("uiscene_idle", typeof(UiDataPanelIdleMainMenu), "menuButton");
            CastleScene.Register();

            var experiments = new List<IdleTemplateInitialiser.Experiment>();
            // Each ExperimentMode value gets probability 25 and its own storage named "data_idle_"
            // plus the mode in lower case, built from the Idle and Template sheets.
            foreach (GameIdleTemplateInitialiser.ExperimentMode mode in Enum.GetValues(typeof(GameIdleTemplateInitialiser.ExperimentMode)))
                experiments.Add(new IdleTemplateInitialiser.Experiment
                {
                    mode = mode,
                    probability = 25,
                    metaDataStorage = (MetaDataStorage)GameData.Storage(typeof(MetaDataStorage), "data_idle_" + mode.ToString().ToLowerInvariant(),
                        GameData.Asset<MetaDataStorageAsset>(GameData.Sheets(typeof(MetaDataStorageNode), "Idle", "Template"))),
                });
            // The experiment list and a debug experiment of None are packed into one
            // IdleTemplateInitialiserData, handed to the initialiser as embeddedData.
            var embedded = So<IdleTemplateInitialiserData>("experimentList", experiments.ToArray(),
                "debugExperiment", GameIdleTemplateInitialiser.ExperimentMode.None);

            // The bootstrap scene holds only the initialiser and a LogoSplash object, and the
            // castle is passed to it by name as its asset scene.
            Engine.RegisterScene(BootstrapScene, () =>
                Add<GameIdleTemplateInitialiser>(Obj("Initialiser"), "embeddedData", embedded, "assetSceneName", CastleScene.Name,
                    "logoSplash", Obj("LogoSplash")));
            SceneManager.LoadScene(BootstrapScene);
        }

        /// <summary>The trebuchet's "UseTrebuchet" animation releases the projectile part way and reloads at its end.</summary>
        public void Frame()
        {
            // Each UseTrebuchet trigger is removed from the Animator's set once counted, so it
            // schedules its events only once. Two triggers in one frame schedule two releases and
            // two reloads.
            foreach (var trebuchet in UnityEngine.Object.FindObjectsOfType<Trebuchet>())
            {
                var animator = trebuchet.GetComponent<Animator>();
                int fired = animator.TriggersSet.RemoveAll(t => t == "UseTrebuchet");
                for (int i = 0; i < fired; i++)
                {
                    // A local copy gives each closure its own trebuchet. The release falls due 0.4
                    // s after the trigger and the reload 0.9 s after.
                    var t = trebuchet;
                    due.Add(new KeyValuePair<float, Action>(Time.time + 0.4f, () => Call(t, "ReleaseProjectile")));
                    due.Add(new KeyValuePair<float, Action>(Time.time + 0.9f, () => t.Reload()));
                }
            }
            // Iterates over a copy so entries can be removed inside the loop. Each entry is
            // removed before it runs, and entries added while running wait for a later frame.
            foreach (var pair in due.ToArray())
                if (pair.Key <= Time.time)
                {
                    due.Remove(pair);
                    pair.Value();
                }
        }

        static void Call(UnityEngine.Object target, string method)
        {
            // A destroyed Unity object compares equal to null, so a release that falls due after
            // its trebuchet is gone does nothing.
            if (target == null) return;
            // ReleaseProjectile is found by name, public or not. An exception thrown inside it is
            // logged with its inner cause instead of escaping Frame.
            try { target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, null); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        static string Point(Vector3 world)
        {
            var camera = Camera.main;
            if (camera == null) return "";
            // A point behind the camera has z <= 0 and gives an empty string; otherwise x and y
            // are printed as whole pixels, such as " @screen(540,960)".
            var p = camera.WorldToScreenPoint(world);
            return p.z > 0 ? string.Format(CultureInfo.InvariantCulture, " @screen({0:0},{1:0})", p.x, p.y) : "";
        }

        public void Show(StringBuilder screen)
        {
            var level = LevelManager.Instance;
            if (level == null) { screen.AppendLine("-- castle: not loaded"); return; }
            var wave = level.waveManager;
            // All managers share one GameObject, so EnemyManager and HeroManager are fetched from
            // LevelManager's object, and currentHeroes is read as a private field.
            var managers = level.gameObject;
            var enemies = managers.GetComponent<EnemyManager>();
            var heroes = (List<Hero>)Get(managers.GetComponent<HeroManager>(), "currentHeroes");
            var castle = CastleManager.Instance;
            var f = CultureInfo.InvariantCulture;

            var initialiser = UnityEngine.Object.FindObjectOfType<GameIdleTemplateInitialiser>();
            screen.AppendLine("-- castle" + (initialiser != null ? " (experiment " + initialiser.CurrentExperiment.mode + ")" : ""));
            screen.AppendLine(string.Format(f, "   wave {0}  progress {1:0.##}  kills {2}{3}", wave.GetCurrentWave(), Get(wave, "waveProgress"),
                Get(wave, "currentWaveKillCount"), (bool)Get(wave, "isFeverMode") ? "  FEVER" : ""));
            // Null entries, which include destroyed monsters, are dropped. The first count covers
            // only living monsters, while the grouping counts every listed one by type, such as "2
            // Monster, 1 EnemyBoss".
            var monsters = enemies.GetCurrentMonsters().Where(m => m != null).ToList();
            screen.AppendLine(string.Format(f, "   monsters alive {0} ({1})", monsters.Count(m => !m.IsDead()),
                string.Join(", ", monsters.GroupBy(m => m.GetType().Name).Select(g => g.Count() + " " + g.Key))));
            // Lists the three living monsters nearest the world origin, by position magnitude,
            // with their health and screen point.
            foreach (var m in monsters.Where(m => !m.IsDead()).OrderBy(m => m.transform.position.magnitude).Take(3))
                screen.AppendLine(string.Format(f, "     {0} hp {1:0}/{2:0} at {3:0} m{4}", m.GetType().Name, Get(m, "currentHealth"), m.GetMaxHealth(),
                    m.transform.position.magnitude, Point(m.transform.position)));
            // Reload time comes from the first hero only, and is 0 when there are none.
            screen.AppendLine(string.Format(f, "   heroes {0}  reload {1:0.##} s  arrows in flight {2}", heroes.Count,
                heroes.Count > 0 ? heroes[0].GetWeaponReloadTime() : 0f, UnityEngine.Object.FindObjectsOfType<ArrowProjectile>().Count(a => (bool)Get(a, "inFlight"))));
            // Arrows not in flight are grouped by their parent's name, or "nothing" when they have
            // no parent; the line is printed only when there are some.
            var stuck = string.Join(", ", UnityEngine.Object.FindObjectsOfType<ArrowProjectile>().Where(a => !(bool)Get(a, "inFlight"))
                .GroupBy(a => a.transform.parent == null ? "nothing" : a.transform.parent.name).Select(g => g.Count() + " " + g.Key));
            if (stuck.Length > 0) screen.AppendLine("     arrows stuck in: " + stuck);
            int shots = UnityEngine.Object.FindObjectsOfType<PlayerProjectile>().Count(p => (bool)Get(p, "inFlight"));
            if (shots > 0) screen.AppendLine("   player shots in flight " + shots);
            foreach (var h in heroes.Where(h => h != null))
            {
                var target = (Monster)Get(h, "targetMonster");
                screen.AppendLine(string.Format(f, "     hero at {0} {1}{2}", h.transform.position, target != null ? "aiming at a monster " + target.transform.position.magnitude.ToString("0", f) + " m away" : "looking out",
                    (bool)Get(h, "canUseWeapon") ? "" : ", reloading"));
            }
            var slots = castle.GetSlots();
            // The screen point here is a fixed spot 6 m above the origin, not a stage's position.
            screen.AppendLine(string.Format(f, "   castle stage {0}  slots {1}/{2} taken  next stage {3}{4}", Get(castle, "castleStage"),
                slots.Count(s => s.IsAssigned()), slots.Count, castle.IsNextStageAvailable() ? "available" : "none", Point(new Vector3(0f, 6f, 0f))));
            screen.AppendLine(string.Format(f, "   local currency ${0}  level {1}  ambient {2}", level.GetPlayerCurrency(), level.GetLevel(), RenderSettings.ambientLight));
            var idle = level.idleGameManager;
            if (idle != null)
                screen.AppendLine(string.Format(f, "   idle currency {0:0.##}  xp {1}  level {2}  level-up {3}", idle.Currency, idle.Xp, idle.Level + 1,
                    idle.LevelUpAvailable ? "available" : "not yet"));
            foreach (var chest in UnityEngine.Object.FindObjectsOfType<RewardChest>())
                screen.AppendLine("   reward chest" + Point(chest.transform.position + Vector3.up));
            var popups = UnityEngine.Object.FindObjectsOfType<MoneyTextPopUp>();
            if (popups.Length > 0)
                screen.AppendLine("   money popups " + string.Join(" ", popups.Select(p => ((TextMeshPro)Get(p, "text")).text)));
            int trebuchets = UnityEngine.Object.FindObjectsOfType<Trebuchet>().Length;
            if (trebuchets > 0) screen.AppendLine("   trebuchets " + trebuchets);
        }
    }
}
