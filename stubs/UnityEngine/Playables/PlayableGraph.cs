// Stands in for UnityEngine.Playables.PlayableGraph, Playable, ScriptPlayable<T>, PlayableExtensions,
// FrameData and PlayState: a graph owns its playables (each a small record of time, duration, play
// state and behaviour) and drives their behaviours: Play calls OnBehaviourPlay, Evaluate(deltaTime)
// advances time and calls PrepareFrame and ProcessFrame, Stop calls OnBehaviourPause, Destroy calls
// OnPlayableDestroy.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }

    public struct FrameData
    {
        public enum EvaluationType { Evaluate = 0, Playback = 1 }

        public ulong frameId { get; internal set; }
        public float deltaTime { get; internal set; }
        public float weight { get; internal set; }
        public float effectiveWeight { get; internal set; }
        public float effectiveSpeed { get; internal set; }
        public EvaluationType evaluationType { get; internal set; }
        public bool seekOccurred { get; internal set; }
    }

    /// <summary>The data behind one playable.</summary>
    internal sealed class PlayableData
    {
        internal GraphData graph;
        internal IPlayableBehaviour behaviour;
        internal double time, duration = double.MaxValue;
        internal PlayState state = PlayState.Playing;
        internal bool started, seeked, destroyed;

        internal FrameData Frame(float dt, FrameData.EvaluationType type)
        {
            var f = new FrameData
            {
                frameId = graph.frame, deltaTime = dt, weight = 1f, effectiveWeight = 1f, effectiveSpeed = 1f,
                evaluationType = type, seekOccurred = seeked
            };
            seeked = false;
            return f;
        }

        internal void Start(FrameData.EvaluationType type)
        {
            if (started || state != PlayState.Playing) return;
            started = true;
            if (behaviour != null) behaviour.OnBehaviourPlay(new Playable(this), Frame(0f, type));
        }

        internal void Pause(FrameData.EvaluationType type)
        {
            if (!started) return;
            started = false;
            if (behaviour != null) behaviour.OnBehaviourPause(new Playable(this), Frame(0f, type));
        }
    }

    internal sealed class GraphData
    {
        internal readonly List<PlayableData> playables = new List<PlayableData>();
        internal IExposedPropertyTable resolver;
        internal bool playing, destroyed;
        internal ulong frame;
        internal string name;
    }

    public struct PlayableGraph
    {
        internal GraphData data;

        public static PlayableGraph Create() { return Create(null); }
        public static PlayableGraph Create(string name) { return new PlayableGraph { data = new GraphData { name = name } }; }

        public bool IsValid() { return data != null && !data.destroyed; }
        public IExposedPropertyTable GetResolver() { return data != null ? data.resolver : null; }
        public void SetResolver(IExposedPropertyTable resolver) { data.resolver = resolver; }

        public void Play()
        {
            if (data.playing) return;
            data.playing = true;
            foreach (var p in data.playables.ToArray())
            {
                if (p.behaviour != null && p.state == PlayState.Playing) p.behaviour.OnGraphStart(new Playable(p));
                p.Start(FrameData.EvaluationType.Playback);
            }
        }

        public void Stop()
        {
            if (!data.playing) return;
            data.playing = false;
            foreach (var p in data.playables.ToArray())
            {
                p.Pause(FrameData.EvaluationType.Playback);
                if (p.behaviour != null) p.behaviour.OnGraphStop(new Playable(p));
            }
        }

        /// <summary>Advances every playing playable by deltaTime and processes one frame.</summary>
        public void Evaluate(float deltaTime = 0f)
        {
            data.frame++;
            var type = data.playing ? FrameData.EvaluationType.Playback : FrameData.EvaluationType.Evaluate;
            foreach (var p in data.playables.ToArray())
            {
                if (p.destroyed || p.state != PlayState.Playing) continue;
                p.Start(type);
                p.time += deltaTime;
                if (p.behaviour == null) continue;
                var frame = p.Frame(deltaTime, type);
                p.behaviour.PrepareFrame(new Playable(p), frame);
                p.behaviour.ProcessFrame(new Playable(p), frame, null);
            }
        }

        public void Destroy()
        {
            if (!IsValid()) return;
            Stop();
            foreach (var p in data.playables.ToArray()) new Playable(p).Destroy();
            data.destroyed = true;
        }

        internal PlayableData Add(IPlayableBehaviour behaviour)
        {
            if (!IsValid()) throw new InvalidOperationException("The PlayableGraph is invalid.");
            var p = new PlayableData { graph = data, behaviour = behaviour };
            data.playables.Add(p);
            if (behaviour != null) behaviour.OnPlayableCreate(new Playable(p));
            return p;
        }
    }

    public struct PlayableHandle
    {
        internal PlayableData data;
        public bool IsValid() { return data != null && !data.destroyed; }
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
        public bool IsNull() { return data == null; }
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

        public static bool IsValid<U>(this U playable) where U : struct, IPlayable { return playable.GetHandle().IsValid(); }
        public static double GetTime<U>(this U playable) where U : struct, IPlayable { return D(playable).time; }
        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable { var d = D(playable); d.time = value; d.seeked = true; }
        public static double GetDuration<U>(this U playable) where U : struct, IPlayable { return D(playable).duration; }
        public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable { D(playable).duration = value; }

        public static void Play<U>(this U playable) where U : struct, IPlayable
        {
            var d = D(playable);
            d.state = PlayState.Playing;
            if (d.graph.playing) d.Start(FrameData.EvaluationType.Playback);
        }

        public static void Pause<U>(this U playable) where U : struct, IPlayable
        {
            var d = D(playable);
            d.state = PlayState.Paused;
            d.Pause(FrameData.EvaluationType.Playback);
        }

        public static void Destroy<U>(this U playable) where U : struct, IPlayable
        {
            var d = playable.GetHandle().data;
            if (d == null || d.destroyed) return;
            if (d.behaviour != null) d.behaviour.OnPlayableDestroy(new Playable(d));
            d.destroyed = true;
            d.graph.playables.Remove(d);
        }
    }
}
