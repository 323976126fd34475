// Stands in for UnityEngine.Audio.AudioMixer and AudioMixerGroup: a mixer has groups named by path
// ("Master/Music") and exposed float parameters, which SetFloat/GetFloat write and read; nothing is
// mixed. Mixers are assets that the host builds (AddGroup, ExposeParameter).
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        List<string> parameterNames = new List<string>();
        List<float> parameterValues = new List<float>();

        public AudioMixer() { }
        public AudioMixer(string name) { this.name = name; }

        /// <summary>Adds a group at path (e.g. "Master/SFX"); its name is the last part of the path.</summary>
        public AudioMixerGroup AddGroup(string path)
        {
            var g = new AudioMixerGroup { audioMixer = this, path = path };
            g.name = path.Substring(path.LastIndexOf('/') + 1);
            groups.Add(g);
            return g;
        }

        /// <summary>Exposes a float parameter so that SetFloat and GetFloat accept its name.</summary>
        public void ExposeParameter(string name, float value)
        {
            if (parameterNames.IndexOf(name) < 0) { parameterNames.Add(name); parameterValues.Add(value); }
        }

        /// <summary>The groups whose path contains subPath (case-insensitive).</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.FindAll(g => g.path.IndexOf(subPath ?? "", StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        }

        /// <summary>False when the parameter is not exposed, as in Unity.</summary>
        public bool SetFloat(string name, float value)
        {
            int i = parameterNames.IndexOf(name);
            if (i < 0) return false;
            parameterValues[i] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            int i = parameterNames.IndexOf(name);
            value = i < 0 ? 0f : parameterValues[i];
            return i >= 0;
        }
    }

    public class AudioMixerGroup : Object
    {
        internal string path;
        public AudioMixer audioMixer { get; internal set; }
    }
}
