// Stand-in for the Unity engine (UnityEngine.dll): asset bundles. A bundle "X.unity3d" is either
//   - a folder X.unity3d/ holding <AssetName>.json for each asset (a .txt file gives a TextAsset's text), or
//   - a JSON file X.unity3d: { "AssetName": {...}, ... }.
// An asset's JSON: "$type" names its class (else the requested type is made); a ScriptableObject or other object gets
// its serialized fields (public or [SerializeField]) filled from the keys of the same name, any case (lists,
// arrays, nested classes, enums by number or name, primitives), then OnAfterDeserialize(). A GameObject asset gets
// the components named in "$components": ["UIAtlas", ...]. A TextAsset's JSON is its text (a string) or the JSON itself.
// A name the bundle lacks gives a blank placeholder, as Resources does for art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        string path;
        Dictionary<string, JsonElement> entries;
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>The bundle at that path (file or folder), or null when there is none.</summary>
        public static AssetBundle CreateFromFile(string path)
        {
            if (!Directory.Exists(path) && !File.Exists(path)) return null;
            AssetBundle bundle = new AssetBundle { path = path, name = Path.GetFileName(path.TrimEnd('/')) };
            if (File.Exists(path))
            {
                bundle.entries = new Dictionary<string, JsonElement>();
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject()) bundle.entries[p.Name] = p.Value.Clone();
                }
            }
            return bundle;
        }

        public Object Load(string name)
        {
            // Asked for as Object, an asset comes back here as a GameObject unless its JSON gives
            // a "$type" to use instead; Unity returns whatever object the bundle stores under that
            // name.
            return Load(name, typeof(Object));
        }

        public Object Load(string name, Type type)
        {
            string key = name + "|" + type.FullName;
            Object asset;
            if (loaded.TryGetValue(key, out asset) && asset != null) return asset;
            string json = null;
            if (entries != null)
            {
                JsonElement e;
                if (entries.TryGetValue(name, out e)) json = e.GetRawText();
            }
            else if (File.Exists(Path.Combine(path, name + ".json")))
            {
                json = File.ReadAllText(Path.Combine(path, name + ".json"));
            }
            else if (type == typeof(TextAsset) && File.Exists(Path.Combine(path, name + ".txt")))
            {
                return loaded[key] = new TextAsset { name = name, m_Text = File.ReadAllText(Path.Combine(path, name + ".txt")) };
            }
            // A name the bundle lacks still yields an object here, and a Placeholder result is
            // cached under the same key like a real asset; Unity's AssetBundle.Load gives null for
            // a name the bundle does not hold.
            asset = json != null ? FromJson(json, name, type) : Placeholder(name, type);
            if (asset != null) loaded[key] = asset;
            return asset;
        }

        /// <summary>Loads at once; the request is done (a coroutine yielding it goes on next frame).</summary>
        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            // Unity fills an AssetBundleRequest over later frames, so isDone can be false at
            // first; this stub hands back a request that is already done.
            return new AssetBundleRequest { loaded = Load(name, type), done = true };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in loaded.Values) Engine.DestroyNow(o);
            }
            loaded.Clear();
            entries = null;
            destroyed = true;
        }

        #region JSON
        /// <summary>A blank asset of the type; a GameObject carries the component named like it if there is one.</summary>
        internal static Object Placeholder(string name, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                List<Type> types = new List<Type>();
                Type named = TypeFinder.Find(name, typeof(Component));
                if (named != null) types.Add(named);
                GameObject go = Resources.Prefab(name, types, type);
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
            }
            if (type.IsAbstract) return null;
            Object o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type)
                : type == typeof(Texture2D) ? new Texture2D(0, 0) : (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        internal static Object FromJson(string json, string name, Type type)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                JsonElement root = doc.RootElement;
                JsonElement e;
                if (type == typeof(TextAsset)) return new TextAsset { name = name, m_Text = root.ValueKind == JsonValueKind.String ? root.GetString() : json };
                if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("$type", out e))
                {
                    Type named = TypeFinder.Find(e.GetString(), typeof(object));
                    if (named != null && type.IsAssignableFrom(named)) type = named;
                }
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
                {
                    List<Type> types = new List<Type>();
                    if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("$components", out e))
                    {
                        foreach (JsonElement t in e.EnumerateArray())
                        {
                            Type ct = TypeFinder.Find(t.GetString(), typeof(Component));
                            if (ct != null) types.Add(ct);
                        }
                    }
                    GameObject go = Resources.Prefab(name, types, type);
                    return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
                }
                if (type.IsAbstract) return null;
                Object asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                Populate(asset, root, 0);
                ISerializationCallbackReceiver receiver = asset as ISerializationCallbackReceiver;
                if (receiver != null) receiver.OnAfterDeserialize();
                return asset;
            }
        }

        /// <summary>Sets the target's serialized fields from the JSON object's keys; absent lists become empty, strings "".</summary>
        static void Populate(object target, JsonElement obj, int depth)
        {
            if (obj.ValueKind != JsonValueKind.Object) return;
            foreach (FieldInfo f in SceneFill.SerializedFields(target.GetType()))
            {
                JsonElement v;
                if (obj.TryGetProperty(f.Name, out v) || TryGetIgnoreCase(obj, f.Name, out v)) f.SetValue(target, Convert(v, f.FieldType, depth + 1));
                else if (f.GetValue(target) == null) f.SetValue(target, Empty(f.FieldType));
            }
        }

        static bool TryGetIgnoreCase(JsonElement obj, string name, out JsonElement value)
        {
            foreach (JsonProperty p in obj.EnumerateObject())
            {
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) { value = p.Value; return true; }
            }
            value = default(JsonElement);
            return false;
        }

        static object Empty(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            return null;
        }

        static object Convert(JsonElement v, Type t, int depth)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : Empty(t);
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.GetBoolean();
            long whole;
            if (t.IsPrimitive && t != typeof(float) && t != typeof(double) && v.ValueKind == JsonValueKind.Number && v.TryGetInt64(out whole))
            {
                return System.Convert.ChangeType(whole, t);
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                double d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), System.Globalization.CultureInfo.InvariantCulture) : v.GetDouble();
                return System.Convert.ChangeType(d, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t) || depth > 10) return null;
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                foreach (JsonElement e in v.EnumerateArray()) list.Add(Convert(e, item, depth + 1));
                if (!t.IsArray) return list;
                Array array = Array.CreateInstance(item, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (v.ValueKind != JsonValueKind.Object) return JsonSerializer.Deserialize(v.GetRawText(), t);
            object o = Activator.CreateInstance(t, true);
            Populate(o, v, depth);
            return o;
        }
        #endregion
    }
}
