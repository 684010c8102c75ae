// Stand-in for the Unity engine (UnityEngine.dll): Resources, the assets shipped with the game, read from
// <Application.dataPath>/Resources/:
//   - a prefab ("Prefab/HeroItem", GameObject or component request): an asset GameObject named after the path's last
//     segment carrying the component(s) named on the line "path=Type1,Type2" of Resources/prefabs.txt, else the
//     component named by the last segment (plus the requested component type), filled as a scene object would be,
//     with the events wired on lines "path Comp.list=Target.Method" (a button's onClick calling the row's handler; on
//     "path/Child/Sub Comp.list=…" the named child's), a text set on "path Comp.spriteName=Name" (art's placeholder);
//     a line "path/Child/Sub=Type" gives the prefab that named child (what code finds with transform.Find), carrying
//     Type; then what Engine.PrefabMade adds (the player's scene data);
//     Engine.RegisterPrefab(path, go) overrides;
//   - a TextAsset: the text of Resources/<path>.txt (or .json, .bytes, or the exact name);
//   - any other type: Resources/<path>.json filled into it when present (see AssetBundle), else a blank placeholder
//     of that type named after the last segment (atlases, textures, shaders, fonts, effects).
// Each path is loaded once; later loads give the same asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal string m_Text = "";
        internal byte[] m_Bytes;

        public TextAsset() { }

        public string text { get { return m_Text; } }
        public byte[] bytes { get { return m_Bytes ?? System.Text.Encoding.UTF8.GetBytes(m_Text); } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static Dictionary<string, string> prefabList;

        static string Folder { get { return Path.Combine(Application.dataPath, "Resources"); } }

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            string key = path + "|" + (type == null ? "" : type.FullName);
            Object asset;
            if (loaded.TryGetValue(key, out asset) && asset != null) return asset;
            asset = Make(path, type);
            if (asset != null) loaded[key] = asset;
            return asset;
        }

        static Object Make(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            string text = TextFile(path), json = Path.Combine(Folder, path + ".json");
            if (type == null || type == typeof(Object))
            {
                if (text != null && !File.Exists(json)) type = typeof(TextAsset);
                else if (File.Exists(json)) return AssetBundle.FromJson(File.ReadAllText(json), name, typeof(Object));
                else type = typeof(GameObject);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Engine.RegisteredPrefab(path);
                if (go == null)
                {
                    go = PrefabChildren(Prefab(name, PrefabTypes(path, name), type), path);
                    WireEvents(go, path);
                    if (Engine.PrefabMade != null) Engine.PrefabMade(go);
                }
                return type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            if (type == typeof(TextAsset))
            {
                if (text == null) Debug.LogWarning("Resources: no text file for '" + path + "' in " + Folder);
                return new TextAsset { name = name, m_Text = text ?? "" };
            }
            if (File.Exists(json)) return AssetBundle.FromJson(File.ReadAllText(json), name, type);
            return AssetBundle.Placeholder(name, type);
        }

        /// <summary>An asset GameObject (never in the scene) carrying the components, filled as in a scene.</summary>
        internal static GameObject Prefab(string name, List<Type> types, Type requested)
        {
            if (requested != null && typeof(Component).IsAssignableFrom(requested) && !requested.IsAbstract && !types.Contains(requested)) types.Add(requested);
            GameObject go = new GameObject(name, true);
            SceneFill.AddAndFill(go, types.ToArray());
            return go;
        }

        /// <summary>The prefab's named children from the lines "path/Child/Sub=Type1,Type2" of prefabs.txt.</summary>
        static GameObject PrefabChildren(GameObject go, string path)
        {
            foreach (string line in new List<string>(prefabList.Keys))
            {
                if (!line.StartsWith(path + "/") || line.Contains(" ")) continue;
                Transform parent = go.transform;
                foreach (string step in line.Substring(path.Length + 1).Split('/'))
                {
                    Transform child = parent.Find(step);
                    if (child == null)
                    {
                        child = new GameObject(step, true).transform;
                        child.SetParent(parent, false);
                    }
                    parent = child;
                }
                SceneFill.AddAndFill(parent.gameObject, PrefabTypes(line, parent.name).ToArray());
            }
            return go;
        }

        static List<Type> PrefabTypes(string path, string name)
        {
            if (prefabList == null)
            {
                prefabList = new Dictionary<string, string>();
                string file = Path.Combine(Folder, "prefabs.txt");
                if (File.Exists(file))
                {
                    foreach (string line in File.ReadAllLines(file))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0 && !line.TrimStart().StartsWith("#")) prefabList[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    }
                }
            }
            List<Type> types = new List<Type>();
            string names;
            foreach (string typeName in prefabList.TryGetValue(path, out names) ? names.Split(',') : new[] { name })
            {
                Type t = TypeFinder.Find(typeName.Trim(), typeof(Component));
                if (t != null) types.Add(t);
                else if (names != null) Debug.LogWarning("Resources: no component type '" + typeName + "' for " + path);
            }
            return types;
        }

        /// <summary>
        /// The events the inspector wired on the prefab, "path Comp.list=Target.Method" in prefabs.txt (or "path/Child/Sub …"
        /// on that named child): the object's Comp (a button) gets in its list (onClick) a delegate to Method of its
        /// component Target (the row's handler), on the object or above it; "path Comp.member=Value" sets Comp's
        /// string property (a placeholder's spriteName).
        /// </summary>
        static void WireEvents(GameObject go, string path)
        {
            foreach (KeyValuePair<string, string> line in prefabList)
            {
                int space = line.Key.IndexOf(' ');
                if (space < 0 || (line.Key.Substring(0, space) != path && !line.Key.StartsWith(path + "/"))) continue;
                Transform on = go.transform;
                foreach (string step in line.Key.Substring(path.Length, space - path.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) on = on.Find(step);
                string[] member = line.Key.Substring(space + 1).Trim().Split('.'), call = line.Value.Split('.');
                Component source = on.GetComponent(TypeFinder.Find(member[0], typeof(Component)));
                PropertyInfo text = source.GetType().GetProperty(member[1], typeof(string));
                if (text != null) { text.SetValue(source, line.Value.Trim()); continue; }
                Type targetType = TypeFinder.Find(call[0], typeof(Component));
                Component target = null;
                for (Transform t = on; target == null && t != null; t = t.parent) target = t.GetComponent(targetType);
                FieldInfo list = source.GetType().GetField(member[1]);
                ((IList)list.GetValue(source)).Add(Activator.CreateInstance(list.FieldType.GetGenericArguments()[0], target, call[1]));
            }
        }

        static string TextFile(string path)
        {
            foreach (string ext in new[] { ".txt", ".json", ".bytes", "" })
            {
                string file = Path.Combine(Folder, path + ext);
                if (File.Exists(file)) return File.ReadAllText(file);
            }
            return null;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Engine.FindAll(typeof(T), true, true)) list.Add((T)o);
            return list.ToArray();
        }

        /// <summary>Forgets loaded assets that nothing in the scene holds: here, every cached asset (they reload on demand).</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            loaded.Clear();
            return new AsyncOperation { done = true };
        }
    }
}
