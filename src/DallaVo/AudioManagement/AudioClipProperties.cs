/*
 * Holds serialisable playback settings for one audio clip, such as looping, mixer routing, volume
 * and spatial blend, editable in the Unity inspector.
 */
using System;
using DallaVo.Helper;
using UnityEngine;
using UnityEngine.Audio;

namespace DallaVo.AudioManagement
{
    [Serializable]
    public class AudioClipProperties
    {
        public string clipName;

        public bool looped;
        public bool releaseClipOnCancel;
        
        public AudioMixer audioMixer;
        public AudioMixerGroup audioMixerGroup;

        /// <summary>
        /// Reads the mixer's name, so audioMixer must be assigned.
        /// </summary>
        public string AudioMixerKey => audioMixer.name;

        public bool playOnAwake = true;

        [Range(0, 1)] public float volume = 1;
        /// <summary>
        /// 0 is fully 2D and 1 is fully 3D, as on AudioSource.
        /// </summary>
        [Range(0, 1)] public float spatialBlend = 1;

        /// <summary>
        /// Field initialisers still apply, so volume is 1 and playOnAwake is true.
        /// </summary>
        public AudioClipProperties(string clipName, float spatialBlend = 1, bool looped = false)
        {
            this.clipName = clipName;
            this.looped = looped;
            this.spatialBlend = spatialBlend;
        }

        public override string ToString()
        {
            return TypeHelper.GetDebugString(this);
        }
    }
}
