// Stands in for UnityEngine.Material and UnityEngine.Shader: a material keeps its shader and the property
// values set on it (read back by the getters); nothing is compiled or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // Two lists rather than a dictionary, so that Instantiate copies them as it copies serialized data.
        List<string> keys = new List<string>();
        List<object> values = new List<object>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            keys.AddRange(source.keys);
            values.AddRange(source.values);
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public bool HasProperty(string name) { return keys.IndexOf(name) >= 0; }
        public void SetFloat(string name, float value) { Set(name, value); }
        public float GetFloat(string name) { return Get(name) is float f ? f : 0f; }
        public void SetColor(string name, Color value) { Set(name, value); }
        public Color GetColor(string name) { return Get(name) is Color c ? c : new Color(0f, 0f, 0f, 0f); }

        void Set(string name, object value)
        {
            int i = keys.IndexOf(name);
            if (i < 0) { keys.Add(name); values.Add(value); } else values[i] = value;
        }
        object Get(string name) { int i = keys.IndexOf(name); return i < 0 ? null : values[i]; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> loaded = new Dictionary<string, Shader>();

        /// <summary>Shaders are not compiled here, so every name gives one shader object carrying that name.</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!loaded.TryGetValue(name, out var s) || s == null) loaded[name] = s = new Shader { name = name };
            return s;
        }
    }
}
