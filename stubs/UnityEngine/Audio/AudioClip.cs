// Stands in for UnityEngine.AudioClip: a sound asset whose length comes from its sample count and
// frequency; there is no sample data and nothing is heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        int samples, frequency;

        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }
}
