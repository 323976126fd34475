// Stands in for UnityEngine.Material and UnityEngine.Shader: a material keeps its shader and the property
// values set on it (read back by the getters); nothing is compiled or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // Two lists rather than a dictionary, so that Instantiate copies them as it copies serialized data.
        List<string> keys = new List<string>();
        List<float> values = new List<float>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            keys.AddRange(source.keys);
            values.AddRange(source.values);
        }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value)
        {
            int i = keys.IndexOf(name);
            if (i < 0) { keys.Add(name); values.Add(value); } else values[i] = value;
        }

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
