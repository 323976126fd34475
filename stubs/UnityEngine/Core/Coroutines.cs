// Part of the UnityEngine stand-in (no Unity counterpart): runs coroutines the way the engine does:
// nested enumerators, null (next frame), WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate,
// CustomYieldInstruction, another Coroutine, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear() { running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (Object.IsNull(owner) || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (Object.IsNull(owner) ? "null" : owner.name) + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in running.ToArray())
                if (c.owner == (object)owner && which(c)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }

        /// <summary>Resumes every coroutine whose wait ends in this phase.</summary>
        internal static void Run(Phase phase)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done || c.owner.destroyed) { Finish(c); continue; }
                if (c.phase == phase && c.startFrame != Time.frameCount && Ready(c)) Advance(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds w: return Time.timeValue >= c.resumeAt;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void Advance(Coroutine c)
        {
            c.wait = null;
            c.phase = Phase.Update;
            c.startFrame = -1;
            while (!c.done && c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex, c.owner); Finish(c); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.startFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.resumeAt = Time.timeValue + w.seconds;
                else if (y is WaitForEndOfFrame) { c.phase = Phase.EndOfFrame; c.startFrame = -1; }
                else if (y is WaitForFixedUpdate) { c.phase = Phase.Fixed; c.startFrame = -1; }
                else if (y is Coroutine || y is AsyncOperation) c.startFrame = -1;
                return;
            }
            Finish(c);
        }
    }

    /// <summary>Stands in for UnityEngine.YieldInstruction.</summary>
    public class YieldInstruction { }

    /// <summary>Stands in for UnityEngine.Coroutine: the handle StartCoroutine returns.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal Coroutines.Phase phase;
        internal int startFrame;
        internal double resumeAt;
        internal bool done;
    }

    /// <summary>Stands in for UnityEngine.WaitForSeconds (scaled time).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Stands in for UnityEngine.WaitForEndOfFrame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Stands in for UnityEngine.WaitForFixedUpdate.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Stands in for UnityEngine.CustomYieldInstruction: waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    /// <summary>Stands in for UnityEngine.WaitForSecondsRealtime (unscaled time).</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtime + waitTime;
                if (Time.realtime < until) return true;
                until = -1;
                return false;
            }
        }
        public override void Reset() { until = -1; }
    }

    /// <summary>Stands in for UnityEngine.WaitUntil.</summary>
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    /// <summary>Stands in for UnityEngine.WaitWhile.</summary>
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }
}
