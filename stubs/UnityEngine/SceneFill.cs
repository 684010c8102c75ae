// Stand-in for the Unity engine (UnityEngine.dll): what a scene or prefab file would have set. Scenes are not written:
// a component created "in a scene" (Engine.CreateSceneObject, a Resources/asset-bundle prefab, a loaded scene) gets
// each null serialized field filled:
//   - GameObject field: a new child named after the field; Transform field: that child's transform; a prefab field
//     (its name holds "prefab", any case) gets an asset object in place of the child: not in the scene, not shown,
//     its Instantiate clones are (it carries what Engine.PrefabMade adds); a "…recycle…" field (the holder of rows not
//     in use) gets a hidden child;
//   - Component field: the scene's only instance of that type when the type is a singleton (one live instance on a
//     root object, or a class with a static field/property of its own type), else a new child named after the field
//     carrying that component (itself filled); abstract types, types already on the fill path and depth > 6 stay null;
//     a tween (UITweener) that a script holds starts disabled, as scenes keep them until the script plays them;
//   - List<T>/T[] become empty and strings "" (as Unity's deserialization does); a list of GameObjects or components
//     that the inspector had set gets as many filled elements (children "field_0", "field_1"…) as the plain list
//     <DataPath>/Resources/inspector.txt names for it, one "Type.field=length" a line ("Type.field=length,Comp1,Comp2":
//     each element also carries those components, as the prefab's slots did); a list of values (colours) gets as many
//     default values.
// Engine.FillField chooses the reference fields filled (default: those declared in the game's own classes, not in the
// engine or in the NGUI/HOTween stand-ins, which set up their own).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SceneFill
    {
        const int MaxDepth = 6;

        internal static bool IsGameField(FieldInfo f)
        {
            string asm = f.DeclaringType.Assembly.GetName().Name;
            return asm != "UnityEngine" && asm != "NGUI" && asm != "HOTween";
        }

        /// <summary>Instance fields Unity serializes: public or [SerializeField], not [NonSerialized], const, readonly or delegates.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f)) yield return f;
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            // Unity skips a field whose type it cannot serialize, such as a Dictionary. This test
            // never looks at the field's type, so such a public field still counts here.
            if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        internal static void AddAndFill(GameObject go, params Type[] types)
        {
            bool active = go.activeSelfValue;
            go.activeSelfValue = false;
            List<Component> added = new List<Component>();
            foreach (Type t in types) added.Add(go.GetComponent(t) ?? go.AddComponent(t));
            foreach (Component c in added) Fill(c, new List<Type>(), 0);
            if (active)
            {
                go.activeSelfValue = true;
                List<GameObject> tree = Lifecycle.Subtree(go);
                bool[] before = new bool[tree.Count];
                Lifecycle.ApplyActivation(tree, before);
            }
        }

        internal static void Fill(Component c, List<Type> path, int depth)
        {
            path.Add(c.GetType());
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                Type ft = f.FieldType;
                object now = f.GetValue(c);
                bool isList = ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>));
                // a list the code initialises empty, or sized with no elements (new UILabel[4]), still gets the inspector's
                if (now != null && !(isList && Blank(ft, (IList)now))) continue;
                if (ft == typeof(string)) f.SetValue(c, "");
                else if (isList) f.SetValue(c, FilledList(c, f, path, depth));
                else if ((ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)) && Engine.FillField(f))
                {
                    object value = Reference(c, f.Name, ft, path, depth);
                    if (value != null) f.SetValue(c, value);
                    if (value != null) AddInspectorComponents(c, f, value);
                }
            }
            path.RemoveAt(path.Count - 1);
        }

        static bool Blank(Type ft, IList list)
        {
            Type et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
            if (list.Count > 0 && et != typeof(GameObject) && !typeof(Component).IsAssignableFrom(et)) return false;
            foreach (object o in list) if (o != null) return false;
            return true;
        }

        static Dictionary<string, int> inspectorLengths;
        static readonly Dictionary<string, string[]> inspectorComponents = new Dictionary<string, string[]>();

        /// <summary>An empty list, or one with the inspector's elements when inspector.txt names its length.</summary>
        static object FilledList(Component c, FieldInfo f, List<Type> path, int depth)
        {
            Type ft = f.FieldType, et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
            int n = 0;
            bool objects = et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et);
            if ((objects || et.IsValueType) && Engine.FillField(f))
            {
                InspectorLengths().TryGetValue(c.GetType().Name + "." + f.Name, out n);
                if (n == 0) InspectorLengths().TryGetValue(f.DeclaringType.Name + "." + f.Name, out n);
            }
            IList sized = (IList)f.GetValue(c);
            if (n == 0 && sized != null && objects && Engine.FillField(f)) n = sized.Count;
            IList list = ft.IsArray ? (IList)Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(ft);
            string[] comps;
            if (!inspectorComponents.TryGetValue(c.GetType().Name + "." + f.Name, out comps)) inspectorComponents.TryGetValue(f.DeclaringType.Name + "." + f.Name, out comps);
            for (int i = 0; i < n; i++)
            {
                object element = objects ? Reference(c, f.Name + "_" + i, et, path, depth) : Activator.CreateInstance(et);
                GameObject go = element is Component ? ((Component)element).gameObject : element as GameObject;
                AddInspectorComponents(c, f, element);
                // "Type.field=5,..": each element sits in a slot object of its own (code reaching element.transform.parent)
                if (go != null && comps != null && Array.Exists(comps, s => s.Trim() == "..")) go.transform.SetParent(NewChild(c, f.Name + "Slot_" + i).transform, false);
                if (ft.IsArray) list[i] = element;
                else list.Add(element);
            }
            return list;
        }

        /// <summary>"Type.field=4,Comp" (a list: each element) or "Type.field=1,Comp" (one reference): the field's object
        /// carries Comp too, as the prefab's object did.</summary>
        static void AddInspectorComponents(Component c, FieldInfo f, object element)
        {
            string[] comps;
            InspectorLengths();
            if (!inspectorComponents.TryGetValue(c.GetType().Name + "." + f.Name, out comps)) inspectorComponents.TryGetValue(f.DeclaringType.Name + "." + f.Name, out comps);
            GameObject go = element is Component ? ((Component)element).gameObject : element as GameObject;
            foreach (string typeName in go == null || comps == null ? new string[0] : comps)
            {
                Type t = null;
                foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies()) t = t ?? a.GetType(typeName.Trim());
                if (t != null && go.GetComponent(t) == null) Engine.Fill(go.AddComponent(t));
            }
        }

        static Dictionary<string, int> InspectorLengths()
        {
            if (inspectorLengths != null) return inspectorLengths;
            inspectorLengths = new Dictionary<string, int>();
            string file = System.IO.Path.Combine(Engine.DataPath ?? "", "Resources", "inspector.txt");
            if (System.IO.File.Exists(file))
            {
                foreach (string line in System.IO.File.ReadAllLines(file))
                {
                    int eq = line.IndexOf('=');
                    int n;
                    string[] value = eq > 0 ? line.Substring(eq + 1).Split(',') : null;
                    if (eq > 0 && !line.StartsWith("#") && int.TryParse(value[0].Trim(), out n)) inspectorLengths[line.Substring(0, eq).Trim()] = n;
                    if (eq > 0 && !line.StartsWith("#") && value.Length > 1) inspectorComponents[line.Substring(0, eq).Trim()] = value.Skip(1).ToArray();
                }
            }
            return inspectorLengths;
        }

        static object Reference(Component owner, string name, Type type, List<Type> path, int depth)
        {
            if (type == typeof(GameObject) || type == typeof(Transform))
            {
                GameObject child = NewChild(owner, name);
                return type == typeof(GameObject) ? (object)child : child.transform;
            }
            if (type.IsAbstract || type.ContainsGenericParameters || path.Contains(type)) return null;
            Component single = Singleton(type);
            if (single != null) return single;
            if (depth >= MaxDepth) return null;   // a singleton class with no instance yet gets its scene object (a page's own content)
            GameObject go = NewChild(owner, name);
            Component c = go.AddComponent(type);
            if (IsTweener(type)) ((Behaviour)c).enabled = false;   // tweens a script holds wait, disabled, until it plays them
            Fill(c, path, depth + 1);
            if (go.isAsset && name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 && Engine.PrefabMade != null) Engine.PrefabMade(go);
            return c;
        }

        static bool IsTweener(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType) if (t.Name == "UITweener") return true;
            return false;
        }

        /// <summary>
        /// The field's object: a child of the owner; for a prefab field ("…Prefab…") an asset of its own, as a prefab field
        /// points at an asset and not at a scene object (never shown; its clones are); a "…recycle…" holder, where rows not
        /// in use wait, is a hidden child.
        /// </summary>
        static GameObject NewChild(Component owner, string name)
        {
            bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            GameObject child = new GameObject(name, owner.gameObject.isAsset || prefab);
            child.layer = owner.gameObject.layer;
            child.activeSelfValue = name.IndexOf("recycle", StringComparison.OrdinalIgnoreCase) < 0;
            if (!prefab) child.transform.SetParent(owner.transform, false);
            return child;
        }

        static Component Singleton(Type type)
        {
            Component found = null;
            foreach (Object o in Engine.FindAll(type, true, false))
            {
                if (o.GetType() != type) continue;
                if (found != null) return null;
                found = (Component)o;
            }
            if (found == null) return null;
            return found.transform.parent == null || IsSingletonClass(type) ? found : null;
        }

        static bool IsSingletonClass(Type type)
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (FieldInfo f in type.GetFields(flags)) if (f.FieldType == type && f.Name != "current") return true;   // NGUI's "current" (the widget whose event runs) is no singleton
            foreach (PropertyInfo p in type.GetProperties(flags)) if (p.PropertyType == type) return true;
            return false;
        }
    }

    /// <summary>Finds the game's classes by name in the loaded assemblies.</summary>
    internal static class TypeFinder
    {
        static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>();

        internal static Type Find(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string key = name + "|" + baseType.FullName;
            Type found;
            if (cache.TryGetValue(key, out found)) return found;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types; }
                foreach (Type t in types)
                {
                    if (t != null && (t.Name == name || t.FullName == name) && baseType.IsAssignableFrom(t) && !t.IsAbstract) { found = t; break; }
                }
                if (found != null) break;
            }
            cache[key] = found;
            return found;
        }
    }
}
