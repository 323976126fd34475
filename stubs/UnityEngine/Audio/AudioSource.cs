// Stands in for UnityEngine.AudioSource and UnityEngine.AudioListener: settings and playback state are
// kept and timed against Time.time (a source plays until stopped or, unless it loops, until its clip's
// length has passed); nothing is heard.
using System;

namespace UnityEngine
{
    public class AudioBehaviour : Behaviour { }

    public sealed class AudioSource : AudioBehaviour
    {
        [NonSerialized] bool playing;
        [NonSerialized] float startAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>True from Play (or PlayDelayed, including the delay) until Stop or the end of a clip that does not loop.</summary>
        public bool isPlaying
        {
            get
            {
                if (playing && (clip == null || (!loop && Time.time - startAt >= clip.length))) playing = false;
                return playing;
            }
        }

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            playing = true;
            startAt = Time.time + delay;
        }

        public void Stop() { playing = false; }
    }

    public sealed class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
