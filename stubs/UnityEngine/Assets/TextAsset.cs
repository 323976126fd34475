// Stands in for UnityEngine.TextAsset: text or binary data served as an asset.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        /// <summary>Binary asset (a .bytes file in Unity); made by the host.</summary>
        public TextAsset(byte[] bytes) { data = (byte[])(bytes ?? new byte[0]).Clone(); }

        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return (byte[])data.Clone(); } }
        public override string ToString() { return text; }
    }
}
