// Stands in for DOTween (namespace DG.Tweening): tweens, their settings and the shortcut extensions the game
// calls. Every tween is driven by the engine stand-in's frame loop (Engine.Updated, scaled time): after its
// delay it reads its start value, eases its progress from 0 to 1 over its duration, then runs OnComplete and
// is killed. A tween whose target object has been destroyed is killed silently.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>Easing functions; Unset takes the default ease (OutQuad).</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InCubic,
        OutCubic,
        OutQuart,
        InQuint,
        OutCirc
    }

    /// <summary>How DORotate reaches its end value.</summary>
    public enum RotateMode
    {
        /// <summary>The shortest way, never more than 360 degrees.</summary>
        Fast,
        /// <summary>Straight to the end value, beyond 360 degrees if it says so.</summary>
        FastBeyond360
    }

    /// <summary>A running animation of a value over time.</summary>
    public abstract class Tween
    {
        static readonly List<Tween> running = new List<Tween>();

        internal float duration, delay, delayElapsed, elapsed;
        internal Ease ease;
        internal TweenCallback onComplete;
        internal Object target;
        internal bool hasTarget, started, active = true;
        internal Action startup;
        internal Action<float> apply;
        readonly int createdFrame = Time.frameCount;

        static Tween()
        {
            Engine.Updated += UpdateAll;
            Engine.Resetting += running.Clear;
        }

        internal Tween() { running.Add(this); }

        static void UpdateAll(float deltaTime)
        {
            foreach (var t in running.ToArray())
                if (t.active && t.createdFrame != Time.frameCount) t.Advance(deltaTime);
            running.RemoveAll(t => !t.active);
        }

        void Advance(float deltaTime)
        {
            if (hasTarget && target == null) { active = false; return; }
            if (delayElapsed < delay)
            {
                delayElapsed += deltaTime;
                if (delayElapsed < delay) return;
                deltaTime = delayElapsed - delay;
            }
            elapsed += deltaTime;
            if (elapsed >= duration) Stop(true);
            else Apply(elapsed / duration);
        }

        void Apply(float position)
        {
            if (!started) { started = true; startup?.Invoke(); }
            apply(Evaluate(ease, position));
        }

        internal void Stop(bool complete)
        {
            if (!active) return;
            if (complete && !(hasTarget && target == null))
            {
                Apply(1f);
                active = false;
                onComplete?.Invoke();
            }
            active = false;
        }

        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.OutQuart: return 1f - (1f - t) * (1f - t) * (1f - t) * (1f - t);
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
                default: return t * (2f - t);
            }
        }
    }

    /// <summary>A tween of one value from a start to an end value.</summary>
    public sealed class Tweener : Tween
    {
        internal Tweener(Object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            hasTarget = !ReferenceEquals(target, null);
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
        }
    }

    /// <summary>A group of tweens played as one (the game names the type only).</summary>
    public sealed class Sequence : Tween
    {
        Sequence() { }
    }

    /// <summary>Settings applied to a tween when it is created.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    /// <summary>Control of a running tween.</summary>
    public static class TweenExtensions
    {
        /// <summary>Stops the tween; with <paramref name="complete"/> it first jumps to its end and runs OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) t.Stop(complete);
        }
    }

    /// <summary>Tweens of a plain value through a callback.</summary>
    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener(null, duration, null, e => onVirtualUpdate(from + (to - from) * e));
        }
    }

    /// <summary>The shortcut tweens of engine objects.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var start = Vector3.zero;
            return new Tweener(target, duration, () => start = target.position, e => target.position = start + (endValue - start) * e);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.position.y, e =>
            {
                var p = target.position;
                p.y = start + (endValue - start) * e;
                target.position = p;
            });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var start = Vector3.zero;
            var change = Vector3.zero;
            return new Tweener(target, duration, () =>
            {
                start = target.eulerAngles;
                change = endValue - start;
                if (mode == RotateMode.Fast)
                    change = new Vector3(Mathf.DeltaAngle(start.x, endValue.x), Mathf.DeltaAngle(start.y, endValue.y), Mathf.DeltaAngle(start.z, endValue.z));
            }, e => target.eulerAngles = start + change * e);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.alpha, e => target.alpha = start + (endValue - start) * e);
        }

        public static Tweener DOFade(this TMPro.TMP_Text target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.color.a, e =>
            {
                var c = target.color;
                c.a = start + (endValue - start) * e;
                target.color = c;
            });
        }
    }
}
