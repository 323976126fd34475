// Stands in for UnityEngine.Playables.PlayableGraph, Playable, ScriptPlayable<T>, PlayableExtensions and
// FrameData: a graph owns its playables (each a small record of time, duration and behaviour) and drives
// their behaviours as Unity's graph does: Play calls OnBehaviourPlay, Evaluate(deltaTime) advances time
// and calls ProcessFrame, Stop calls OnBehaviourPause.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public struct FrameData
    {
        public enum EvaluationType { Evaluate = 0, Playback = 1 }

        public EvaluationType evaluationType { get; internal set; }
        public float deltaTime { get; internal set; }
        /// <summary>True on the first frame after the playable's time was set; nothing sets it here.</summary>
        public bool seekOccurred { get; }
    }

    /// <summary>The data behind one playable.</summary>
    internal sealed class PlayableData
    {
        internal IPlayableBehaviour behaviour;
        internal double time, duration = double.MaxValue;
        internal bool started;
    }

    internal sealed class GraphData
    {
        internal readonly List<PlayableData> playables = new List<PlayableData>();
        internal IExposedPropertyTable resolver;
        internal bool playing;
    }

    public struct PlayableGraph
    {
        GraphData data;

        public static PlayableGraph Create() { return new PlayableGraph { data = new GraphData() }; }

        public bool IsValid() { return data != null; }
        public IExposedPropertyTable GetResolver() { return data != null ? data.resolver : null; }
        public void SetResolver(IExposedPropertyTable resolver) { data.resolver = resolver; }

        public void Play()
        {
            if (data.playing) return;
            data.playing = true;
            foreach (var p in data.playables.ToArray())
            {
                p.started = true;
                p.behaviour.OnBehaviourPlay(new Playable(p), new FrameData { evaluationType = FrameData.EvaluationType.Playback });
            }
        }

        public void Stop()
        {
            if (!data.playing) return;
            data.playing = false;
            foreach (var p in data.playables.ToArray())
                if (p.started) { p.started = false; p.behaviour.OnBehaviourPause(new Playable(p), new FrameData { evaluationType = FrameData.EvaluationType.Playback }); }
        }

        /// <summary>Advances every playable by deltaTime and processes one frame (a playable added to a playing graph starts first).</summary>
        public void Evaluate(float deltaTime = 0f)
        {
            // This reports Playback whenever the graph is playing. Unity reports Evaluate for
            // explicit calls to this method and keeps Playback for the updates its own playback
            // makes.
            var frame = new FrameData { evaluationType = data.playing ? FrameData.EvaluationType.Playback : FrameData.EvaluationType.Evaluate, deltaTime = deltaTime };
            // Every playable the graph holds is processed, each with null player data. Unity
            // processes only playables reachable from a graph output and passes that output's user
            // data.
            foreach (var p in data.playables.ToArray())
            {
                p.time += deltaTime;
                if (data.playing && !p.started) { p.started = true; p.behaviour.OnBehaviourPlay(new Playable(p), frame); }
                p.behaviour.ProcessFrame(new Playable(p), frame, null);
            }
        }

        internal PlayableData Add(IPlayableBehaviour behaviour)
        {
            if (!IsValid()) throw new InvalidOperationException("The PlayableGraph is invalid.");
            var p = new PlayableData { behaviour = behaviour };
            data.playables.Add(p);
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
            // inputCount is ignored. Unity gives the new playable that many input ports, while
            // these playables have none.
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
            if (d == null) throw new InvalidOperationException("This playable is not valid.");
            return d;
        }

        public static double GetTime<U>(this U playable) where U : struct, IPlayable { return D(playable).time; }
        public static double GetDuration<U>(this U playable) where U : struct, IPlayable { return D(playable).duration; }
        public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable { D(playable).duration = value; }
    }
}
