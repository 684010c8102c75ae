// Stand-in for the Unity engine (UnityEngine.dll): Object.Instantiate. A GameObject is cloned with its children and
// components; serialized field values are copied (lists, arrays and [Serializable] classes deeply), and references
// to objects inside the cloned tree point at their clones. Other fields keep their initial values, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const int MaxDepth = 7;
        static readonly object Skip = new object();
        static readonly MethodInfo MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject source = original as GameObject ?? (comp != null ? comp.gameObject : null);
            if (source == null)
            {
                // A non-GameObject object starts here as a memberwise copy, so even its
                // non-serialized fields keep the original's values; Unity's Instantiate leaves
                // those fields at their initial values.
                Object copy = original is Material ? new Material((Material)original) : (Object)MemberwiseClone.Invoke(original, null);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CreateTree(source, null, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            }
            root.name = source.name + "(Clone)";
            List<GameObject> tree = Lifecycle.Subtree(root);
            bool[] before = new bool[tree.Count];
            Lifecycle.ApplyActivation(tree, before);
            return comp != null ? (Object)map[comp] : root;
        }

        static GameObject CreateTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.activeSelfValue = source.activeSelfValue;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            Transform st = source.transform, t = go.transform;
            map[st] = t;
            if (parent != null) { t.SetParent(parent, false); }
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            GameObject holder = parent == null ? go : null;
            if (holder != null) go.activeSelfValue = false;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.components.Add(copy);
                Engine.Register(copy);
                if (c is Behaviour) ((Behaviour)copy).enabledValue = ((Behaviour)c).enabledValue;
                map[c] = copy;
            }
            foreach (Transform child in st.children.ToArray()) CreateTree(child.gameObject, t, map);
            if (holder != null) go.activeSelfValue = source.activeSelfValue;
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            Assembly engine = typeof(Object).Assembly;
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool engineState = t.Assembly == engine && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly;
                    if (!engineState && !SceneFill.IsSerialized(f)) continue;
                    object value = Copy(f.GetValue(from), f.FieldType, map, 0);
                    if (value != Skip) f.SetValue(to, value);
                }
            }
        }

        static object Copy(object value, Type declared, Dictionary<object, object> map, int depth)
        {
            if (value == null) return declared.IsValueType ? Skip : null;
            object mapped;
            if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal) return value;
            if (depth >= MaxDepth) return Skip;
            if (type.IsArray)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object v = Copy(src.GetValue(i), type.GetElementType(), map, depth + 1);
                    if (v == Skip) return Skip;
                    dst.SetValue(v, i);
                }
                return dst;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList dst = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object v = Copy(item, type.GetGenericArguments()[0], map, depth + 1);
                    if (v == Skip) return Skip;
                    dst.Add(v);
                }
                return dst;
            }
            bool engineType = type.Assembly == typeof(Object).Assembly;
            if (!engineType && ((type.Attributes & TypeAttributes.Serializable) == 0 || (type.Namespace ?? "").StartsWith("System"))) return Skip;
            if (type.IsValueType) return value;
            object copy = Activator.CreateInstance(type, true);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!SceneFill.IsSerialized(f)) continue;
                    object v = Copy(f.GetValue(value), f.FieldType, map, depth + 1);
                    if (v != Skip) f.SetValue(copy, v);
                }
            }
            return copy;
        }
    }
}
