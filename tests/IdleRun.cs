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
    /// <summary>The idle start run as the host runs it: its scenes and initialiser, frames of 1/60 s, taps and keys.</summary>
    internal class IdleRun
    {
        public readonly IdleStart Start = new IdleStart();
        public readonly string Folder;

        /// <summary>A new run (PlayerPrefs from <paramref name="folder"/> when given), played as an Android device.</summary>
        public IdleRun(string folder = null, float seconds = 1f)
        {
            Folder = World.Fresh(folder);
            Application.platform = RuntimePlatform.Android;
            Screen.width = 1080;
            Screen.height = 1920;
            UnityEngine.Random.InitState(7);
            Start.Build();
            Wait(seconds);
        }

        public void Wait(float seconds)
        {
            WaitUntil(() => false, seconds);
        }

        public bool WaitUntil(Func<bool> condition, float seconds)
        {
            for (int i = 0; i < Mathf.Max(1, Mathf.RoundToInt(seconds * 60f)) && !condition(); i++)
            {
                Engine.Step(1f / 60f);
                Start.Frame();
            }
            return condition();
        }

        public void Tap(Vector3 world)
        {
            Vector2 point = Camera.main.WorldToScreenPoint(world);
            Input.SetTouches(new Touch { fingerId = 0, position = point, phase = TouchPhase.Began });
            Input.SetMouse(point, true);
            Wait(0f);
            Input.SetTouches(new Touch { fingerId = 0, position = point, phase = TouchPhase.Ended });
            Input.SetMouse(point, false);
            Wait(0f);
        }

        /// <summary>Presses a button node of a UI panel (as the host's "press"), then lets a few frames run.</summary>
        public void Press(string name)
        {
            Host.HostScreen.Press(name);
            Wait(0.1f);
        }

        public void Key(KeyCode key)
        {
            Input.PressKey(key);
            Wait(0f);
            Input.ReleaseKey(key);
            Wait(0f);
        }

        public LevelManager Level { get { return LevelManager.Instance; } }

        public IdleGameManager Idle { get { return LevelManager.Instance.idleGameManager; } }

        public GameIdleTemplateInitialiser Initialiser { get { return UnityEngine.Object.FindObjectOfType<GameIdleTemplateInitialiser>(); } }

        public List<Monster> Alive()
        {
            return Level.GetComponent<EnemyManager>().GetCurrentMonsters().Where(m => m != null && !m.IsDead()).ToList();
        }

        /// <summary>Kills every live monster, frame after frame, until the condition holds.</summary>
        public bool KillUntil(Func<bool> condition, float seconds)
        {
            return WaitUntil(() =>
            {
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
