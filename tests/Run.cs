using System;
using Host;
using UnityEngine;

namespace Tests
{
    /// <summary>A start of the host run as the host runs it: built in a fresh world, frames of 1/60 s, the player's presses, clicks, taps and keys.</summary>
    internal class Run
    {
        public readonly IStart Start;
        public readonly string Folder;

        /// <summary>A new run of <paramref name="start"/> (PlayerPrefs from <paramref name="folder"/> when given).</summary>
        public Run(IStart start, string folder = null, float seconds = 1f)
        {
            Folder = World.Fresh(folder);
            Start = start;
            UnityEngine.Screen.width = 1080;
            UnityEngine.Screen.height = 1920;
            UnityEngine.Random.InitState(7);
            Setup();
            Start.Build();
            Wait(seconds);
        }

        /// <summary>What the run needs before its start is built.</summary>
        protected virtual void Setup()
        {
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

        /// <summary>What `show` prints.</summary>
        public string Screen()
        {
            return HostScreen.Show(Start);
        }

        /// <summary>Presses a button node of a UI panel (as the host's "press"), then lets a few frames run.</summary>
        public void Press(string name)
        {
            HostScreen.Press(name);
            Wait(0.1f);
        }

        /// <summary>Clicks a Unity Button by its path (as the host's "click"), then lets a few frames run.</summary>
        public void Click(string path)
        {
            HostScreen.Click(path);
            Wait(0.1f);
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

        public void Key(KeyCode key)
        {
            Input.PressKey(key);
            Wait(0f);
            Input.ReleaseKey(key);
            Wait(0f);
        }
    }
}
