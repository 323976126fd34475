// Stands in for UnityEngine.Playables.PlayableGraph, Playable, ScriptPlayable<T>, PlayableExtensions and
// FrameData: a graph owns its playables (each a small record of time, duration and behaviour) and drives
// their behaviours as Unity's graph does: Play calls OnGraphStart and OnBehaviourPlay, Evaluate(deltaTime)
// advances time and calls PrepareFrame and ProcessFrame, Stop calls OnBehaviourPause and OnGraphStop,
// Destroy calls OnPlayableDestroy.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public struct FrameData
    {
        public enum EvaluationType { Evaluate = 0, Playback = 1 }

        public float deltaTime { get; internal set; }
        public EvaluationType evaluationType { get; internal set; }
        /// <summary>True on the first frame after the playable's time was set.</summary>
        public bool seekOccurred { get; internal set; }
    }

    /// <summary>The data behind one playable.</summary>
    internal sealed class PlayableData
    {
        internal GraphData graph;
        internal IPlayableBehaviour behaviour;
        internal double time, duration = double.MaxValue;
        internal bool started, seeked, destroyed;

        internal FrameData Frame(float dt, FrameData.EvaluationType type)
        {
            var f = new FrameData { deltaTime = dt, evaluationType = type, seekOccurred = seeked };
            seeked = false;
            return f;
        }
    }

    internal sealed class GraphData
    {
        internal readonly List<PlayableData> playables = new List<PlayableData>();
        internal IExposedPropertyTable resolver;
        internal bool playing, destroyed;
    }

    public struct PlayableGraph
    {
        GraphData data;

        public static PlayableGraph Create() { return new PlayableGraph { data = new GraphData() }; }
        public static PlayableGraph Create(string name) { return Create(); }

        public bool IsValid() { return data != null && !data.destroyed; }
        public IExposedPropertyTable GetResolver() { return data != null ? data.resolver : null; }
        public void SetResolver(IExposedPropertyTable resolver) { data.resolver = resolver; }

        public void Play()
        {
            if (data.playing) return;
            data.playing = true;
            foreach (var p in data.playables.ToArray())
            {
                if (p.behaviour == null) continue;
                p.behaviour.OnGraphStart(new Playable(p));
                p.started = true;
                p.behaviour.OnBehaviourPlay(new Playable(p), p.Frame(0f, FrameData.EvaluationType.Playback));
            }
        }

        public void Stop()
        {
            if (!data.playing) return;
            data.playing = false;
            foreach (var p in data.playables.ToArray())
            {
                if (p.behaviour == null) continue;
                if (p.started) { p.started = false; p.behaviour.OnBehaviourPause(new Playable(p), p.Frame(0f, FrameData.EvaluationType.Playback)); }
                p.behaviour.OnGraphStop(new Playable(p));
            }
        }

        /// <summary>Advances every playable by deltaTime and processes one frame (a playable added to a playing graph starts first).</summary>
        public void Evaluate(float deltaTime = 0f)
        {
            var type = data.playing ? FrameData.EvaluationType.Playback : FrameData.EvaluationType.Evaluate;
            foreach (var p in data.playables.ToArray())
            {
                if (p.destroyed) continue;
                p.time += deltaTime;
                if (p.behaviour == null) continue;
                if (data.playing && !p.started) { p.started = true; p.behaviour.OnBehaviourPlay(new Playable(p), p.Frame(0f, type)); }
                var frame = p.Frame(deltaTime, type);
                p.behaviour.PrepareFrame(new Playable(p), frame);
                p.behaviour.ProcessFrame(new Playable(p), frame, null);
            }
        }

        public void Destroy()
        {
            if (!IsValid()) return;
            Stop();
            foreach (var p in data.playables)
            {
                p.destroyed = true;
                if (p.behaviour != null) p.behaviour.OnPlayableDestroy(new Playable(p));
            }
            data.playables.Clear();
            data.destroyed = true;
        }

        internal PlayableData Add(IPlayableBehaviour behaviour)
        {
            if (!IsValid()) throw new InvalidOperationException("The PlayableGraph is invalid.");
            var p = new PlayableData { graph = data, behaviour = behaviour };
            data.playables.Add(p);
            behaviour.OnPlayableCreate(new Playable(p));
            return p;
        }
    }

    public struct PlayableHandle
    {
        internal PlayableData data;
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public struct Playable : IPlayable
    {
        readonly PlayableData data;
        internal Playable(PlayableData data) { this.data = data; }
        public PlayableHandle GetHandle() { return new PlayableHandle { data = data }; }
    }

    public struct ScriptPlayable<T> : IPlayable where T : class, IPlayableBehaviour, new()
    {
        readonly PlayableData data;
        ScriptPlayable(PlayableData data) { this.data = data; }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return new ScriptPlayable<T>(graph.Add(new T()));
        }

        public PlayableHandle GetHandle() { return new PlayableHandle { data = data }; }
        public T GetBehaviour() { return data != null ? data.behaviour as T : null; }

        public static implicit operator Playable(ScriptPlayable<T> playable) { return new Playable(playable.data); }
    }

    public static class PlayableExtensions
    {
        static PlayableData D<U>(U playable) where U : struct, IPlayable
        {
            var d = playable.GetHandle().data;
            if (d == null || d.destroyed) throw new InvalidOperationException("This playable is not valid.");
            return d;
        }

        public static double GetTime<U>(this U playable) where U : struct, IPlayable { return D(playable).time; }
        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable { var d = D(playable); d.time = value; d.seeked = true; }
        public static double GetDuration<U>(this U playable) where U : struct, IPlayable { return D(playable).duration; }
        public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable { D(playable).duration = value; }
    }
}
