// Stand-in for the Unity player loop: the scene's objects, their life cycle (Awake, OnEnable, Start,
// Update, coroutines, OnDisable, OnGUI, application messages), Destroy, Time and Input.
// The start (start/) drives it: it builds the scene, wakes it, then runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 30f;

        // Settings of the machine the game runs on (the start sets them from its environment).
        public static string PersistentDataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "save");
        public static bool InternetReachable = true;

        static readonly List<GameObject> sObjects = new List<GameObject>();
        static readonly List<Behaviour> sBehaviours = new List<Behaviour>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<Object> sPendingDestroy = new List<Object>();
        static readonly Dictionary<string, Object> sAssets = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> sMethods = new Dictionary<(Type, string, int), MethodInfo>();
        static int sSuspended;

        /// <summary>While true, objects made are the scene's but wake only at Awaken().</summary>
        public static bool Loading;
        /// <summary>While true, objects made are assets (prefabs): outside the scene, never woken.</summary>
        public static bool MakingAssets;
        public static event Action FrameEnded;

        public static void RegisterAsset(string path, Object asset) { sAssets[path] = asset; }
        internal static Object FindAsset(string path) { return sAssets.TryGetValue(path, out var a) ? a : null; }

        internal static void Register(GameObject go) { if (!go.isAsset) sObjects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects() { return sObjects.Where(o => !o.destroyed).ToList(); }
        internal static IEnumerable<T> Active<T>() where T : Component
        {
            foreach (var go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToList())
                        if (c is T t && !c.destroyed && (!(c is Behaviour b) || b.enabled)) yield return t;
        }

        internal static void Added(Behaviour b)
        {
            if (b.gameObject.isAsset) return;
            // Only Update and OnGUI are looked up and called each frame; LateUpdate and
            // FixedUpdate, which Unity also calls, are never called here.
            b.update = Method(b.GetType(), "Update", 0);
            b.onGUI = Method(b.GetType(), "OnGUI", 0);
            sBehaviours.Add(b);
            SyncOne(b);
        }

        static bool Suspended { get { return Loading || sSuspended > 0; } }

        internal static void BeginClone() { sSuspended++; }
        internal static void EndClone(GameObject root) { sSuspended--; Sync(root); }

        internal static void Sync(GameObject root)
        {
            if (Suspended || root.isAsset) return;
            foreach (var t in root.transform.SelfAndDescendants())
                foreach (var c in t.gameObject.components.ToList())
                    if (c is Behaviour b) SyncOne(b);
        }

        internal static void SyncOne(Behaviour b)
        {
            if (Suspended || b.destroyed || b.gameObject.isAsset) return;
            if (b.gameObject.activeInHierarchy && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            bool on = b.awoken && b.isActiveAndEnabled && !b.destroyed;
            if (on && !b.onEnabled)
            {
                b.onEnabled = true;
                Call(b, "OnEnable");
            }
            else if (!on && b.onEnabled)
            {
                b.onEnabled = false;
                Call(b, "OnDisable");
            }
            if (!b.gameObject.activeInHierarchy && b is MonoBehaviour m) StopCoroutines(m);
        }

        /// <summary>Wakes the scene built while Loading: Awake and OnEnable in creation order.</summary>
        public static void Awaken()
        {
            Loading = false;
            foreach (var b in sBehaviours.ToList()) SyncOne(b);
        }

        static MethodInfo Method(Type type, string name, int args)
        {
            if (sMethods.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethod);
            return sMethods[(type, name, args)] = m;
        }

        internal static object Call(Component c, string name, params object[] args)
        {
            var m = Method(c.GetType(), name, args.Length);
            return m == null ? null : Invoke(c, m, args);
        }

        static object Invoke(Component c, MethodInfo m, params object[] args)
        {
            // An exception from a script is rethrown with its own stack trace and ends the rest of
            // the frame; Unity logs it and goes on with the next script.
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal static void SendMessage(GameObject go, string name, object value)
        {
            foreach (var c in go.components.ToList())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                // A component without a method of that name is passed over, and no receiver at all
                // raises nothing; Unity's SendMessage logs an error by default when no script
                // receives it.
                if (Method(c.GetType(), name, 1) != null) Call(c, name, value);
                else Call(c, name);
            }
        }

        /// <summary>Sends an application message (OnApplicationQuit, OnApplicationPause...) to every behaviour.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var b in sBehaviours.ToList())
                if (b.onEnabled) Call(b, message, args);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            sCoroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co) { if (co != null) co.done = true; }
        internal static void StopCoroutines(MonoBehaviour owner) { foreach (var co in sCoroutines) if (co.owner == (object)owner) co.done = true; }

        static void Advance(Coroutine co)
        {
            co.wait = null;
            while (!co.done)
            {
                var top = co.stack.Peek();
                if (!top.MoveNext())
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                if (y is WaitForSeconds w) co.waitLeft = w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case WaitForSeconds _: co.waitLeft -= Time.deltaTime; return co.waitLeft <= 0;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine other: return other.done;
                // Any other yield, null and WaitForEndOfFrame included, resumes in the next
                // frame's coroutine pass; Unity resumes WaitForEndOfFrame at the end of the same
                // frame, after rendering.
                default: return true;
            }
        }

        // ---- the frame ----
        public static void Frame()
        {
            // Each frame advances exactly FrameTime, a thirtieth of a second before timeScale,
            // however long the frame really took; Unity measures deltaTime from the wall clock.
            Time.Advance(FrameTime);
            foreach (var b in sBehaviours.ToList())
            {
                if (!b.onEnabled || b.started || b.destroyed) continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator e && b is MonoBehaviour m) StartCoroutine(m, e);
            }
            foreach (var b in sBehaviours.Where(b => b.update != null).ToList())
                if (b.onEnabled && b.started && !b.destroyed) Invoke(b, b.update);

            foreach (var co in sCoroutines.ToList())
            {
                if (co.done || co.owner.destroyed) { co.done = true; continue; }
                if (Ready(co)) Advance(co);
            }
            sCoroutines.RemoveAll(co => co.done);

            var active = Active<Component>().ToList();
            foreach (var a in active.OfType<Animator>()) a.Tick(Time.deltaTime);
            foreach (var p in active.OfType<ParticleSystem>()) p.Tick(Time.deltaTime);
            DG.Tweening.DOTween.Tick(Time.deltaTime);
            // Physics steps once per frame by deltaTime, after Update and coroutines; Unity steps
            // physics by Time.fixedDeltaTime, none or several times per frame, before Update.
            Physics2D.Step(Time.deltaTime, active.OfType<Rigidbody2D>().ToList(), active.OfType<Collider2D>().ToList());

            GUI.Labels.Clear();
            foreach (var b in sBehaviours.Where(b => b.onGUI != null).ToList())
                if (b.onEnabled && b.started && !b.destroyed) Invoke(b, b.onGUI);

            DestroyPending();
            Input.EndFrame();
            FrameEnded?.Invoke();
        }

        /// <summary>Runs frames for the given seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Frame();
        }

        internal static void DestroyLater(Object obj) { if (!sPendingDestroy.Contains(obj)) sPendingDestroy.Add(obj); }

        static void DestroyPending()
        {
            while (sPendingDestroy.Count > 0)
            {
                var obj = sPendingDestroy[0];
                sPendingDestroy.RemoveAt(0);
                if (obj.destroyed) continue;
                if (obj is GameObject go)
                {
                    go.transform.SetParent(null, true);
                    foreach (var t in go.transform.SelfAndDescendants().ToList())
                        foreach (var c in t.gameObject.components.ToList()) DestroyComponent(c);
                    foreach (var t in go.transform.SelfAndDescendants().ToList()) t.gameObject.destroyed = true;
                    sObjects.RemoveAll(o => o.destroyed);
                }
                else if (obj is Component c) { DestroyComponent(c); c.gameObject.components.Remove(c); }
                else obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
                if (b.awoken) Call(b, "OnDestroy");
                if (b is MonoBehaviour m) StopCoroutines(m);
                sBehaviours.Remove(b);
            }
            c.destroyed = true;
        }

        // ---- what the screen shows, and clicks ----
        /// <summary>The object's path from its root, siblings of the same name numbered #2, #3...</summary>
        public static string PathOf(GameObject go)
        {
            var t = go.transform;
            return t.parent == null ? Segment(t) : PathOf(t.parent.gameObject) + "/" + Segment(t);
        }

        static string Segment(Transform t)
        {
            int same = 0;
            if (t.parent != null)
                foreach (var sibling in t.parent.children)
                {
                    if (sibling == t) break;
                    if (sibling.name == t.name) same++;
                }
            return same > 0 ? t.name + "#" + (same + 1) : t.name;
        }

        public static bool PathMatches(GameObject go, string name)
        {
            if (go.name == name) return true;
            var path = PathOf(go);
            return path == name || path.EndsWith("/" + name);
        }

        /// <summary>The active scene objects with their paths, in drawing order: roots in creation order,
        /// children in sibling order.</summary>
        static IEnumerable<KeyValuePair<GameObject, string>> Shown()
        {
            foreach (var go in SceneObjects())
                if (go.transform.parent == null)
                    foreach (var shown in Shown(go.transform, Segment(go.transform))) yield return shown;
        }

        static IEnumerable<KeyValuePair<GameObject, string>> Shown(Transform t, string path)
        {
            if (!t.gameObject.activeSelf) yield break;
            yield return new KeyValuePair<GameObject, string>(t.gameObject, path);
            foreach (var child in t.children.ToList())
                foreach (var shown in Shown(child, path + "/" + Segment(child))) yield return shown;
        }

        /// <summary>The active texts, and the filled images as percentages, by path, in drawing order.</summary>
        public static List<KeyValuePair<string, string>> Texts()
        {
            var list = new List<KeyValuePair<string, string>>();
            foreach (var shown in Shown())
                foreach (var c in shown.Key.components)
                {
                    if (c is UI.Text text && text.enabled) list.Add(new KeyValuePair<string, string>(shown.Value, text.text));
                    if (c is UI.Image i && i.enabled && i.type == UI.Image.Type.Filled)
                        list.Add(new KeyValuePair<string, string>(shown.Value, Mathf.RoundToInt(i.fillAmount * 100) + "%"));
                }
            return list;
        }

        /// <summary>Active objects a click reaches: buttons, event triggers, pointer-click handlers.</summary>
        public static List<GameObject> Clickables()
        {
            // Unity finds what a click hits by raycasting from the pointer position; here it is
            // judged from the components, the last full-screen raycast image and zero scale, with
            // no position involved.
            var order = Shown().Select(shown => shown.Key).ToList();
            // a full-screen image that takes raycasts (a popup's backdrop) hides what is drawn before it
            int blocker = order.FindLastIndex(g => g.GetComponent<UI.Image>() is UI.Image i && i.enabled && i.raycastTarget
                && g.transform is RectTransform r && r.anchorMin == Vector2.zero && r.anchorMax == Vector2.one);
            var list = new List<GameObject>();
            for (int i = 0; i < order.Count; i++)
            {
                var g = order[i];
                if (blocker >= 0 && i < blocker) continue;
                if (g.transform.lossyScale.x == 0 || g.transform.lossyScale.y == 0) continue; // drawn at zero scale
                bool clickable = g.GetComponent<UI.Button>() is UI.Button b && b.enabled
                    || g.GetComponent<EventSystems.EventTrigger>() != null
                    || g.components.Any(c => c is EventSystems.IPointerClickHandler && (!(c is Behaviour cb) || cb.enabled)
                        && (g.GetComponent<Collider2D>() is Collider2D col ? col.enabled : true));
                if (clickable) list.Add(g);
            }
            return list;
        }

        /// <summary>Presses the pointer on an object, holds it for the given seconds, releases and clicks.</summary>
        public static void Click(GameObject target, float holdSeconds = 0)
        {
            var data = new EventSystems.PointerEventData();
            Pointer(target, EventSystems.EventTriggerType.PointerDown, data);
            if (holdSeconds > 0) Run(holdSeconds);
            if (target.destroyed || !target.activeInHierarchy) return;
            Pointer(target, EventSystems.EventTriggerType.PointerUp, data);
            Pointer(target, EventSystems.EventTriggerType.PointerClick, data);
            // Only the target's own components get the events, and pointer down and up reach
            // EventTrigger entries alone; Unity's event system also sends them to
            // IPointerDownHandler and IPointerUpHandler and passes each up to the nearest parent
            // that handles it.
            foreach (var c in target.components.OfType<EventSystems.IPointerClickHandler>().ToList())
                if (!(c is Behaviour b) || b.isActiveAndEnabled) c.OnPointerClick(data);
        }

        static void Pointer(GameObject target, EventSystems.EventTriggerType type, EventSystems.PointerEventData data)
        {
            var trigger = target.GetComponent<EventSystems.EventTrigger>();
            if (trigger == null) return;
            foreach (var entry in trigger.triggers.ToList())
                if (entry.eventID == type) entry.callback.Invoke(data);
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float waitLeft;
        internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> mPredicate;
        public WaitUntil(Func<bool> predicate) { mPredicate = predicate; }
        public override bool keepWaiting { get { return !mPredicate(); } }
    }

    public static class Time
    {
        static readonly Stopwatch sClock = Stopwatch.StartNew();
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>
        /// Wall-clock seconds since this class loaded, not tied to the simulated frames, so it
        /// moves as fast as frames are computed.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)sClock.Elapsed.TotalSeconds; } }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    /// <summary>The pointer as the game reads it; the start presses, moves and releases it.</summary>
    public static class Input
    {
        static bool sHeld, sDown;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is tracked; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && sDown; }
        public static bool GetMouseButton(int button) { return button == 0 && sHeld; }

        public static void Press(Vector2 position) { mousePosition = position; sHeld = true; sDown = true; }
        public static void Move(Vector2 position) { mousePosition = position; }
        public static void Release() { sHeld = false; }
        internal static void EndFrame() { sDown = false; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed values that the code may set; Unity's Screen.width and height are read-only and
        /// follow the real window.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
    }

    public static class QualitySettings { public static int vSyncCount; }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate;
        public static string persistentDataPath { get { return Host.PersistentDataPath; } }
        public static NetworkReachability internetReachability
        {
            get { return Host.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }
}
