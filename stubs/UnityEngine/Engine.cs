// Stand-in for the Unity engine (UnityEngine.dll): the host's side of the engine, used by the player program
// (stubs/UnityPlayer) in place of Unity's player. Not a Unity API.
//
// Host API (namespace UnityEngine, static class Engine):
//   Engine.DataPath / PersistentDataPath / StreamingAssetsPath   folders behind Application.dataPath, ...
//   Engine.Frame(float deltaSeconds)      runs one frame: loads queued scenes, Start, Update, coroutines
//                                         and Invoke, LateUpdate, end-of-frame coroutines, Destroy; advances Time
//   Engine.CreateSceneObject(name, types) a root GameObject "in the scene" with those components, its serialized
//                                         fields filled as the inspector would have set them (see SceneFill.cs)
//   Engine.Fill(component)                fills one component's null serialized fields (see SceneFill)
//   Engine.LoadScene                      Func<string, GameObject>: builds the scene of
//                                         Application.LoadLevelAdditive(Async)(name); default BuildPageScene
//   Engine.FillField                      Func<FieldInfo, bool>: which reference fields the scene fill sets
//                                         (default DefaultFillField: fields declared in the game's own classes)
//   Engine.RegisterPrefab(path, prefab)   what Resources.Load(path) gives (else see Resources)
//   Engine.PrefabMade                     Action<GameObject>: what else a prefab made here (a Resources prefab, a prefab
//                                         field's asset) carries, as its scene data sets it (default none)
//   Engine.PressKey(key) / SetKeyHeld(key, held) / MousePosition   input for Input.GetKeyDown/GetKey/mousePosition
//   Engine.Pause(bool)                    OnApplicationPause(bool) to every behaviour
//   Engine.RootObjects()                  the scene's root GameObjects (to print the active UI tree)
//   Engine.QuitRequested                  set by Application.Quit
//   Engine.LogWriter                      where Debug writes (default Console.Error; null = silent)
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<KeyValuePair<string, AsyncOperation>> pendingScenes = new List<KeyValuePair<string, AsyncOperation>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysQueued = new HashSet<KeyCode>();

        #region 设置
        public static string DataPath = Path.Combine(AppContext.BaseDirectory, "Data");
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "SLGSanGuo");
        public static string StreamingAssetsPath;
        public static Func<string, GameObject> LoadScene = BuildPageScene;
        public static Func<FieldInfo, bool> FillField = DefaultFillField;
        public static Action<GameObject> PrefabMade;
        public static TextWriter LogWriter = Console.Error;
        public static Vector3 MousePosition;
        public static bool QuitRequested;
        #endregion

        #region 帧循环
        /// <summary>Runs one frame of deltaSeconds (scaled by Time.timeScale).</summary>
        public static void Frame(float deltaSeconds)
        {
            Time.Advance(deltaSeconds);
            keysDown.Clear();
            foreach (KeyCode k in keysQueued) keysDown.Add(k);
            keysQueued.Clear();
            LoadQueuedScenes();
            Lifecycle.RunStarts();
            Lifecycle.RunUpdates("Update");
            Coroutines.Run(false);
            Lifecycle.RunUpdates("LateUpdate");
            Coroutines.Run(true);
            ProcessDestroys();
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                MethodInfo m = Lifecycle.FindMethod(mb.GetType(), "OnApplicationPause", 1);
                if (m != null && mb.gameObject.activeInHierarchy) Lifecycle.Call(mb, m, new object[] { paused });
            }
        }
        #endregion

        #region 输入
        /// <summary>The key is down (GetKeyDown and GetKey) during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keysQueued.Add(key);
        }

        public static void SetKeyHeld(KeyCode key, bool held)
        {
            if (held) keysHeld.Add(key);
            else keysHeld.Remove(key);
        }
        #endregion

        #region 场景
        public static GameObject CreateSceneObject(string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            SceneFill.AddAndFill(go, components);
            return go;
        }

        public static bool DefaultFillField(FieldInfo field)
        {
            return SceneFill.IsGameField(field);
        }

        public static void Fill(Component component)
        {
            SceneFill.Fill(component, new List<Type>(), 0);
        }

        public static GameObject[] RootObjects()
        {
            return objects.FindAll(go => !go.destroyed && !go.isAsset && go.transform.parent == null).ToArray();
        }

        public static void RegisterPrefab(string path, GameObject prefab)
        {
            prefabs[path] = prefab;
        }

        internal static GameObject RegisteredPrefab(string path)
        {
            GameObject go;
            return prefabs.TryGetValue(path, out go) && go != null ? go : null;
        }

        /// <summary>
        /// The default scene of "XxxScene": a root named like the start scene's UISystem object (default "UISystem")
        /// holding one page "Xxx" with component Xxx (found by name), created in the scene; an empty root if no such type.
        /// </summary>
        public static GameObject BuildPageScene(string sceneName)
        {
            Type uiSystemType = TypeFinder.Find("UISystem", typeof(Component));
            Object existing = uiSystemType == null ? null : Object.FindObjectOfType(uiSystemType);
            GameObject root = new GameObject(existing != null ? existing.name : "UISystem");
            string page = sceneName.EndsWith("Scene") ? sceneName.Substring(0, sceneName.Length - 5) : sceneName;
            Type pageType = TypeFinder.Find(page, typeof(Component));
            if (pageType != null)
            {
                GameObject child = new GameObject(page);
                child.transform.SetParent(root.transform, false);
                SceneFill.AddAndFill(child, pageType);
            }
            return root;
        }

        internal static AsyncOperation QueueScene(string name)
        {
            AsyncOperation op = new AsyncOperation();
            pendingScenes.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }

        static void LoadQueuedScenes()
        {
            var queued = pendingScenes.ToArray();
            pendingScenes.Clear();
            foreach (var scene in queued)
            {
                try
                {
                    LoadScene(scene.Key);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
                scene.Value.done = true;
            }
        }
        #endregion

        #region 对象登记
        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
        }

        internal static MonoBehaviour[] Behaviours()
        {
            return behaviours.ToArray();
        }

        /// <summary>Live objects of the type: GameObjects or components, active ones in the scene unless asked.</summary>
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive, bool includeAssets)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || (go.isAsset && !includeAssets) || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                else if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
                    }
                }
            }
        }
        #endregion

        #region 销毁
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            foreach (var item in pendingDestroy.ToArray())
            {
                if (item.Value > Time.time) continue;
                pendingDestroy.Remove(item);
                DestroyNow(item.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> tree = Lifecycle.Subtree(go);
                go.SetActive(false);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.DetachFromParent();
                return;
            }
            Component comp = obj as Component;
            if (comp is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (comp != null)
            {
                Lifecycle.Disable(comp as Behaviour);
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
                if (mb.awoken && !mb.destroyed) Lifecycle.CallSimple(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }
        #endregion
    }
}
