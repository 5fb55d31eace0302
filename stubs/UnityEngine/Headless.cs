// Stand-in for the Unity player loop: object registry, lifecycle messages, frames, coroutines, Invoke,
// destruction, scene loading by registered builders, serialization defaults and Instantiate cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>The headless engine's own controls, used by the start and the tests.</summary>
    public static class Headless
    {
        /// <summary>Seconds of unscaled time each frame advances.</summary>
        public static float FrameStep = 1f / 60f;
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static int buildDepth;
        static string pendingScene;
        static AsyncOperation pendingSceneOperation;
        internal static string activeScene = "";

        /// <summary>Forgets every object, scene and timer: a fresh engine for a new run or test.</summary>
        public static void Reset()
        {
            foreach (var go in roots.ToList()) DestroyNow(go);
            roots.Clear(); behaviours.Clear(); pendingAwake.Clear(); destroyQueue.Clear(); sceneBuilders.Clear();
            buildDepth = 0; pendingScene = null; pendingSceneOperation = null; activeScene = "";
            QuitRequested = false; Application.isMobilePlatform = false;
            Time.Reset(); Input.Reset(); PlayerPrefs.Reload();
            EventSystems.EventSystem.current = null;
        }

        public static void RegisterScene(string name, Action builder) => sceneBuilders[name] = builder;
        internal static int SceneIndex(string name) => sceneBuilders.Keys.ToList().IndexOf(name);

        /// <summary>Runs an action as a scene file loads: Awake and OnEnable wait until it returns.</summary>
        public static void Build(Action build)
        {
            buildDepth++;
            try { build(); }
            finally { buildDepth--; if (buildDepth == 0) FlushPending(); }
        }

        public static void LoadSceneNow(string name)
        {
            if (!sceneBuilders.TryGetValue(name, out Action builder)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            foreach (var go in roots.ToList()) if (!go.keptOnLoad) DestroyNow(go);
            activeScene = name;
            Build(builder);
        }
        internal static AsyncOperation RequestScene(string name)
        {
            if (int.TryParse(name, out int index) && index >= 0 && index < sceneBuilders.Count) name = sceneBuilders.Keys.ElementAt(index);
            pendingScene = name;
            return pendingSceneOperation = new AsyncOperation();
        }

        public static IEnumerable<GameObject> AllObjects() => roots.ToList().SelectMany(r => r.transform.SelfAndDescendants(true)).Select(t => t.gameObject);
        internal static void Register(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void Unroot(GameObject go) => roots.Remove(go);
        internal static int RootIndex(GameObject go) => roots.IndexOf(go);

        /// <summary>Finds an object by its hierarchy path ("Canvas/Menu/Play"), or by a name that only one active object has.</summary>
        public static GameObject FindByPath(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            foreach (var root in roots.ToList())
            {
                if (root.name != parts[0]) continue;
                Transform t = Walk(root.transform, parts, 1);
                if (t != null) return t.gameObject;
            }
            // Otherwise the path may start at any active object: "Canvas/Menu/Play", "Menu/Play" or "Play".
            foreach (var go in AllObjects().Where(g => g.activeInHierarchy && g.name == parts[0]).ToList())
            {
                Transform t = Walk(go.transform, parts, 1);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        /// <summary>Follows child names; a segment "#n" is the n-th child ("#-1" the last).</summary>
        static Transform Walk(Transform t, string[] parts, int from)
        {
            for (int i = from; i < parts.Length && t != null; i++)
            {
                string part = parts[i];
                if (part.Length > 1 && part[0] == '#' && int.TryParse(part.Substring(1), out int index))
                    t = index < 0 ? (t.childCount + index >= 0 ? t.GetChild(t.childCount + index) : null) : (index < t.childCount ? t.GetChild(index) : null);
                else
                    t = t.children.FirstOrDefault(c => c.name == part);
            }
            return t;
        }
        public static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        #region Lifecycle

        internal static void OnComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (buildDepth > 0) pendingAwake.Add(mb);
            else if (mb.gameObject.activeInHierarchy) Awaken(mb);
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (mb.awakened || mb.destroyed) return;
            mb.awakened = true;
            if (mb is ISerializationCallbackReceiver receiver) receiver.OnAfterDeserialize();
            CallMessage(mb, "Awake");
            if (mb.enabledFlag && !mb.destroyed && mb.gameObject.activeInHierarchy) CallMessage(mb, "OnEnable");
        }

        static void FlushPending()
        {
            while (pendingAwake.Count > 0)
            {
                var list = pendingAwake.ToList();
                pendingAwake.Clear();
                foreach (var mb in list) if (!mb.destroyed && mb.gameObject.activeInHierarchy) Awaken(mb);
            }
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            foreach (Transform t in go.transform.SelfAndDescendants(true).ToList())
            {
                if (t != go.transform && !t.gameObject.selfActive) continue;
                foreach (var mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (active)
                    {
                        if (buildDepth > 0 && !mb.awakened) continue;
                        if (!mb.awakened) Awaken(mb);
                        else if (mb.enabledFlag) CallMessage(mb, "OnEnable");
                    }
                    else if (mb.awakened)
                    {
                        if (mb.enabledFlag) CallMessage(mb, "OnDisable");
                        mb.StopAllCoroutines();
                    }
                }
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return messageCache[(type, name)] = m;
        }

        /// <summary>Calls a message method as Unity does; an exception is logged, not thrown.</summary>
        internal static object CallMessage(Component c, string name, object arg = null)
        {
            MethodInfo m = FindMessage(c.GetType(), name);
            if (m == null) return null;
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
                object result = m.Invoke(c, args);
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        #endregion

        #region Frames

        /// <summary>Runs one frame: Start, Update, Invoke, coroutines, LateUpdate, destruction, scene loading.</summary>
        public static void Step()
        {
            FlushPending();
            WWW.AwaitPending(FrameStep);
            Time.Advance(FrameStep);
            foreach (var mb in behaviours.ToList())
            {
                if (mb.destroyed || !mb.awakened || mb.started || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                CallMessage(mb, "Start");
            }
            foreach (var mb in behaviours.ToList()) if (Runs(mb)) CallMessage(mb, "Update");
            foreach (var mb in behaviours.ToList())
            {
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                foreach (var inv in mb.invokes.Where(p => p.Value <= Time.time).ToList())
                {
                    mb.invokes.Remove(inv);
                    CallMessage(mb, inv.Key);
                }
            }
            foreach (var mb in behaviours.ToList())
                foreach (var co in mb.coroutines.ToList())
                    if (!co.done && Ready(co)) StepCoroutine(co);
            foreach (var mb in behaviours.ToList()) if (Runs(mb)) CallMessage(mb, "LateUpdate");
            foreach (var d in destroyQueue.Where(p => p.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
            if (pendingScene != null)
            {
                string scene = pendingScene; var op = pendingSceneOperation;
                pendingScene = null; pendingSceneOperation = null;
                LoadSceneNow(scene);
                op.isDone = true; op.progress = 1f;
            }
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.started && mb.isActiveAndEnabled;

        /// <summary>
        /// Runs frames until that much game time has passed (or the game quits). While the game is paused its
        /// time stands still, so then it runs as many frames as that time takes.
        /// </summary>
        public static void Wait(float seconds)
        {
            float end = Time.time + seconds;
            int guard = 0;
            do { Step(); } while (Time.time < end && !QuitRequested && (Time.timeScale > 0 || ++guard < seconds / FrameStep + 1));
        }
        public static void Frames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Step(); }

        static bool Ready(Coroutine co)
        {
            switch (co.waitingOn)
            {
                case float until: return Time.time >= until;
                case double realUntil: return Time.realtimeSinceStartup >= realUntil;
                case Coroutine other: return other.done;
                case WWW www: return www.isDone;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cyi: return !cyi.keepWaiting;
                default: return true;
            }
        }

        internal static void StepCoroutine(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.waitingOn = cur is WaitForSeconds w ? Time.time + w.seconds
                    : cur is WaitForSecondsRealtime r ? (object)(double)(Time.realtimeSinceStartup + r.seconds)
                    : cur;
                return;
            }
        }
        static void Finish(Coroutine co) { co.done = true; co.owner.coroutines.Remove(co); }

        #endregion

        #region Destruction

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null)) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToList()) DestroyComponent(c, active);
                go.destroyed = true;
                if (go.transform.parentTfm != null) go.transform.parentTfm.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awakened)
                {
                    if (active && mb.enabledFlag) CallMessage(mb, "OnDisable");
                    CallMessage(mb, "OnDestroy");
                }
                mb.StopAllCoroutines();
                mb.invokes.Clear();
                behaviours.Remove(mb);
                pendingAwake.Remove(mb);
            }
            c.destroyed = true;
        }

        #endregion

        #region Serialization

        /// <summary>Fields Unity serializes: public or [SerializeField], not static, const, readonly or [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        fields.Add(f);
            return fields;
        }

        static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly;
        static readonly HashSet<GameObject> placeholders = new HashSet<GameObject>();
        /// <summary>A blank object made for an empty serialized reference (it stands for art or a widget).</summary>
        public static bool IsPlaceholder(GameObject go) => placeholders.Contains(go);

        /// <summary>Engine component types whose empty serialized reference stands for scene art or a widget.</summary>
        static bool IsPlaceholderType(Type t) =>
            typeof(Component).IsAssignableFrom(t) && IsEngineType(t) && !t.IsAbstract
            && t != typeof(Transform) && t != typeof(Camera) && t != typeof(Canvas) && !typeof(Collider).IsAssignableFrom(t)
            && t != typeof(EventSystems.EventSystem);

        internal static void ApplySerializationDefaults(Component c)
        {
            if (IsEngineType(c.GetType())) return;
            ApplyDefaults(c, c, 0);
        }

        static void ApplyDefaults(object target, Component owner, int depth)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type ft = f.FieldType;
                if (ft == typeof(string)) f.SetValue(target, "");
                else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                else if (IsPlaceholderType(ft))
                {
                    // An empty serialized reference to an engine component type gets a new child
                    // GameObject here, named after the field, carrying that component and listed
                    // as a placeholder. Unity leaves an unassigned object reference null instead,
                    // so code that checks such a field for null finds a live object in this stub
                    // but not in Unity.
                    var child = new GameObject(f.Name);
                    placeholders.Add(child);
                    if (ft == typeof(RectTransform) || owner.transform is RectTransform) child.AddComponent<RectTransform>();
                    child.transform.SetParent(owner.transform, false);
                    f.SetValue(target, child.GetComponent(ft) ?? child.AddComponent(ft));
                }
                else if (!typeof(Object).IsAssignableFrom(ft) && ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    object v = Activator.CreateInstance(ft);
                    ApplyDefaults(v, owner, depth + 1);
                    f.SetValue(target, v);
                }
            }
        }

        /// <summary>Instantiate: clones the object's whole GameObject tree, remapping references inside it.</summary>
        internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) { var copy = (Object)Activator.CreateInstance(original.GetType(), true); CopyFields(original, copy, new Dictionary<object, object>()); copy.name = original.name + "(Clone)"; return copy; }
            var map = new Dictionary<object, object>();
            GameObject clone = null;
            Build(() =>
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
                if (parent != null) clone.transform.SetParent(parent, false);
                if (place) { clone.transform.position = position; clone.transform.rotation = rotation; }
            });
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.selfActive = source.selfActive;
            map[source] = go;
            if (source.transform is RectTransform) go.AddComponentInternal(typeof(RectTransform));
            go.transform.CopyFrom(source.transform);
            map[source.transform] = go.transform;
            foreach (var c in source.components.Skip(1))
            {
                if (c.destroyed) continue;
                Component nc = go.AddComponentInternal(c.GetType());
                if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                map[c] = nc;
                OnComponentAdded(nc);
            }
            foreach (var child in source.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                Unroot(cc);
                cc.transform.parentTfm = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in list) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (v is UnityEventBase ev) return ev.CloneWith(x => CopyValue(x, map));
            if (t.IsValueType)
            {
                // A struct is copied field by field too, so references it holds are remapped.
                object boxed = v;
                CopyFields(v, boxed, map);
                return boxed;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object n = Activator.CreateInstance(t);
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }

        #endregion
    }

    /// <summary>
    /// Unity's AsyncOperation also has a completed event, allowSceneActivation and priority, which
    /// this stub does not have. Here, progress stays 0 until the scene loads at the end of the next
    /// Step, and then it goes straight to 1 together with isDone.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
