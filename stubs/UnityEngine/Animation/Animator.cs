// Stands in for UnityEngine.Animator and UnityEngine.RuntimeAnimatorController: no state machine runs;
// parameters, triggers and the states played are recorded (and read back by the getters) so hosts and
// tests can see what the game asked for.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController() { }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static uint[] crcTable;

        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();

        /// <summary>Names of the triggers set and of the states played, in order (stand-in records for hosts and tests).</summary>
        public readonly List<string> TriggersSet = new List<string>();
        public readonly List<string> StatesPlayed = new List<string>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>CRC-32 of the UTF-8 name, giving every name a stable id.</summary>
        public static int StringToHash(string name)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (var b in Encoding.UTF8.GetBytes(name ?? "")) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            int id = (int)(crc ^ 0xFFFFFFFFu);
            lock (names) names[id] = name;
            return id;
        }

        static string NameOf(int id) { lock (names) return names.TryGetValue(id, out var n) ? n : id.ToString(); }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { TriggersSet.Add(NameOf(id)); }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { parameters[id] = value; }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return parameters.TryGetValue(id, out var v) && v is float f ? f : 0f; }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { parameters[id] = value; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            StatesPlayed.Add(NameOf(stateNameHash));
        }

        /// <summary>Evaluates the animator by deltaTime; there is no state machine here, so nothing changes.</summary>
        public void Update(float deltaTime) { }
    }
}
