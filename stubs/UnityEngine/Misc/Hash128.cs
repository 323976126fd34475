// Stands in for UnityEngine.Hash128: a 128-bit value written as 32 hex digits.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        ulong hi, lo;

        /// <summary>Reads up to 32 hex digits (missing ones count as 0); other characters end the value.</summary>
        public static Hash128 Parse(string hashString)
        {
            var h = new Hash128();
            var s = hashString ?? "";
            for (int i = 0; i < 32; i++)
            {
                int d = i < s.Length ? Uri.IsHexDigit(s[i]) ? Convert.ToInt32(s[i].ToString(), 16) : -1 : 0;
                if (d < 0) break;
                if (i < 16) h.hi |= (ulong)d << (60 - 4 * i); else h.lo |= (ulong)d << (60 - 4 * (i - 16));
            }
            return h;
        }

        public override string ToString() { return hi.ToString("x16") + lo.ToString("x16"); }
        public bool Equals(Hash128 other) { return hi == other.hi && lo == other.lo; }
        public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
        public override int GetHashCode() { return (hi ^ lo).GetHashCode(); }
    }
}
