// Stand-in for UnityEngine.Input: touches, mouse and keys that the host feeds in (SetTouches, SetMouse,
// PressKey, ReleaseKey). The per-frame Down/Up state lasts one frame and is cleared at Engine.FrameEnded,
// when touches also move on as on a device (Began/Moved become Stationary; Ended/Canceled go away).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];

        static Input()
        {
            Engine.FrameEnded += EndFrame;
            Engine.Resetting += Clear;
        }

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => touchList.Count;
        public static Touch GetTouch(int index) => touchList[index];

        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        #region Host feeding

        /// <summary>Host: the touches of the coming frame (their phases as given).</summary>
        public static void SetTouches(params Touch[] current)
        {
            touchList.Clear();
            touchList.AddRange(current);
        }

        /// <summary>Host: moves the pointer and holds or releases mouse button <paramref name="button"/>.</summary>
        public static void SetMouse(Vector2 position, bool down, int button = 0)
        {
            mousePosition = position;
            if (down && !mouseHeld[button]) mouseDown[button] = true;
            if (!down && mouseHeld[button]) mouseUp[button] = true;
            mouseHeld[button] = down;
        }

        /// <summary>Host: presses a key (held until <see cref="ReleaseKey"/>).</summary>
        public static void PressKey(KeyCode key)
        {
            if (held.Add(key)) pressed.Add(key);
        }

        /// <summary>Host: releases a key.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            held.Remove(key);
        }

        #endregion

        static void EndFrame()
        {
            pressed.Clear();
            for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch t = touchList[i];
                t.phase = TouchPhase.Stationary;
                touchList[i] = t;
            }
        }

        static void Clear()
        {
            EndFrame();
            touchList.Clear();
            held.Clear();
            for (int i = 0; i < 3; i++) mouseHeld[i] = false;
            mousePosition = Vector3.zero;
        }
    }
}
