// Stand-in for the Unity engine: Resources.Load from the "Resources" folder next to this assembly (text files, .asset JSON, blank placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_TextExtensions = { ".csv", ".txt", ".json", ".bytes" };

        static string Root
        {
            get
            {
                string loc = typeof(Object).Assembly.Location;
                string dir = string.IsNullOrEmpty(loc) ? AppContext.BaseDirectory : Path.GetDirectoryName(loc);
                return Path.Combine(dir, "Resources");
            }
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        /// <summary>
        /// TextAsset from "path.csv|.txt|.json|.bytes"; a ScriptableObject from "path.asset" (JSON of its serialized fields);
        /// any other asset type: a blank placeholder named after the file if a file "path.*" exists. Cached per path and type.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            string key = path + "|" + systemTypeInstance.FullName;
            if (s_Cache.TryGetValue(key, out Object cached) && cached) return cached;
            Object result = null;
            try { result = LoadUncached(path, systemTypeInstance); }
            catch (Exception e) { Debug.LogException(e); }
            if (result != null) s_Cache[key] = result;
            return result;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            var keys = new List<string>();
            foreach (var kv in s_Cache) if (ReferenceEquals(kv.Value, assetToUnload)) keys.Add(kv.Key);
            foreach (string k in keys) s_Cache.Remove(k);
        }

        static Object LoadUncached(string path, Type type)
        {
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            string name = Path.GetFileName(full);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;

            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in s_TextExtensions)
                    if (File.Exists(full + ext)) return new TextAsset(File.ReadAllText(full + ext)) { name = name };

            if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
            {
                if (!File.Exists(full + ".asset")) return null;
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = name;
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(full + ".asset")))
                    Fill(so, doc.RootElement);
                return so;
            }

            // A GameObject or component type always gives null, so no prefab can be loaded, unlike
            // Unity, which loads prefabs from a Resources folder.
            if (type.IsAbstract || type == typeof(Object) || type == typeof(TextAsset) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
            if (Directory.GetFiles(dir, name + ".*").Length == 0) return null;
            var placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = name;
            return placeholder;
        }

        static void Fill(object target, JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object) return;
            FieldInfo[] fields = Serialization.SerializedFields(target.GetType());
            foreach (JsonProperty p in json.EnumerateObject())
            {
                FieldInfo f = Array.Find(fields, x => x.Name == p.Name);
                if (f != null) f.SetValue(target, Convert(p.Value, f.FieldType));
            }
        }

        static object Convert(JsonElement v, Type t)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                var items = new List<object>();
                if (v.ValueKind == JsonValueKind.Array) foreach (JsonElement e in v.EnumerateArray()) items.Add(Convert(e, et));
                Array a = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(t);
                if (v.ValueKind == JsonValueKind.Array) foreach (JsonElement e in v.EnumerateArray()) list.Add(Convert(e, t.GetGenericArguments()[0]));
                return list;
            }
            // An object reference in the JSON becomes a new blank instance named after the value,
            // unlike Unity, where a serialized reference points to the referenced asset itself.
            if (typeof(Object).IsAssignableFrom(t))
            {
                var o = (Object)Activator.CreateInstance(t, true);
                o.name = v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString();
                return o;
            }
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.String && bool.Parse(v.GetString());
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive) return System.Convert.ChangeType(v.ValueKind == JsonValueKind.String ? (object)v.GetString() : v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (v.ValueKind == JsonValueKind.Object)
            {
                object o = t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);
                Fill(o, v);
                return o;
            }
            return null;
        }
    }
}
