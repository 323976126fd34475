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
            Program.PlayPhone();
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
                Program.Frames(Start, 1);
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

        /// <summary>A tap on a point of the world, as the host's "tap" at its screen point.</summary>
        public void Tap(Vector3 world)
        {
            Program.Tap(Start, Camera.main.WorldToScreenPoint(world));
        }

        public void Key(KeyCode key)
        {
            Program.Key(Start, key);
        }
    }
}
