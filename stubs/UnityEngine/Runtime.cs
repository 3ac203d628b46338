// Stands in for the Unity engine: the player loop (life cycle, coroutines, Invoke, Destroy, Instantiate, scenes),
// Time, Input, Screen, Debug, yield instructions, attributes, SceneManager and the Advertisements service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        internal static int frame, phase, pendingScene = -1;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal sealed class Invocation { public MonoBehaviour owner; public string method; public float at; public int frame; }

        // ---- messages: methods found by name (private too), cached per type ----
        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && (m == null || mi.GetParameters().Length == 0)) m = mi;
            return methods[(type, name)] = m;
        }

        internal static object Call(Object target, string name, object arg, bool withArg)
        {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null) return null;
            object result = null;
            try { result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            if (result is IEnumerator routine && target is MonoBehaviour mb && name != null && (withArg || name == "Start"))
                return StartRoutine(mb, routine, name);
            return result;
        }

        // ---- activation ----
        internal static void Refresh(Component c)
        {
            GameObject g = c.go;
            if (c.destroyed) return;
            if (!c.awoken && g.activeInHierarchy) { c.awoken = true; Call(c, "Awake", null, false); }
            bool on = c.awoken && !c.destroyed && g.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
            if (on == c.live) return;
            c.live = on;
            Call(c, on ? "OnEnable" : "OnDisable", null, false);
        }

        internal static void Sync(GameObject g)
        {
            foreach (Component c in g.components.ToArray()) Refresh(c);
            foreach (Transform t in g.transform.children.ToArray()) Sync(t.go);
        }

        // ---- scene walks, hierarchy order ----
        internal static IEnumerable<GameObject> ActiveObjects()
        {
            var stack = new Stack<GameObject>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i]);
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop();
                if (!g.activeInHierarchy) continue;
                yield return g;
                var kids = g.transform.children;
                for (int i = kids.Count - 1; i >= 0; i--) stack.Push(kids[i].go);
            }
        }

        internal static List<Component> ActiveComponents()
        {
            var list = new List<Component>();
            foreach (GameObject g in ActiveObjects())
                foreach (Component c in g.components) if (!c.destroyed) list.Add(c);
            return list;
        }

        // ---- the frame ----
        internal static void Frame()
        {
            frame++;
            // Each frame advances a fixed 1/60 s scaled by timeScale, so 60 frames make one second
            // of game time however long they really take; Unity measures deltaTime from the real
            // frame interval.
            Time.deltaTime = 1f / 60f * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.Latch();
            var live = new List<MonoBehaviour>();
            foreach (Component c in ActiveComponents()) if (c is MonoBehaviour mb && mb.live) live.Add(mb);
            foreach (MonoBehaviour mb in live)
                if (mb.live && !mb.started) { mb.started = true; Call(mb, "Start", null, false); }
            foreach (MonoBehaviour mb in live) if (mb.live && mb.started) Call(mb, "Update", null, false);
            RunInvokes();
            RunRoutines(false);
            foreach (MonoBehaviour mb in live) if (mb.live && mb.started) Call(mb, "LateUpdate", null, false);
            RunRoutines(true);
            FlushDestroy();
            if (pendingScene >= 0) { int s = pendingScene; pendingScene = -1; LoadScene(s); }
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!inv.owner) { invokes.Remove(inv); continue; }
                if (frame <= inv.frame || Time.time < inv.at) continue;
                invokes.Remove(inv);
                Call(inv.owner, inv.method, null, false);
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, methodName = name };
            c.stack.Push(routine);
            Step(c);
            if (!c.done) routines.Add(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y; c.frame = frame; c.phase = phase;
                if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
                return;
            }
        }

        static void RunRoutines(bool endOfFrame)
        {
            phase++;
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                bool ready = c.wait switch
                {
                    WaitForEndOfFrame _ => endOfFrame && c.phase < phase,
                    _ when endOfFrame => false,
                    WaitForSeconds _ => frame > c.frame && Time.time >= c.until,
                    Coroutine other => other.done,
                    AsyncOperation op => op.isDone && frame > c.frame,
                    _ => frame > c.frame,
                };
                if (ready) Step(c);
            }
            routines.RemoveAll(c => c.done);
        }

        // ---- destroy ----
        internal static void FlushDestroy()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                var all = new List<GameObject>();
                Gather(g, all);
                foreach (GameObject x in all) x.dying = true;
                foreach (GameObject x in all)
                    foreach (Component c in x.components.ToArray())
                        if (c.live) { c.live = false; Call(c, "OnDisable", null, false); }
                foreach (GameObject x in all)
                    foreach (Component c in x.components.ToArray())
                        if (c.awoken) Call(c, "OnDestroy", null, false);
                foreach (GameObject x in all) { x.destroyed = true; foreach (Component c in x.components) c.destroyed = true; }
                Transform p = g.transform.parentT;
                if (p != null) p.children.Remove(g.transform); else roots.Remove(g);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                if (c.live) { c.live = false; Call(c, "OnDisable", null, false); }
                if (c.awoken) Call(c, "OnDestroy", null, false);
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Gather(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (Transform t in g.transform.children) Gather(t.go, all);
        }

        // ---- Instantiate: deep copy, references inside the copy point at the copies ----
        internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = original is Material m ? new Material(m) : (Object)Activator.CreateInstance(original.GetType(), true);
                if (!(original is Material)) CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(src, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            root.name = src.name + "(Clone)";
            if (parent != null) { root.transform.parentT = parent; parent.children.Add(root.transform); }
            else roots.Add(root);
            if (place) { root.transform.position = position; root.transform.rotation = rotation; }
            root.asset = false;
            Sync(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, true) { active = src.active, tag = src.tag };
            g.asset = true;
            map[src] = g;
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                Component copy = c is Transform ? g.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) { copy.go = g; g.components.Add(copy); }
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                if (child.go.destroyed) continue;
                GameObject k = CopyTree(child.go, map);
                k.asset = false;
                k.transform.parentT = g.transform;
                g.transform.children.Add(k.transform);
            }
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            if (v is Object) return v;
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                    result = Delegate.Combine(result, part.Target != null && map.TryGetValue(part.Target, out object target)
                        ? Delegate.CreateDelegate(d.GetType(), target, part.Method) : part);
                return result;
            }
            Type type = v.GetType();
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = copy;
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[v] = copy;
                foreach (object item in (IList)v) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            // Objects of any other reference type, a Dictionary for instance, end up shared by the
            // original and the copy, where in Unity the clone gets its own from the field
            // initialiser.
            return v;
        }

        // ---- scenes ----
        internal static void LoadScene(int index)
        {
            if (!scenes.TryGetValue(index, out var scene)) { Debug.LogError("Scene " + index + " is not registered."); return; }
            foreach (GameObject g in roots.ToArray()) if (!g.keep) DestroyNow(g);
            FlushDestroy();
            scene.build();
        }

        internal static int SceneIndex(string name)
        {
            foreach (var s in scenes) if (s.Value.name == name) return s.Key;
            Debug.LogError("Scene '" + name + "' is not registered.");
            return -1;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame, phase;
        internal float until;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitWhile : IEnumerator
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public object Current => null;
        public bool MoveNext() => predicate();
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
    }

    public static class Input
    {
        internal static Vector3 pendingPosition, position;
        internal static bool pendingHeld, held;
        internal static float pendingScroll, scroll;
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        static readonly Touch[] touches = new Touch[0];

        internal static void Latch()
        {
            position = pendingPosition;
            held = pendingHeld;
            scroll = pendingScroll; pendingScroll = 0;
            keys.Clear(); keys.UnionWith(pendingKeys); pendingKeys.Clear();
        }

        public static Vector3 mousePosition => position;
        /// <summary>
        /// Only button 0 can ever be held here; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static Vector2 mouseScrollDelta => new Vector2(0, scroll);
        /// <summary>
        /// The touch array is empty, so touchCount is always 0 and GetTouch throws for any index;
        /// on a touch device Unity reports the current touches.
        /// </summary>
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public enum ScreenOrientation { Unknown = 0, AutoRotation = 5 }

    public static class Screen
    {
        /// <summary>
        /// Width and height are fixed at 1280 by 720; Unity reports the size of the actual screen
        /// or window.
        /// </summary>
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.AutoRotation;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard output, with warnings prefixed "Warning: " and errors "Error: ";
        /// Unity writes them to its own console and log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class QualitySettings
    {
        internal static int level;
        /// <summary>
        /// Only the index is stored and nothing else changes, where Unity applies that quality
        /// level's settings.
        /// </summary>
        public static void SetQualityLevel(int index) => level = index;
    }

    public static class RenderSettings
    {
        public static float reflectionIntensity { get; set; } = 1f;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        // No scene view here: each line is written to the log with its colour and both ends.
        public static void DrawLine(Vector3 from, Vector3 to) => Console.WriteLine("Gizmo line " + color + " from " + from + " to " + to);
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, WP8Player = 26, WSAPlayerARM = 20 }
    public enum SystemLanguage { Unknown, English, French, German, Russian, Spanish, Polish, Portuguese, Japanese, ChineseSimplified, Italian }
    public enum FilterMode { Point, Bilinear }
    public enum TextureFormat { ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class SpaceAttribute : Attribute { }
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }
    public class CreateAssetMenuAttribute : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        public static void LoadScene(string sceneName) { int i = Engine.SceneIndex(sceneName); if (i >= 0) Engine.pendingScene = i; }
    }
}

namespace UnityEngine.Advertisements
{
    // The ad service: ready once initialised; an ad shown finishes at once with the result "finished".
    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        /// <summary>
        /// The game id and test mode are ignored and the service is ready as soon as this returns;
        /// Unity's initialisation reaches the ad service and completes later.
        /// </summary>
        public static void Initialize(string gameId, bool testMode) => isInitialized = true;
        public static bool IsReady() => isInitialized;
        public static void Show() => Debug.Log("Ad shown and finished");
    }
}
