// Stands in for UnityEngine.AudioSource and UnityEngine.AudioListener: settings and playback state are
// kept and timed against Time.time (a source plays until stopped or, unless it loops, until its clip's
// length has passed at its pitch); nothing is heard.
using System;

namespace UnityEngine
{
    public class AudioBehaviour : Behaviour { }

    public sealed class AudioSource : AudioBehaviour
    {
        [NonSerialized] bool playing, paused;
        [NonSerialized] float startAt, offset, pausedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>True from Play (or PlayDelayed, including the delay) until Stop or the end of a clip that does not loop.</summary>
        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                if (!loop && Elapsed() >= ClipSeconds()) playing = false;
                return playing;
            }
        }

        /// <summary>Playback position in seconds within the clip.</summary>
        public float time
        {
            get
            {
                if (!playing) return 0f;
                float len = clip != null ? clip.length : 0f, t = Math.Max(0f, Elapsed()) * Math.Abs(pitch);
                return len <= 0f ? 0f : loop ? t % len : Math.Min(t, len);
            }
            set { offset = value / Math.Max(Math.Abs(pitch), 1e-6f); startAt = Now(); }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            playing = true; paused = false; offset = 0f;
            startAt = Now() + delay;
        }

        public void Stop() { playing = false; paused = false; }

        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Now(); } }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startAt += Now() - pausedAt;
        }

        float Now() { return Time.time; }
        float Elapsed() { return (paused ? pausedAt : Now()) - startAt + offset; }
        float ClipSeconds() { return clip != null && pitch != 0f ? clip.length / Math.Abs(pitch) : float.PositiveInfinity; }
    }

    public sealed class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
