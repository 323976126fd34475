// Stands in for the legacy UnityEngine.Animation component and UnityEngine.AnimationState: clips are
// added, played, stopped and timed against Time.time as in Unity, and every clip played is recorded
// (PlayedClips); the clips' curves are not applied to objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable
    {
        AnimationClip defaultClip;
        List<AnimationClip> clips = new List<AnimationClip>();
        List<string> clipNames = new List<string>();
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        /// <summary>Names of the clips played, in order (stand-in record for hosts and tests).</summary>
        public readonly List<string> PlayedClips = new List<string>();

        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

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
                foreach (var s in AllStates()) if (s.IsRunning) return true;
                return false;
            }
        }

        public bool IsPlaying(string name) { var s = GetState(name); return s != null && s.IsRunning; }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return defaultClip != null && Play(defaultClip.name, mode); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        public bool Play(string animation, PlayMode mode)
        {
            var state = GetState(animation);
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (var s in AllStates())
                if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) s.Stop();
            // A state that is already playing goes on without rewinding, as in Unity.
            if (!state.enabled) state.enabled = true;
            PlayedClips.Add(animation);
            return true;
        }

        public void Stop() { foreach (var s in AllStates()) s.Stop(); }
        public void Stop(string name) { var s = GetState(name); if (s != null) s.Stop(); }

        /// <summary>Samples the states at their current times; curves are not applied here, so this changes nothing.</summary>
        public void Sample() { }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) throw new NullReferenceException("clip");
            AllStates();
            int i = clipNames.IndexOf(newName);
            if (i >= 0) { clips[i] = clip; clipNames[i] = newName; }
            else { clips.Add(clip); clipNames.Add(newName); }
            states[newName] = new AnimationState(this, clip, newName);
        }

        public AnimationClip GetClip(string name) { var s = GetState(name); return s != null ? s.clip : null; }
        public int GetClipCount() { return clips.Count; }

        public IEnumerator GetEnumerator() { return AllStates().GetEnumerator(); }

        AnimationState GetState(string name)
        {
            AllStates();
            return name != null && states.TryGetValue(name, out var s) ? s : null;
        }

        /// <summary>States of the serialized clip list; rebuilt after a copy, which starts with an empty dictionary.</summary>
        List<AnimationState> AllStates()
        {
            for (int i = 0; i < clips.Count; i++)
                if (clips[i] != null && !states.ContainsKey(clipNames[i])) states[clipNames[i]] = new AnimationState(this, clips[i], clipNames[i]);
            return new List<AnimationState>(states.Values);
        }
    }

    public sealed class AnimationState
    {
        readonly Animation owner;
        bool playing;
        float baseTime, startedAt;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            this.owner = owner; this.clip = clip; this.name = name;
            wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode;
        }

        public AnimationClip clip { get; }
        public string name { get; set; }
        public int layer { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }

        public bool enabled
        {
            get { Settle(); return playing; }
            set { if (value) { if (!playing) { baseTime = time; startedAt = Time.time; playing = true; } } else { baseTime = time; playing = false; } }
        }

        /// <summary>Time in seconds; while the state plays it advances with Time.time times speed.</summary>
        public float time
        {
            get { Settle(); return playing ? baseTime + (Time.time - startedAt) * speed : baseTime; }
            set { baseTime = value; startedAt = Time.time; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        /// <summary>A state that plays once stops and rewinds when it reaches its end, as in Unity.</summary>
        void Settle()
        {
            if (!playing || Loops) return;
            float t = baseTime + (Time.time - startedAt) * speed;
            if ((speed >= 0f && t >= length) || (speed < 0f && t <= 0f)) { playing = false; baseTime = 0f; }
        }

        bool Loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever; } }

        internal bool IsRunning { get { return owner.enabled && enabled; } }

        internal void Stop() { playing = false; baseTime = 0f; }
    }
}
