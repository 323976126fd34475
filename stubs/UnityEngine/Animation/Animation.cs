// Stands in for the legacy UnityEngine.Animation component and UnityEngine.AnimationState: clips are
// added, played, stopped and timed against Time.time as in Unity, and every clip played is recorded
// (PlayedClips); the clips' curves are not applied to objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        AnimationClip defaultClip;
        List<AnimationClip> clips = new List<AnimationClip>();
        List<string> clipNames = new List<string>();
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        /// <summary>Names of the clips played, in order (stand-in record for hosts and tests).</summary>
        public readonly List<string> PlayedClips = new List<string>();

        public AnimationClip clip
        {
            get { return defaultClip; }
            set { defaultClip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); }
        }

        public AnimationState this[string name] { get { return GetState(name); } }

        public bool isPlaying
        {
            get
            {
                if (!enabled) return false;
                foreach (var s in AllStates()) if (s.enabled) return true;
                return false;
            }
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return defaultClip != null && Play(defaultClip.name, mode); }

        /// <summary>Stops the other states (all states share one layer here, so both modes stop them all).</summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var state = GetState(animation);
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (var s in AllStates()) if (s != state) s.Stop();
            // A state that is already playing goes on without rewinding, as in Unity.
            state.enabled = true;
            PlayedClips.Add(animation);
            return true;
        }


        /// <summary>Samples the states at their current times; curves are not applied here, so this changes nothing.</summary>
        public void Sample() { }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) throw new NullReferenceException("clip");
            AllStates();
            int i = clipNames.IndexOf(newName);
            if (i >= 0) clips[i] = clip;
            else { clips.Add(clip); clipNames.Add(newName); }
            states[newName] = new AnimationState(clip, newName);
        }

        AnimationState GetState(string name)
        {
            AllStates();
            return name != null && states.TryGetValue(name, out var s) ? s : null;
        }

        /// <summary>States of the serialized clip list; rebuilt after a copy, which starts with an empty dictionary.</summary>
        List<AnimationState> AllStates()
        {
            for (int i = 0; i < clips.Count; i++)
                if (clips[i] != null && !states.ContainsKey(clipNames[i])) states[clipNames[i]] = new AnimationState(clips[i], clipNames[i]);
            return new List<AnimationState>(states.Values);
        }
    }

    public sealed class AnimationState
    {
        bool playing;
        float baseTime, startedAt;

        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; weight = 1f; }

        public AnimationClip clip { get; }
        public string name { get; }
        public float weight { get; set; }
        public float length { get { return clip.length; } }

        /// <summary>Whether the state plays; a state that does not loop stops and rewinds at its end, as in Unity.</summary>
        public bool enabled
        {
            get
            {
                var w = clip.wrapMode;
                bool loops = w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever;
                if (playing && !loops && baseTime + Time.time - startedAt >= length) { playing = false; baseTime = 0f; }
                return playing;
            }
            set
            {
                if (value == enabled) return;
                baseTime = time;
                startedAt = Time.time;
                playing = value;
            }
        }

        /// <summary>Seconds into the clip; while the state plays it advances with Time.time.</summary>
        public float time
        {
            get { return enabled ? baseTime + Time.time - startedAt : baseTime; }
            set { baseTime = value; startedAt = Time.time; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal void Stop() { playing = false; baseTime = 0f; }
    }
}
