// Stands in for the Unity editor's engine loop (not a Unity API): the world of objects and scenes,
// messages by reflection, coroutines, frames, and the device (tap, drag, key, wait, screen, pause,
// resume, quit) that the player and tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Spine.Unity;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Each Frame call advances Time.time by this fixed step. In Unity, the step between frames
        /// follows the real time that has passed.
        /// </summary>
        internal const float FrameTime = 1f / 30;
        const int PlaceholderDepth = 3;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal sealed class SceneData
        {
            public string name;
            public int buildIndex = -1;
        }

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<Component> s_PendingFill = new List<Component>();
        static readonly Dictionary<string, (int index, Action build)> s_Scenes = new Dictionary<string, (int, Action)>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<(string name, LoadSceneMode? mode, AsyncOperation operation)> s_PendingLoads = new List<(string, LoadSceneMode?, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, int> s_Orders = new Dictionary<Type, int>();
        static List<Behaviour> s_PendingAwake;
        static SceneData s_Building, s_DontDestroy;
        static bool s_Filling;
        static int s_Frame;
        static KeyCode s_Key;
        static string s_GuiClick;
        static bool s_GuiClicked;

        internal static SceneData ActiveScene;
        public static string DataFolder { get; private set; }
        public static bool Quitting { get; private set; }

        public static event Action Resetting;
        public static event Action BeforeUpdate;

        static Host() => Init(Environment.GetEnvironmentVariable("MATCH3_DATA") is string d && d != ""
            ? d : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".match3"));

        // A fresh world: every object gone, no scenes or prefabs registered, Time and PlayerPrefs anew.
        public static void Reset(string dataFolder)
        {
            foreach (var s in s_Loaded.ToList()) Unload(s);
            foreach (var go in s_Objects.Where(g => g.transform.parentField == null).ToList()) DestroyNow(go);
            Init(dataFolder);
            Resetting?.Invoke();
        }

        static void Init(string dataFolder)
        {
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            s_PendingFill.Clear();
            s_Scenes.Clear();
            s_Loaded.Clear();
            s_PendingLoads.Clear();
            s_PendingAwake = null;
            s_Building = s_DontDestroy = null;
            s_Frame = 0;
            s_Key = KeyCode.None;
            s_GuiClick = null;
            Input.mouseHeld = Input.mouseUp = false;
            Time.time = 0;
            Quitting = false;
            DataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            PlayerPrefs.Reset();
            Resources.prefabs.Clear();
            Resources.cache.Clear();
            EventSystem.current = null;
            ActiveScene = new SceneData { name = "Untitled" };
            s_Loaded.Add(ActiveScene);
        }

        public static void RegisterScene(string name, int buildIndex, Action build) => s_Scenes[name] = (buildIndex, build);

        // The prefab becomes a template outside scenes; its instances are active.
        public static void RegisterPrefab(string resourcesPath, GameObject prefab)
        {
            MakePrefab(prefab);
            Resources.prefabs[resourcesPath] = prefab;
        }

        internal static void MakePrefab(GameObject go)
        {
            FillPending();
            go.transform.SetParent(null, false);
            MoveToScene(go, null, true);
            go.active = true;
            Sync(go);
        }

        // ---- objects

        internal static IEnumerable<GameObject> SceneObjects() => s_Objects.Where(g => !g.isPrefab && g.sceneData != null).ToList();

        internal static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (var i = 0; i < list.Count; i++) list.AddRange(list[i].transform.children.Select(t => t.gameObject));
            return list;
        }

        internal static void Created(GameObject go)
        {
            s_Objects.Add(go);
            go.sceneData = s_Building ?? ActiveScene;
        }

        internal static void MoveToScene(GameObject go, SceneData scene, bool prefab)
        {
            foreach (var g in Tree(go))
            {
                g.sceneData = scene;
                g.isPrefab = prefab;
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            s_DontDestroy ??= new SceneData { name = "DontDestroyOnLoad" };
            var go = target as GameObject ?? ((Component)target).gameObject;
            // This moves the whole tree into the DontDestroyOnLoad scene even when the object
            // still has a parent. Unity applies DontDestroyOnLoad only to root objects and their
            // components, and warns otherwise.
            MoveToScene(go, s_DontDestroy, false);
        }

        internal static Component AddRaw(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (c is Behaviour b) s_Behaviours.Add(b);
            return c;
        }

        internal static void Added(Component c)
        {
            s_PendingFill.Add(c);
            if (!(c is Behaviour b)) return;
            if (s_PendingAwake != null) s_PendingAwake.Add(b);
            else SyncOne(b);
        }

        // Awake, OnEnable and OnDisable as the objects' active and enabled states now say.
        internal static void Sync(GameObject go)
        {
            if (s_PendingAwake != null) return;
            foreach (var g in Tree(go))
                foreach (var b in g.components.OfType<Behaviour>().ToList())
                    SyncOne(b);
        }

        internal static void SyncOne(Behaviour b)
        {
            if (s_PendingAwake != null || b.destroyed) return;
            var go = b.gameObject;
            if (go.activeInHierarchy && !b.awoken)
            {
                FillPending();
                b.awoken = true;
                Send(b, "Awake");
                if (b.destroyed) return;
            }
            var want = go.activeInHierarchy && b.enabled;
            if (want == b.enabledState) return;
            b.enabledState = want;
            if (want)
            {
                Send(b, "OnEnable");
                return;
            }
            Send(b, "OnDisable");
            if (!go.activeInHierarchy) StopCoroutines(b as MonoBehaviour);
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(Members).Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
                    && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
            return s_Fields[type] = list.ToArray();
        }

        // Null serialized references of the game's components get blank stand-ins, as if set in a scene.
        static void FillPending()
        {
            if (s_Filling) return;
            s_Filling = true;
            try
            {
                while (s_PendingFill.Count > 0)
                {
                    var list = s_PendingFill.ToList();
                    s_PendingFill.Clear();
                    foreach (var c in list.Where(c => !c.destroyed)) Fill(c);
                }
            }
            finally
            {
                s_Filling = false;
            }
        }

        static void Fill(Component c)
        {
            foreach (var f in SerializedFields(c.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Host).Assembly || f.GetValue(c) != null) continue;
                var t = f.FieldType;
                var name = f.Name.TrimStart('_');
                object value;
                // Unity leaves an unassigned object reference null. Here, a null GameObject or
                // concrete Component field instead gets a new child object named after the field,
                // down to a placeholder depth of three. A null Sprite, Material or AudioClip field
                // gets a blank asset, and a null array or List gets an empty one.
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    if (c.gameObject.placeholderDepth >= PlaceholderDepth) continue;
                    var child = new GameObject(name) { placeholderDepth = c.gameObject.placeholderDepth + 1 };
                    child.transform.SetParent(c.transform, false);
                    value = t == typeof(GameObject) ? child : typeof(Transform).IsAssignableFrom(t) ? child.transform : child.AddComponent(t);
                }
                else if (t == typeof(Sprite) || t == typeof(Material) || t == typeof(AudioClip)) value = Resources.Blank(t, name);
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                else continue;
                f.SetValue(c, value);
            }
        }

        // Copies the hierarchy; references inside it point into the copy.
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            FillPending();
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPos = source.transform.position;
            copy.transform.localRot = source.transform.rotation;
            if (parent != null) MoveToScene(copy, parent.gameObject.sceneData, parent.gameObject.isPrefab);
            copy.transform.SetParent(parent, worldPositionStays);
            if (s_PendingAwake != null) s_PendingAwake.AddRange(Tree(copy).SelectMany(g => g.components.OfType<Behaviour>()));
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, active = source.active, placeholderDepth = source.placeholderDepth };
            map[source] = copy;
            var st = source.transform;
            var ct = copy.transform;
            ct.localPos = st.localPos;
            ct.localRot = st.localRot;
            ct.localScl = st.localScl;
            ((RectTransform)ct).sizeDelta = ((RectTransform)st).sizeDelta;
            map[st] = ct;
            foreach (var c in source.components.Skip(1)) map[c] = AddRaw(copy, c.GetType());
            // Linked without SetParent: nothing in the copy wakes before its fields are copied.
            foreach (var child in st.children.ToList())
            {
                var t = CopyTree(child.gameObject, map).transform;
                t.parentField = ct;
                ct.children.Add(t);
            }
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(source.GetType()))
                if (TryCopy(f.GetValue(source), map, out var value))
                    f.SetValue(target, value);
        }

        static bool TryCopy(object value, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null || value is string || value.GetType().IsValueType) return true;
            if (value is Object o)
            {
                copy = map.TryGetValue(o, out var mapped) ? mapped : o;
                return true;
            }
            var type = value.GetType();
            if (value is Array array)
            {
                var a = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < a.Length; i++)
                    if (TryCopy(array.GetValue(i), map, out var item)) a.SetValue(item, i);
                copy = a;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)value)
                    list.Add(TryCopy(e, map, out var item) ? item : null);
                copy = list;
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false)) return false;
            copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return true;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            // Destroying a Transform is silently skipped here, whereas Unity refuses it and logs
            // an error.
            if (obj is Transform) return;
            var objects = obj is GameObject go ? Tree(go) : new List<GameObject>();
            var behaviours = obj is Behaviour one ? new List<Behaviour> { one } : objects.SelectMany(g => g.components.OfType<Behaviour>()).ToList();
            foreach (var b in behaviours.Where(b => b.enabledState))
            {
                b.enabledState = false;
                Send(b, "OnDisable");
            }
            foreach (var b in behaviours)
            {
                StopCoroutines(b as MonoBehaviour);
                if (b.awoken) Send(b, "OnDestroy");
                s_Behaviours.Remove(b);
            }
            if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            foreach (var g in objects)
            {
                foreach (var comp in g.components) comp.destroyed = true;
                g.destroyed = true;
                s_Objects.Remove(g);
            }
            if (obj is GameObject root) root.transform.parentField?.children.Remove(root.transform);
            obj.destroyed = true;
        }

        // ---- messages and coroutines

        static MethodInfo Method(Type type, string name, int parameters)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null && t != typeof(Behaviour); t = t.BaseType)
                m = t.GetMethods(Members).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
            return s_Methods[(type, name)] = m;
        }

        static void Send(Behaviour target, string message, object arg = null)
        {
            var m = Method(target.GetType(), message, arg == null ? 0 : 1);
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, arg == null ? null : new[] { arg });
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static List<Behaviour> Ordered()
        {
            var list = s_Behaviours.ToList();
            list.Sort((a, b) => Order(a) != Order(b) ? Order(a).CompareTo(Order(b)) : a.id.CompareTo(b.id));
            return list;
        }

        static int Order(Behaviour b)
        {
            var type = b.GetType();
            if (!s_Orders.TryGetValue(type, out var order))
                s_Orders[type] = order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return order;
        }

        static void SendAll(string message, object arg = null)
        {
            foreach (var b in Ordered().Where(b => b.enabledState && b.started && !b.destroyed)) Send(b, message, arg);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c != null) c.done = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in s_Coroutines.Where(c => c.owner == owner)) c.done = true;
        }

        static void Step(Coroutine c)
        {
            c.steppedFrame = s_Frame;
            while (c.stack.Count > 0 && !c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = top.Current;
                if (c.wait is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
            c.done = true;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToList())
            {
                if (c.done) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                var ready = c.wait is WaitForEndOfFrame ? endOfFrame
                    : !endOfFrame && c.steppedFrame < s_Frame && (c.wait is WaitForSeconds ? Time.time >= c.resumeAt - 1e-4f
                        : c.wait is Coroutine other ? other.done : !(c.wait is AsyncOperation operation) || operation.isDone);
                if (ready) Step(c);
            }
            s_Coroutines.RemoveAll(c => c.done);
        }

        // ---- scenes

        internal static string SceneName(int buildIndex) => s_Scenes.FirstOrDefault(p => p.Value.index == buildIndex).Key;

        // A null mode unloads the scene.
        internal static void QueueLoad(string name, LoadSceneMode? mode, AsyncOperation operation = null) => s_PendingLoads.Add((name, mode, operation));

        // Runs the scene's build method, then Awake/OnEnable by execution order and creation order.
        public static void LoadScene(string name) => Load(name, LoadSceneMode.Single);

        static void Load(string name, LoadSceneMode mode)
        {
            if (name == null || !s_Scenes.TryGetValue(name, out var entry))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (var s in s_Loaded.ToList()) Unload(s);
            var scene = new SceneData { name = name, buildIndex = entry.index };
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single) ActiveScene = scene;
            s_PendingAwake = new List<Behaviour>();
            s_Building = scene;
            List<Behaviour> pending;
            try
            {
                entry.build();
                FillPending();
            }
            finally
            {
                pending = s_PendingAwake;
                s_PendingAwake = null;
                s_Building = null;
            }
            pending.Sort((a, b) => Order(a) != Order(b) ? Order(a).CompareTo(Order(b)) : a.id.CompareTo(b.id));
            foreach (var b in pending) SyncOne(b);
            SceneManager.RaiseLoaded(new Scene(scene), mode);
        }

        static void Unload(SceneData scene)
        {
            foreach (var go in SceneObjects().Where(g => g.sceneData == scene && g.transform.parent == null)) DestroyNow(go);
            s_Loaded.Remove(scene);
            if (ActiveScene == scene && s_Loaded.Count > 0) ActiveScene = s_Loaded[0];
            SceneManager.RaiseUnloaded(new Scene(scene));
        }

        // ---- frames

        public static void Frame()
        {
            s_Frame++;
            Time.time += FrameTime;
            List<Behaviour> starting;
            while ((starting = Ordered().Where(b => b.enabledState && !b.started && !b.destroyed).ToList()).Count > 0)
                foreach (var b in starting.Where(b => !b.started && b.enabledState))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            BeforeUpdate?.Invoke();
            SendAll("Update");
            StepCoroutines(false);
            SendAll("LateUpdate");
            if (s_Key != KeyCode.None)
            {
                Event.current = new Event { type = EventType.KeyDown, keyCode = s_Key };
                SendAll("OnGUI");
            }
            // OnGUI gets only this Repaint pass, plus a KeyDown pass in a frame where a key is
            // pressed. Unity also sends a Layout event before each pass, along with mouse and
            // other input events.
            Event.current = new Event { type = EventType.Repaint };
            SendAll("OnGUI");
            s_GuiClick = null;
            StepCoroutines(true);
            // Queued destroys run after OnGUI and after the end-of-frame coroutines. Unity
            // destroys such objects after the update loop and before rendering, so before
            // WaitForEndOfFrame resumes.
            while (s_DestroyQueue.Count > 0)
            {
                var destroys = s_DestroyQueue.ToList();
                s_DestroyQueue.Clear();
                foreach (var obj in destroys) DestroyNow(obj);
            }
            // Queued loads and unloads finish at the end of the frame that queued them, and an
            // async operation is marked done all at once. Unity spreads an async load over several
            // frames and completes a plain LoadScene in the next frame.
            var loads = s_PendingLoads.ToList();
            s_PendingLoads.Clear();
            foreach (var (name, mode, operation) in loads)
            {
                if (mode != null) Load(name, mode.Value);
                else if (s_Loaded.FirstOrDefault(s => s.name == name) is SceneData scene) Unload(scene);
                if (operation != null) operation.isDone = true;
            }
            s_Key = KeyCode.None;
            Input.mouseUp = false;
        }

        internal static bool GuiButton(string text)
        {
            if (s_GuiClick != text) return false;
            s_GuiClick = null;
            s_GuiClicked = true;
            return true;
        }

        public static void Wait(float seconds)
        {
            for (var i = (int)Math.Ceiling(seconds / FrameTime - 1e-3); i > 0 && !Quitting; i--) Frame();
        }

        // ---- device

        // The object at a '/'-separated name path (a unique name alone is enough); null when none or several.
        public static GameObject Find(string path)
        {
            var found = FindAll(path);
            return found.Count == 1 ? found[0] : null;
        }

        static List<GameObject> FindAll(string path)
        {
            var parts = path.Split('/');
            var all = SceneObjects().Where(g =>
            {
                var t = g.transform;
                for (var i = parts.Length - 1; i >= 0; i--, t = t.parentField)
                    if (t == null || t.gameObject.name != parts[i] && (!parts[i].EndsWith("]") || Indexed(t) != parts[i])) return false;
                return true;
            }).ToList();
            var active = all.Where(g => g.activeInHierarchy).ToList();
            return active.Count > 0 ? active : all;
        }

        // "Name[k]": the k-th (from 0) of the children of one parent that share that name; null when unshared.
        static string Indexed(Transform t)
        {
            var same = t.parentField?.children.Where(c => c.gameObject.name == t.gameObject.name).ToList();
            return same == null || same.Count < 2 ? null : t.gameObject.name + "[" + same.IndexOf(t) + "]";
        }

        static GameObject Resolve(string path)
        {
            var found = FindAll(path);
            if (found.Count > 1) throw new ArgumentException(found.Count + " objects match " + path);
            return found.FirstOrDefault();
        }

        static void Pointer<T>(GameObject go, Action<T> handler)
        {
            for (var t = go.transform; t != null; t = t.parentField)
            {
                var handlers = t.gameObject.components.OfType<T>().Where(h => h is Behaviour b && b.enabledState).ToList();
                if (handlers.Count == 0) continue;
                foreach (var h in handlers) Handle(() => handler(h));
                return;
            }
        }

        // A handler's exception is logged and the input goes on, as Unity's event system does.
        static void Handle(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static void Mouse(GameObject go, string message)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().Where(b => b.enabledState).ToList()) Send(b, message);
        }

        // A Button's onClick if it is interactable, else the pointer handlers and OnMouseDown/Up;
        // with no such object, a GUI.Button of that label in the next OnGUI.
        public static void Tap(string path)
        {
            var go = Resolve(path);
            if (go == null)
            {
                s_GuiClick = path;
                s_GuiClicked = false;
                Frame();
                if (!s_GuiClicked) throw new ArgumentException("nothing to tap at " + path);
                return;
            }
            var button = go.GetComponent<Button>();
            var data = new PointerEventData(EventSystem.current);
            // An enabled, interactable Button gets only its onClick here, with no pointer down, up
            // or click handlers on the object. In Unity, the Button is itself one of those
            // handlers, and the other pointer handlers on the object are called as well.
            if (button != null && button.enabledState && button.interactable) Handle(button.onClick.Invoke);
            else
            {
                Input.mouseHeld = true;
                Pointer<IPointerDownHandler>(go, h => h.OnPointerDown(data));
                // OnMouseDown and OnMouseUp go straight to the tapped object's enabled scripts,
                // with no collider or raycast. Unity needs a collider hit before it sends these
                // messages.
                Mouse(go, "OnMouseDown");
                Input.mouseHeld = false;
                Pointer<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                Pointer<IPointerClickHandler>(go, h => h.OnPointerClick(data));
                Mouse(go, "OnMouseUp");
            }
            Input.mouseUp = true;
            Frame();
        }

        // The text of the input field at PATH (or in its children), as if typed.
        public static void Type(string path, string text)
        {
            var field = Resolve(path)?.GetComponentInChildren<TMP_InputField>() ?? throw new ArgumentException("nothing to type in at " + path);
            field.text = text;
            Frame();
        }

        // Pointer down on the first, held while it enters the second, released.
        public static void Drag(string from, string to)
        {
            var first = Resolve(from) ?? throw new ArgumentException("no object at " + from);
            var second = Resolve(to) ?? throw new ArgumentException("no object at " + to);
            var data = new PointerEventData(EventSystem.current);
            Input.mouseHeld = true;
            Pointer<IPointerDownHandler>(first, h => h.OnPointerDown(data));
            Mouse(first, "OnMouseDown");
            Frame();
            // Only pointer enter reaches the second object. Unlike Unity, no begin-drag, drag,
            // end-drag or pointer-exit handlers are called on the way, and no OnMouseDrag is sent.
            Pointer<IPointerEnterHandler>(second, h => h.OnPointerEnter(data));
            Frame();
            Input.mouseHeld = false;
            Pointer<IPointerUpHandler>(first, h => h.OnPointerUp(data));
            Mouse(first, "OnMouseUp");
            Input.mouseUp = true;
            Frame();
        }

        // That key for one frame: an OnGUI KeyDown event.
        public static void Key(string keyCodeName)
        {
            s_Key = (KeyCode)Enum.Parse(typeof(KeyCode), keyCodeName, true);
            Frame();
        }

        public static void Pause() => SendAllAwake("OnApplicationPause", true);
        public static void Resume() => SendAllAwake("OnApplicationPause", false);

        public static void Quit()
        {
            if (Quitting) return;
            SendAllAwake("OnApplicationQuit", null);
            Quitting = true;
        }

        static void SendAllAwake(string message, object arg)
        {
            foreach (var b in Ordered().Where(b => b.enabledState && !b.destroyed)) Send(b, message, arg);
        }

        // The active objects as an indented tree: name, components and what they show.
        public static string Screen(string path = null)
        {
            var roots = path == null
                ? s_Loaded.Concat(new[] { s_DontDestroy }).Where(s => s != null)
                    .SelectMany(s => SceneObjects().Where(g => g.sceneData == s && g.transform.parentField == null))
                : new[] { Resolve(path) ?? throw new ArgumentException("no object at " + path) };
            var sb = new StringBuilder();
            foreach (var root in roots) Print(root, 0, sb);
            return sb.ToString().TrimEnd('\n');
        }

        static void Print(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(Indexed(go.transform) ?? go.name);
            var shown = go.components.Skip(1).Where(c => !(c is Behaviour b) || b.enabled).ToList();
            if (shown.Count > 0) sb.Append(" [").Append(string.Join(", ", shown.Select(c => c.GetType().Name))).Append(']');
            foreach (var c in shown)
            {
                switch (c)
                {
                    case TMP_Text t: sb.Append(" \"").Append(t.text?.Replace("\n", "\\n")).Append('"'); break;
                    case TMP_InputField f: sb.Append(" \"").Append(f.text).Append('"'); break;
                    case Image i when i.sprite != null: sb.Append(" sprite=").Append(i.sprite.name); break;
                    case SpriteRenderer r when r.sprite != null: sb.Append(" sprite=").Append(r.sprite.name); break;
                    case Animator a when a.ints.Count > 0: sb.Append(' ').Append(string.Join(" ", a.ints.Select(p => p.Key + "=" + p.Value))); break;
                    case Button b when !b.interactable: sb.Append(" (not interactable)"); break;
                    case SkeletonAnimation s when s.AnimationState.Current != null: sb.Append(" anim=").Append(s.AnimationState.Current); break;
                }
            }
            sb.Append('\n');
            foreach (var child in go.transform.children) Print(child.gameObject, depth + 1, sb);
        }

        // One typed command; returns what it prints.
        public static string Command(string line)
        {
            var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            try
            {
                switch (words[0])
                {
                    case "tap" when words.Length > 1: Tap(string.Join(" ", words.Skip(1))); return "";
                    case "type" when words.Length > 2: Type(words[1], string.Join(" ", words.Skip(2))); return "";
                    case "drag" when words.Length == 3: Drag(words[1], words[2]); return "";
                    case "key" when words.Length == 2: Key(words[1]); return "";
                    case "wait" when words.Length == 2:
                        Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                        return "";
                    case "screen": return Screen(words.Length > 1 ? string.Join(" ", words.Skip(1)) : null);
                    case "pause": Pause(); return "";
                    case "resume": Resume(); return "";
                    case "quit": Quit(); return "";
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                return e.Message;
            }
            return "commands: tap PATH, type PATH TEXT, drag PATH PATH, key NAME, wait SECONDS, screen [PATH], pause, resume, quit";
        }
    }
}
