// Stand-in for the Unity engine (UnityEngine.dll): the MonoBehaviour life cycle (Awake, OnEnable, Start, OnDisable,
// OnDestroy, messages), called by reflection on methods of any visibility, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Finds message methods by reflection, walking up from the most derived type and caching each
    /// lookup, misses included, by type, name and argument count. Call logs an exception thrown by
    /// the invoked method and returns null, so the loop over other scripts goes on. Activation runs
    /// Awake once per behaviour, then OnEnable when it is enabled and active; the awoken and
    /// enableCalled flags keep either from running twice, and deactivating a GameObject also stops
    /// its behaviours' coroutines. RunStarts repeats up to ten passes, so behaviours added or
    /// enabled during a Start get their own Start in the same frame, before Update.
    /// </summary>
    internal static class Lifecycle
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most derived instance method of that name taking argCount arguments (0 also matches an optional one).</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == argCount || (argCount == 0 && n == 1 && m.GetParameters()[0].IsOptional)) { found = m; break; }
                }
            }
            cache[key] = found;
            return found;
        }

        /// <summary>Calls m; an exception is logged and does not stop the caller.</summary>
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            if (m.GetParameters().Length == 1 && (args == null || args.Length == 0)) args = new object[] { Type.Missing };
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
            }
            catch (ArgumentException ex)
            {
                Debug.LogException(ex);
            }
            return null;
        }

        internal static object CallSimple(object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name, 0);
            return m == null ? null : Call(target, m, null);
        }

        /// <summary>Calls the method on every component of go; true when one had it.</summary>
        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                MethodInfo m = FindMethod(c.GetType(), name, 1);
                if (m == null || (value != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                {
                    m = FindMethod(c.GetType(), name, 0);
                    if (m == null) continue;
                    Call(c, m, null);
                }
                else
                {
                    Call(c, m, new object[] { value });
                }
                received = true;
            }
            return received;
        }

        #region 树与激活
        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Stack<Transform> todo = new Stack<Transform>();
            todo.Push(root.transform);
            while (todo.Count > 0)
            {
                Transform t = todo.Pop();
                list.Add(t.gameObject);
                for (int i = t.children.Count - 1; i >= 0; i--) todo.Push(t.children[i]);
            }
            return list;
        }

        internal static bool[] ActiveStates(List<GameObject> tree)
        {
            bool[] states = new bool[tree.Count];
            for (int i = 0; i < tree.Count; i++) states[i] = tree[i].activeInHierarchy;
            return states;
        }

        /// <summary>Calls Awake/OnEnable or OnDisable on the objects whose activeInHierarchy changed.</summary>
        internal static void ApplyActivation(List<GameObject> tree, bool[] before)
        {
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject go = tree[i];
                if (go.destroyed) continue;
                bool now = go.activeInHierarchy;
                if (now == before[i]) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c.destroyed) continue;
                    if (now) Activate(c);
                    else if (c is MonoBehaviour) Disable((MonoBehaviour)c, true);
                }
            }
        }

        /// <summary>A component of an object active in the scene: Awake once, then OnEnable if enabled.</summary>
        internal static void Activate(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                CallSimple(mb, "Awake");
            }
            Enable(mb);
        }

        internal static void Enable(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.destroyed || mb.enableCalled || !mb.enabledValue || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { Activate(mb); return; }
            mb.enableCalled = true;
            CallSimple(mb, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            if (b is MonoBehaviour) Disable((MonoBehaviour)b, false);
        }

        static void Disable(MonoBehaviour mb, bool deactivated)
        {
            if (deactivated) mb.StopAllCoroutines();
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            CallSimple(mb, "OnDisable");
        }
        #endregion

        #region 帧
        /// <summary>Start before the first Update of each active and enabled behaviour.</summary>
        internal static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in Engine.Behaviours())
                {
                    if (mb.started || !mb.isActiveAndEnabled) continue;
                    mb.started = any = true;
                    IEnumerator routine = CallSimple(mb, "Start") as IEnumerator;
                    if (routine != null) mb.StartCoroutine(routine);
                }
                if (!any) return;
            }
        }

        internal static void RunUpdates(string name)
        {
            foreach (MonoBehaviour mb in Engine.Behaviours())
            {
                if (!mb.started || !mb.isActiveAndEnabled) continue;
                MethodInfo m = FindMethod(mb.GetType(), name, 0);
                if (m != null) Call(mb, m, null);
            }
        }
        #endregion
    }
}
