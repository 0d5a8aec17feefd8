// Stand-in for the engine's asset loading behind Resources: one JSON file an asset, references by asset name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class ResourceLoader
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly Dictionary<string, List<Action<Object>>> pending = new Dictionary<string, List<Action<Object>>>();
        static readonly JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static Object Load(string path, Type want)
        {
            string file = Path.Combine(Root, path + ".json");
            return File.Exists(file) ? LoadFile(file, want) : null;
        }

        internal static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) { if (Load(path, typeof(T)) is T one) list.Add(one); return list.ToArray(); }
            string[] files = Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files) if (LoadFile(f, typeof(T)) is T t) list.Add(t);
            return list.ToArray();
        }

        static Object LoadFile(string file, Type want)
        {
            file = Path.GetFullPath(file);
            if (cache.TryGetValue(file, out Object cached)) return cached;
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options);
            JsonElement root = doc.RootElement;
            Type t = TypeOf(root) ?? want;
            // A GameObject type gives an error and null here, while Unity's Resources.Load returns
            // a prefab as a GameObject.
            if (t == null || t.IsAbstract || !typeof(Object).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
            {
                Debug.LogError("Resources: no asset class for " + file);
                return null;
            }
            Object o = (Object)Engine.NewInstance(t);
            if (o.InstanceId == 0) o.Register();
            o.name = Path.GetFileNameWithoutExtension(file);
            cache[file] = o;
            Populate(o, root);
            Engine.FillDefaults(o);
            if (o is ScriptableObject so) Engine.Awaken(so);
            return o;
        }

        static Type TypeOf(JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty("$type", out JsonElement n)) return null;
            string name = n.GetString();
            if (types.TryGetValue(name, out Type t)) return t;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException ex) { all = ex.Types; }
                foreach (Type x in all) if (x != null && (x.FullName == name || x.Name == name)) { t = x; break; }
                if (t != null) break;
            }
            if (t == null) Debug.LogError("Resources: unknown $type " + name);
            return types[name] = t;
        }

        static void Populate(object target, JsonElement obj)
        {
            Type type = target.GetType();
            foreach (JsonProperty p in obj.EnumerateObject())
            {
                if (p.Name == "$type") continue;
                FieldInfo f = null;
                for (Type t = type; t != null && f == null; t = t.BaseType)
                    f = t.GetField(p.Name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                PropertyInfo prop = f == null ? type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
                Type ft = f?.FieldType ?? prop?.PropertyType;
                if (ft == null || (prop != null && !prop.CanWrite)) { Debug.LogWarning("Resources: " + type.Name + " has no field " + p.Name); continue; }
                Action<object> set = v => { if (f != null) f.SetValue(target, v); else prop.SetValue(target, v); };
                set(Convert(p.Value, ft, v => set(v)));
            }
        }

        static object Convert(JsonElement e, Type t, Action<Object> fixup)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsPrimitive || t == typeof(decimal))
                return System.Convert.ChangeType(e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t == typeof(LayerMask) && e.ValueKind != JsonValueKind.Object)
                return (LayerMask)(e.ValueKind == JsonValueKind.Number ? e.GetInt32() : LayerMask.GetMask(new List<string>(Strings(e)).ToArray()));
            if (typeof(Object).IsAssignableFrom(t)) return Reference(e.GetString(), t, fixup);
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                Array a = Array.CreateInstance(et, e.GetArrayLength());
                int i = 0;
                foreach (JsonElement x in e.EnumerateArray()) { int at = i++; a.SetValue(Convert(x, et, v => a.SetValue(Fit(v, et), at)), at); }
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement x in e.EnumerateArray()) { int at = list.Count; list.Add(Convert(x, et, v => list[at] = Fit(v, et))); }
                return list;
            }
            Type real = TypeOf(e) ?? t;
            object o = real.IsValueType ? Activator.CreateInstance(real) : Engine.NewInstance(real);
            Populate(o, e);
            return o;
        }

        static IEnumerable<string> Strings(JsonElement e)
        {
            if (e.ValueKind == JsonValueKind.String) yield return e.GetString();
            else foreach (JsonElement x in e.EnumerateArray()) yield return x.GetString();
        }

        static Object Fit(Object o, Type t)
        {
            if (o == null || t.IsInstanceOfType(o)) return o;
            if (o is GameObject g && typeof(Component).IsAssignableFrom(t)) return g.GetComponent(t);
            if (o is Component c && t == typeof(GameObject)) return c.gameObject;
            return null;
        }

        /// <summary>An asset or prefab by name; one not there yet is filled in when the start registers it.</summary>
        static Object Reference(string name, Type t, Action<Object> fixup)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Object found = Fit(EngineHost.FindAsset(name), t);
            if (found == null)
                foreach (string f in Directory.Exists(Root) ? Directory.GetFiles(Root, name + ".json", SearchOption.AllDirectories) : new string[0])
                    if ((found = Fit(LoadFile(f, t), t)) != null) break;
            if (found == null)
            {
                if (!pending.TryGetValue(name, out List<Action<Object>> list)) pending[name] = list = new List<Action<Object>>();
                list.Add(o => fixup(Fit(o, t)));
            }
            return found;
        }

        internal static void Registered(string name, Object asset)
        {
            if (!pending.TryGetValue(name, out List<Action<Object>> list)) return;
            pending.Remove(name);
            foreach (Action<Object> fix in list) fix(asset);
        }

        internal static void Reset() { cache.Clear(); pending.Clear(); }
    }
}
