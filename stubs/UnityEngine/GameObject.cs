// Stand-in for the Unity engine (UnityEngine.dll): GameObject, a named node of the scene tree carrying components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps its components in a list that starts with its Transform, and registers itself and each
    /// added component with Engine, which the frame loop and searches walk. SetActive records
    /// activeInHierarchy for the whole subtree, flips the flag, and lets Lifecycle.ApplyActivation
    /// call Awake, OnEnable or OnDisable only where that state changed. AddComponent adds only the
    /// first type named by each RequireComponent, whereas Unity adds all of them. It runs Awake and
    /// OnEnable at once when the object is active. Searches and messages skip destroyed components,
    /// and an asset object never counts as active.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true;
        /// <summary>True for assets (Resources/asset-bundle prefabs): never in the scene, never updated.</summary>
        [NonSerialized] internal bool isAsset;
        [NonSerialized] Transform m_Transform;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            m_Transform = new Transform();
            m_Transform.Attach(this);
            components.Add(m_Transform);
            Engine.Register(this);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return m_Transform; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset) return false;
                for (Transform t = m_Transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfValue) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || destroyed) return;
            List<GameObject> tree = Lifecycle.Subtree(this);
            bool[] before = Lifecycle.ActiveStates(tree);
            activeSelfValue = value;
            Lifecycle.ApplyActivation(tree, before);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject root in Engine.RootObjects())
            {
                if (!root.activeSelfValue) continue;
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    int i = path.IndexOf('/');
                    if (root.name != path.Substring(0, i)) continue;
                    Transform t = root.transform.Find(path.Substring(i + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    continue;
                }
                foreach (Transform t in root.GetComponentsInChildren<Transform>())
                {
                    if (t.name == name) return t.gameObject;
                }
            }
            return null;
        }

        #region 组件
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            Engine.Register(c);
            if (activeInHierarchy) Lifecycle.Activate(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T) list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (GameObject go in Lifecycle.Subtree(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (!c.destroyed && c is T) list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }
        #endregion

        #region 消息
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Lifecycle.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>Calls the method on every component of this object and its active children.</summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (GameObject go in Lifecycle.Subtree(this))
            {
                if (go.activeInHierarchy) received |= Lifecycle.Send(go, methodName, parameter);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// Sets the alpha of every widget below this object (each component with a writable float "alpha").
        /// Not a Unity API: the game calls it on GameObject (CityContent), so the stand-in GameObject has it.
        /// </summary>
        public void SetAlphaRecursively(float alpha)
        {
            foreach (Component c in GetComponentsInChildren<Component>(true))
            {
                PropertyInfo p = c.GetType().GetProperty("alpha", BindingFlags.Instance | BindingFlags.Public);
                if (p != null && p.CanWrite && p.PropertyType == typeof(float)) p.SetValue(c, alpha);
            }
        }
        #endregion
    }
}
