// Stand-in for the Unity player: what the player and the start scene file do. It sets the folders (the shipped Data
// folder as dataPath/streamingAssetsPath, a copy of it as persistentDataPath, where PlayerPrefs live too), points the
// HTTP proxy at the stand-in account server (the code's address https://account.example:4001/ reaches it through it;
// the device trusts the stand-in's certificate, account.example.crt, as its root), creates the
// start scene's objects as the scene holds them (GameSystem, SceneManager, GameLaunchUI, the UI camera, UISystem with
// the login page and dialogs, NetworkWaitingMask, GameManager), builds the 44 UI scenes the game loads additively,
// runs frames, prints the screen as text and sends clicks and typed text to objects found by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
    public static class StartScene
    {
        public const float FrameSeconds = 1f / 30f;

        static readonly HashSet<Type> scenePageTypes = new HashSet<Type>();
        static GameObject uiSystemObject;

        #region 设置
        /// <summary>The shipped Data folder: the nearest "Data" holding TextDatas.unity3d above the start folder or the program.</summary>
        public static string FindDataFolder()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string data = Path.Combine(d.FullName, "Data");
                    if (File.Exists(Path.Combine(data, "TextDatas.unity3d"))) return data;
                }
            }
            throw new DirectoryNotFoundException("no Data folder (with TextDatas.unity3d) above " + Directory.GetCurrentDirectory());
        }

        /// <summary>
        /// Folders and proxy. dataFolder: the shipped data (Resources, streaming assets); persistentFolder: the device's
        /// own folder, filled with a copy of the data (as the first update would) and holding PlayerPrefs;
        /// accountServer: "host:port" of the stand-in account server.
        /// </summary>
        public static void Setup(string dataFolder, string persistentFolder, string accountServer)
        {
            Engine.DataPath = dataFolder;
            Engine.StreamingAssetsPath = dataFolder;
            Engine.PersistentDataPath = persistentFolder;
            CopyFolder(dataFolder, persistentFolder);

            WebProxy proxy = new WebProxy("http://" + accountServer);
            WebRequest.DefaultWebProxy = proxy;
            HttpClient.DefaultProxy = proxy;
            ServicePointManager.ServerCertificateValidationCallback = TrustsStandInCertificate;

            Engine.FillField = FillField;
            Engine.LoadScene = LoadPageScene;
            Engine.PrefabMade = AddSceneComponents;
        }

        static readonly X509Certificate2 standInRoot = X509CertificateLoader.LoadCertificateFromFile(Path.Combine(AppContext.BaseDirectory, "account.example.crt"));

        /// <summary>The device's certificate check, with the stand-in account server's certificate as its one trusted root.</summary>
        public static bool TrustsStandInCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors != SslPolicyErrors.RemoteCertificateChainErrors) return errors == SslPolicyErrors.None;
            using (X509Chain custom = new X509Chain())
            {
                custom.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                custom.ChainPolicy.CustomTrustStore.Add(standInRoot);
                custom.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                return custom.Build(new X509Certificate2(certificate));
            }
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }
        #endregion

        #region 场景
        /// <summary>Creates the start scene's objects; the game starts on the next frame (GameManager.Start).</summary>
        public static void Build()
        {
            Engine.CreateSceneObject("GameSystem", typeof(GameSystem));
            SceneManager sceneManager = Engine.CreateSceneObject("SceneManager", typeof(SceneManager)).GetComponent<SceneManager>();
            foreach (string scene in SceneNames(sceneManager))
            {
                Type page = PageType(scene);
                if (page != null) scenePageTypes.Add(page);
                else Debug.LogWarning("UnityPlayer: no page class for " + scene);
            }
            Engine.CreateSceneObject("GameLaunchUI", typeof(GameLaunchUI));
            GameObject uiCamera = Engine.CreateSceneObject("UICamera", typeof(UICamera));
            uiSystemObject = Engine.CreateSceneObject("UISystem", typeof(UISystem));
            UISystem uiSystem = uiSystemObject.GetComponent<UISystem>();
            uiSystem.uiRoot = uiSystemObject;
            sceneManager.uiSystem = uiSystemObject;
            sceneManager.uiCamera = uiCamera;
            Engine.CreateSceneObject("NetworkWaitingMask", typeof(NetworkWaitingMask));
            Engine.CreateSceneObject("GameManager", typeof(GameManager));
            foreach (GameObject root in Engine.RootObjects()) AddSceneComponents(root);
            WireDialogs(uiSystem);
            WireTutorialDialog(uiSystem.tutorialUI);
        }

        /// <summary>
        /// The dialogs' buttons as the scene wires them: a tap on a dialog closes it (AutoDialog.CloseButtonOnClick), its
        /// yes/no buttons (holding their labels) answer; the fixed dialogs and the privacy dialog start hidden, the latter
        /// with a close button.
        /// </summary>
        static void WireDialogs(UISystem uiSystem)
        {
            foreach (AutoDialog dialog in uiSystem.GetComponentsInChildren<AutoDialog>(true))
            {
                AutoDialog d = dialog;
                UIEventListener.Get(d.gameObject).onClick = go => d.CloseButtonOnClick();
                if (d.yesButton != null) UIEventListener.Get(d.yesButton).onClick = go => d.YesButtonOnClick();
                if (d.noButton != null) UIEventListener.Get(d.noButton).onClick = go => d.NoButtonOnClick();
                if (d.yesButton != null && d.yesButtonLabel != null) d.yesButtonLabel.transform.SetParent(d.yesButton.transform, false);
                if (d.noButton != null && d.noButtonLabel != null) d.noButtonLabel.transform.SetParent(d.noButton.transform, false);
            }
            foreach (FixedDialog dialog in uiSystem.GetComponentsInChildren<FixedDialog>(true)) dialog.pageGameObject.SetActive(false);
            uiSystem.rewardHeroSoulDialog.pageGameObject.SetActive(false);   // a page that hides itself only when closed
            ProvicyDialog privacy = uiSystem.provicyDialog;
            privacy.pageGameObject.SetActive(false);
            GameObject close = new GameObject("closeButton");
            close.transform.SetParent(privacy.pageGameObject.transform, false);
            UIEventListener.Get(close).onClick = privacy.OnCloseButtonClick;
        }

        /// <summary>
        /// The components the scenes put beside a field's object (Data/Resources/scene.txt, "Type.field=Comp1,Comp2"; with
        /// "Type.field/..=Comp" on its parent): what the code reaches with field.GetComponent or transform.parent.GetComponent.
        /// The scene's shape where the code needs it: "Type.field=@other" the field's component sits on the other field's
        /// object (a wrap content on its table); "Type.field/..=@other" the field's object (each of a list's) sits under the
        /// other's (a table in its scroll view); "Type.field.member=Value" a value the inspector set on the field's component
        /// ("Type.list.member=V1,V2,…" one for each element of a list, or one for all; on a GameObject, its component's); member
        /// "active": the object starts shown or hidden; member "onClick": the button calls the page's handler
        /// Value(GameObject) or Value(), else the element's own Value(). A tab:
        /// "Type.enumField.Value=@other" the other field's object (or "@other/child", a child of it) shows while the page's
        /// enumField is Value, as the scene's tab toggles show their parts beside the tab handlers that set it. Prefabs (a
        /// Resources prefab, a prefab field's asset) carry the lines of their own types too.
        /// </summary>
        static void AddSceneComponents(GameObject root)
        {
            if (sceneComponents == null)
            {
                sceneComponents = new List<string[]>();
                string file = Path.Combine(Engine.DataPath, "Resources", "scene.txt");
                foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                {
                    int eq = line.IndexOf('='), dot = line.IndexOf('.');
                    if (eq > dot && dot > 0 && !line.StartsWith("#")) sceneComponents.Add(new[] { line.Substring(0, dot), line.Substring(dot + 1, eq - dot - 1).Trim(), line.Substring(eq + 1) });
                }
            }
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                foreach (string[] entry in sceneComponents)
                {
                    if (mb.GetType().Name != entry[0]) continue;
                    bool parent = entry[1].EndsWith("/..");
                    string[] names = (parent ? entry[1].Substring(0, entry[1].Length - 3) : entry[1]).Split('.');
                    FieldInfo f = mb.GetType().GetField(names[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    object value = f == null ? null : f.GetValue(mb);
                    if (value is Enum && names.Length > 1)
                    {
                        tabParts.Add(Tuple.Create(mb, f, names[1], SceneObject(mb, entry[2].Trim())));
                        continue;
                    }
                    GameObject target = value is Component ? ((Component)value).gameObject : value as GameObject;
                    if (value is System.Collections.IList && parent && entry[2].Trim().StartsWith("@"))
                    {
                        Transform to = SceneObject(mb, entry[2].Trim()).transform;
                        foreach (Component element in (System.Collections.IList)value) element.transform.SetParent(to, false);
                        continue;
                    }
                    if (value is System.Collections.IList && names.Length > 1)
                    {
                        System.Collections.IList list = (System.Collections.IList)value;
                        string[] values = entry[2].Split(',');
                        for (int i = 0; i < list.Count; i++) SetMember(mb, list[i], names[1], values[Math.Min(i, values.Length - 1)].Trim());
                        continue;
                    }
                    if (target != null && (names.Length > 1 || entry[2].StartsWith("@")))
                    {
                        SceneShape(mb, f, target, parent, names, entry[2].Trim());
                        continue;
                    }
                    if (target != null && parent) target = target.transform.parent.gameObject;
                    if (target == null) continue;
                    foreach (string typeName in entry[2].Split(','))
                    {
                        Type t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName.Trim())).FirstOrDefault(x => x != null);
                        if (t != null && target.GetComponent(t) == null) Engine.Fill(target.AddComponent(t));
                    }
                }
            }
            AddTutorialIndicators(root);
        }

        #region 新手引导
        /// <summary>The tutorial's dialog starts hidden; a tap on it goes on (TutorialDialogOnClick) while its collider takes taps.</summary>
        static void WireTutorialDialog(TutorialUI tutorial)
        {
            tutorial.tutorialDialog.SetActive(false);
            UIEventListener.Get(tutorial.tutorialDialog).onClick = go =>
            {
                if (tutorial.tutorialDialogBoxCollider.enabled) tutorial.TutorialDialogOnClick();
            };
        }

        /// <summary>
        /// The tutorial's indicators (scene.txt "TutorialIndicator.N=Type/child/…"): indicator N, a hand, under the object it
        /// marks (the child of the Type's object at that path, or that object), which it highlights.
        /// </summary>
        static void AddTutorialIndicators(GameObject root)
        {
            foreach (string[] entry in sceneComponents.Where(e => e[0] == "TutorialIndicator"))
            {
                string[] path = entry[2].Trim().Split(new[] { '/' }, 2);
                foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true).Where(m => m.GetType().Name == path[0]))
                {
                    Transform marked = path.Length > 1 ? mb.transform.Find(path[1]) : mb.transform;
                    GameObject hand = new GameObject("TutorialIndicator");
                    hand.transform.SetParent(marked, false);
                    hand.AddComponent<UISprite>().spriteName = "tutorial_hand";
                    TutorialIndicator indicator = hand.AddComponent<TutorialIndicator>();
                    indicator.index = int.Parse(entry[1]);
                    indicator.highlightItem = marked.gameObject;
                }
            }
        }
        #endregion

        static void SceneShape(MonoBehaviour mb, FieldInfo f, GameObject target, bool parent, string[] names, string value)
        {
            if (names.Length > 1)
            {
                SetMember(mb, f.GetValue(mb), names[1], value);
                return;
            }
            GameObject otherObject = SceneObject(mb, value);
            if (parent)
            {
                target.transform.SetParent(otherObject.transform, false);
                return;
            }
            Component moved = otherObject.GetComponent(f.FieldType);
            if (moved == null)
            {
                moved = otherObject.AddComponent(f.FieldType);
                Engine.Fill(moved);
            }
            f.SetValue(mb, moved);
            UnityEngine.Object.Destroy(target);
        }

        /// <summary>"@field" or "@field/child": the page's field's object, or its child of that name (made when missing).</summary>
        static GameObject SceneObject(MonoBehaviour mb, string value)
        {
            string[] steps = value.Substring(1).Split('/');
            object other = mb.GetType().GetField(steps[0]).GetValue(mb);
            GameObject go = other is Component ? ((Component)other).gameObject : (GameObject)other;
            for (int i = 1; i < steps.Length; i++)
            {
                Transform child = go.transform.Find(steps[i]);
                if (child == null)
                {
                    child = new GameObject(steps[i]).transform;
                    child.SetParent(go.transform, false);
                }
                go = child.gameObject;
            }
            return go;
        }

        /// <summary>The tabs' parts ("Type.enumField.Value=@other"): each shown while its page's field holds its value.</summary>
        static readonly List<Tuple<MonoBehaviour, FieldInfo, string, GameObject>> tabParts = new List<Tuple<MonoBehaviour, FieldInfo, string, GameObject>>();

        static void ShowTabParts()
        {
            foreach (Tuple<MonoBehaviour, FieldInfo, string, GameObject> part in tabParts)
            {
                bool shown = part.Item2.GetValue(part.Item1).ToString() == part.Item3;
                if (part.Item4 != null && part.Item4.activeSelf != shown) part.Item4.SetActive(shown);
            }
        }

        /// <summary>A value the inspector set on a scene object, or its button wired to the page's handler (member "onClick").</summary>
        static void SetMember(MonoBehaviour page, object element, string member, string value)
        {
            if (member == "onClick")
            {
                GameObject go = element is Component ? ((Component)element).gameObject : (GameObject)element;
                object target = page;
                MethodInfo handler = page.GetType().GetMethod(value);
                if (handler == null)
                {
                    target = go.GetComponents<MonoBehaviour>().First(c => c.GetType().GetMethod(value) != null);
                    handler = target.GetType().GetMethod(value);
                    if (handler.GetParameters().Length == 0)   // the row's own handler, as its button's delegate: a copy (Instantiate) calls its own
                    {
                        (go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>()).onClick.Add(new EventDelegate((MonoBehaviour)target, value));
                        return;
                    }
                }
                if (handler.GetParameters().Length == 0)
                {
                    Action call = (Action)Delegate.CreateDelegate(typeof(Action), target, handler);
                    UIEventListener.Get(go).onClick = g => call();
                }
                else UIEventListener.Get(go).onClick = (UIEventListener.VoidDelegate)Delegate.CreateDelegate(typeof(UIEventListener.VoidDelegate), target, handler);
                return;
            }
            if (member == "active")   // the object as the scene saved it, shown or hidden
            {
                (element as GameObject ?? ((Component)element).gameObject).SetActive(bool.Parse(value));
                return;
            }
            if (element is GameObject && element.GetType().GetMember(member).Length == 0)
            {
                element = ((GameObject)element).GetComponents<Component>().First(c => c.GetType().GetMember(member).Length > 0);
            }
            MemberInfo m = element.GetType().GetMember(member).FirstOrDefault();
            Type mt = m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType;
            object v = mt.IsEnum ? Enum.Parse(mt, value) : Convert.ChangeType(value, mt, System.Globalization.CultureInfo.InvariantCulture);
            if (m is FieldInfo) ((FieldInfo)m).SetValue(element, v);
            else ((PropertyInfo)m).SetValue(element, v);
        }

        static List<string[]> sceneComponents;

        /// <summary>The UI scenes SceneManager.LoadScenes loads (its private list).</summary>
        static string[] SceneNames(SceneManager sceneManager)
        {
            FieldInfo f = typeof(SceneManager).GetField("sceneNameList", BindingFlags.Instance | BindingFlags.NonPublic);
            return (string[])f.GetValue(sceneManager);
        }

        /// <summary>The page class of "XxxUIScene"/"XxxScene": Xxx or XxxUI, any case (WorkshopUIScene → WorkShopUI).</summary>
        static Type PageType(string scene)
        {
            string page = scene.EndsWith("Scene") ? scene.Substring(0, scene.Length - 5) : scene;
            return typeof(GameManager).Assembly.GetTypes().FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract
                && (string.Equals(t.Name, page, StringComparison.OrdinalIgnoreCase) || string.Equals(t.Name, page + "UI", StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// A UI scene: a root named like the start UISystem object, holding the page object with its class. As in a Unity
        /// scene, the page's objects stand with scene.txt's lines before they wake (Awake/OnEnable).
        /// </summary>
        static GameObject LoadPageScene(string scene)
        {
            GameObject root = new GameObject(uiSystemObject != null ? uiSystemObject.name : "UISystem");
            Type page = PageType(scene);
            if (page != null)
            {
                GameObject go = new GameObject(page.Name);
                go.SetActive(false);
                go.transform.SetParent(root.transform, false);
                Engine.Fill(go.AddComponent(page));
                AddSceneComponents(go);
                go.SetActive(true);
                foreach (FixedDialog dialog in go.GetComponentsInChildren<FixedDialog>(true)) dialog.pageGameObject.SetActive(false);
            }
            return root;
        }

        /// <summary>
        /// The scene fill, as the start scene's inspector: the game's own fields, except UISystem's pages that the UI scenes
        /// bring (they register themselves), and the references this class sets (SceneManager.uiSystem/uiCamera, UISystem.uiRoot).
        /// </summary>
        static bool FillField(FieldInfo f)
        {
            string asm = f.DeclaringType.Assembly.GetName().Name;
            if (asm == "UnityEngine" || asm == "NGUI" || asm == "HOTween") return false;
            if (f.DeclaringType == typeof(UISystem)) return !scenePageTypes.Contains(f.FieldType) && f.Name != "uiRoot";
            if (f.DeclaringType == typeof(SceneManager)) return f.Name != "uiSystem" && f.Name != "uiCamera";
            return true;
        }
        #endregion

        #region 帧
        /// <summary>Runs n frames, each taking FrameSeconds of real time (network replies arrive meanwhile); the tabs show their parts.</summary>
        public static void Frames(int n)
        {
            for (int i = 0; i < n && !Engine.QuitRequested; i++)
            {
                DateTime start = DateTime.UtcNow;
                ShowTabParts();
                Engine.Frame(FrameSeconds);
                int rest = (int)(FrameSeconds * 1000 - (DateTime.UtcNow - start).TotalMilliseconds);
                if (rest > 0) Thread.Sleep(rest);
            }
        }

        public static void Seconds(float seconds)
        {
            Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameSeconds)));
        }

        /// <summary>Runs frames until the condition holds (true) or the time is up (false).</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            for (int i = 0; i * FrameSeconds < timeoutSeconds; i++)
            {
                if (condition()) return true;
                Frames(1);
            }
            return condition();
        }
        #endregion

        #region 屏幕
        /// <summary>
        /// The screen as text: one line an active object that shows something (label text, sprite, texture, input) or
        /// takes a click, as "path: what". A page or dialog whose pageGameObject (or pageObject) is hidden is skipped with
        /// all it holds.
        /// </summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in Engine.RootObjects())
            {
                Print(root, root.name, sb);
            }
            return sb.ToString();
        }

        static void Print(GameObject go, string path, StringBuilder sb)
        {
            if (!go.activeInHierarchy || PageHidden(go)) return;
            string shown = Shown(go);
            if (shown.Length > 0) sb.Append(path).Append(':').Append(shown).Append('\n');
            Dictionary<string, int> seen = new Dictionary<string, int>();
            for (int i = 0; i < go.transform.childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                if (!child.activeInHierarchy || PageHidden(child)) continue;
                int n;
                seen[child.name] = n = seen.TryGetValue(child.name, out n) ? n + 1 : 1;
                Print(child, path + "/" + child.name + (n > 1 ? "#" + n : ""), sb);
            }
        }

        /// <summary>The object is a page or dialog whose pageGameObject (or pageObject) is hidden.</summary>
        static bool PageHidden(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                FieldInfo pageField = mb.GetType().GetField("pageGameObject") ?? mb.GetType().GetField("pageObject");
                GameObject pageObject = pageField == null ? null : pageField.GetValue(mb) as GameObject;
                if (pageObject != null && !pageObject.activeSelf) return true;
            }
            return false;
        }

        /// <summary>What a tap can reach, by the rule show prints by: active, and on no hidden page or dialog.</summary>
        public static bool IsShown(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (PageHidden(t.gameObject)) return false;
            }
            return true;
        }

        static string Shown(GameObject go)
        {
            StringBuilder sb = new StringBuilder();
            UILabel label = go.GetComponent<UILabel>();
            if (label != null && !string.IsNullOrEmpty(label.text)) sb.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
            UISprite sprite = go.GetComponent<UISprite>();
            if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) sb.Append(" [").Append(sprite.spriteName).Append(']');
            UITexture texture = go.GetComponent<UITexture>();
            if (texture != null && texture.mainTexture != null) sb.Append(" [texture ").Append(texture.mainTexture.name).Append(']');
            UIInput input = go.GetComponent<UIInput>();
            if (input != null) sb.Append(" [input \"").Append(input.value).Append("\"]");
            if (Clickable(go)) sb.Append(" (click)");
            return sb.ToString();
        }

        static bool Clickable(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb is UIInput) continue;
                if (mb.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) return true;
            }
            return false;
        }
        #endregion

        #region 输入
        /// <summary>
        /// The shown object at "Root/child/…" (names as printed; "name#N" is the N-th shown sibling of that name), or null.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] names = path.Trim('/').Split('/');
            foreach (GameObject root in Engine.RootObjects())
            {
                if (root.name != names[0] || !IsShown(root)) continue;
                GameObject go = root;
                for (int i = 1; i < names.Length && go != null; i++)
                {
                    int hash = names[i].LastIndexOf('#'), nth = 1;
                    string name = names[i];
                    if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash);
                    else nth = 1;
                    GameObject next = null;
                    for (int c = 0; c < go.transform.childCount && next == null; c++)
                    {
                        GameObject child = go.transform.GetChild(c).gameObject;
                        if (child.name == name && IsShown(child) && --nth == 0) next = child;
                    }
                    go = next;
                }
                if (go != null) return go;
            }
            return null;
        }

        static GameObject Reach(string path)
        {
            GameObject go = Find(path);
            if (go == null) throw new ArgumentException("not shown: " + path);
            return go;
        }

        /// <summary>A click on the object: the "OnClick" message its button or handler receives.</summary>
        public static void Click(string path)
        {
            GameObject go = Reach(path);
            go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// The message a button wired in the scene sends: the handler method (no argument) called on the component of the
        /// object at the path that has it — "send UISystem/MainUI ButtonHeroOnClick" is a tap on the hero button.
        /// </summary>
        public static void Send(string path, string method)
        {
            GameObject go = Reach(path);
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try
                    {
                        m.Invoke(mb, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                    return;
                }
            }
            throw new ArgumentException("no " + method + "() on " + path);
        }

        /// <summary>Text typed into the UIInput at the path.</summary>
        public static void TypeInto(string path, string text)
        {
            UIInput input = Reach(path).GetComponent<UIInput>();
            if (input == null) throw new ArgumentException("no input " + path);
            input.value = text;
        }
        #endregion
    }
}
