/*
 * Runs the idle start as a test run and exposes its level manager, idle game manager and
 * initialiser, each looked up again on every access rather than stored. It also adds helpers that
 * list the live monsters and keep killing them until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DallaVo.IdleCastle.Managers;
using DallaVo.IdleCastle.Views;
using Game;
using Host.Idle;
using UnityEngine;

namespace Tests
{
    /// <summary>The idle start with the castle's managers at hand.</summary>
    internal class IdleRun : Run
    {
        public IdleRun(string folder = null, float seconds = 1f) : base(new IdleStart(), folder, seconds)
        {
        }

        public LevelManager Level { get { return LevelManager.Instance; } }

        public IdleGameManager Idle { get { return LevelManager.Instance.idleGameManager; } }

        public GameIdleTemplateInitialiser Initialiser { get { return UnityEngine.Object.FindObjectOfType<GameIdleTemplateInitialiser>(); } }

        public List<Monster> Alive()
        {
            // Null entries and monsters already dead are dropped, so callers see only monsters
            // that can still take damage.
            return Level.GetComponent<EnemyManager>().GetCurrentMonsters().Where(m => m != null && !m.IsDead()).ToList();
        }

        /// <summary>Kills every live monster, frame after frame, until the condition holds.</summary>
        public bool KillUntil(Func<bool> condition, float seconds)
        {
            return WaitUntil(() =>
            {
                // The condition is checked before any damage, so a condition that already holds
                // ends the wait without killing anything.
                if (condition())
                {
                    return true;
                }
                Alive().ForEach(m => m.TakeDamage(1e6f));
                return false;
            }, seconds);
        }
    }
}
