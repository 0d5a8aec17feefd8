// Stand-in for UnityEngine.Material, MaterialPropertyBlock and Shader: named shader properties held and
// read back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Any name gives a shader here, made on first request, while Unity's Shader.Find
            // returns null for a shader it cannot find.
            if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    // The property store shared by Material and MaterialPropertyBlock.
    public class MaterialPropertyBlock
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>();

        internal void CopyFrom(MaterialPropertyBlock o) => values = new Dictionary<string, object>(o.values);
        internal T Get<T>(string name, T fallback) => values.TryGetValue(name, out object v) && v is T t ? t : fallback;

        public void SetFloat(string name, float value) => values[name] = value;
        public void SetColor(string name, Color value) => values[name] = value;
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public Color GetColor(string name) => values.TryGetValue(name, out object v) && v is Vector4 w ? new Color(w.x, w.y, w.z, w.w) : Get(name, default(Color));
        public Vector4 GetVector(string name) => values.TryGetValue(name, out object v) && v is Color c ? new Vector4(c.r, c.g, c.b, c.a) : Get(name, default(Vector4));
    }

    public class Material : Object
    {
        MaterialPropertyBlock props = new MaterialPropertyBlock();
        public Shader shader;
        public bool enableInstancing;

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            enableInstancing = source.enableInstancing;
            props.CopyFrom(source.props);
        }

        public Color color { get => props.values.ContainsKey("_Color") ? GetColor("_Color") : Color.white; set => SetColor("_Color", value); }
        public Texture mainTexture { get => props.Get<Texture>("_MainTex", null); set => props.values["_MainTex"] = value; }

        public void SetFloat(string name, float value) => props.SetFloat(name, value);
        public void SetColor(string name, Color value) => props.SetColor(name, value);
        public void SetVector(string name, Vector4 value) => props.SetVector(name, value);
        public float GetFloat(string name) => props.GetFloat(name);
        public Color GetColor(string name) => props.GetColor(name);
        public Vector4 GetVector(string name) => props.GetVector(name);
    }
}
