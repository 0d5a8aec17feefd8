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
            if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    // The property store shared by Material and MaterialPropertyBlock.
    public class MaterialPropertyBlock
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>();

        public bool isEmpty => values.Count == 0;
        public void Clear() => values.Clear();
        internal void CopyFrom(MaterialPropertyBlock o) => values = new Dictionary<string, object>(o.values);
        internal T Get<T>(string name, T fallback) => values.TryGetValue(name, out object v) && v is T t ? t : fallback;

        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInt(string name, int value) => values[name] = (float)value;
        public void SetColor(string name, Color value) => values[name] = value;
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public void SetTexture(string name, Texture value) => values[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public int GetInt(string name) => (int)Get(name, 0f);
        public Color GetColor(string name) => values.TryGetValue(name, out object v) && v is Vector4 w ? new Color(w.x, w.y, w.z, w.w) : Get(name, default(Color));
        public Vector4 GetVector(string name) => values.TryGetValue(name, out object v) && v is Color c ? new Vector4(c.r, c.g, c.b, c.a) : Get(name, default(Vector4));
        public Texture GetTexture(string name) => Get<Texture>(name, null);
    }

    public class Material : Object
    {
        MaterialPropertyBlock props = new MaterialPropertyBlock();
        HashSet<string> keywords = new HashSet<string>();
        public Shader shader;
        public bool enableInstancing;
        public int renderQueue = -1;

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            enableInstancing = source.enableInstancing;
            renderQueue = source.renderQueue;
            CopyPropertiesFromMaterial(source);
        }

        public Color color { get => HasProperty("_Color") ? GetColor("_Color") : Color.white; set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public bool HasProperty(string name) => props.values.ContainsKey(name);
        public void CopyPropertiesFromMaterial(Material m) { props.CopyFrom(m.props); keywords = new HashSet<string>(m.keywords); }
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);

        public void SetFloat(string name, float value) => props.SetFloat(name, value);
        public void SetInt(string name, int value) => props.SetInt(name, value);
        public void SetColor(string name, Color value) => props.SetColor(name, value);
        public void SetVector(string name, Vector4 value) => props.SetVector(name, value);
        public void SetTexture(string name, Texture value) => props.SetTexture(name, value);
        public float GetFloat(string name) => props.GetFloat(name);
        public int GetInt(string name) => props.GetInt(name);
        public Color GetColor(string name) => props.GetColor(name);
        public Vector4 GetVector(string name) => props.GetVector(name);
        public Texture GetTexture(string name) => props.GetTexture(name);
    }
}
