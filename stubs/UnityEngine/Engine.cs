// Stand-in for the Unity player loop: MonoBehaviour messages, coroutines, Invoke, scene loading, run frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until;
        public WaitForSecondsRealtime(float s) { until = Time.unscaledTime + s; }
        public override bool keepWaiting { get { return Time.unscaledTime < until; } }
    }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        Func<bool> p; public WaitUntil(Func<bool> p) { this.p = p; }
        public override bool keepWaiting { get { return !p(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        Func<bool> p; public WaitWhile(Func<bool> p) { this.p = p; }
        public override bool keepWaiting { get { return p(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator routine;
        internal string method;
        internal bool done, endOfFrame;
        internal float resumeAt = -1f;
        internal Func<bool> waiting;
    }

    /// <summary>The player loop. A frame is one Step; the Player and the tests drive it.</summary>
    public static class Engine
    {
        /// <summary>
        /// Every frame here lasts exactly this long, whereas Unity's frame time follows the real
        /// frame rate.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        class Timer { public MonoBehaviour owner; public string method; public Action action; public float at, repeat; }
        static readonly List<Timer> timers = new List<Timer>();
        static string pendingScene;
        public static string activeScene = "";
        /// <summary>Builds a scene's root objects from its name; set by the Player.</summary>
        public static Func<string, GameObject> SceneFactory;
        /// <summary>Seconds the device's clock has moved in this process: each frame, and the time the app was paused. A new game does not restart it.</summary>
        public static double Clock { get; private set; }

        public static IEnumerable<GameObject> Roots() { return roots.Where(g => !g.destroyed && !g.isAsset).ToList(); }
        public static IEnumerable<GameObject> AllObjects() { return Roots().SelectMany(r => r.transform.AllDescendants(true)).Select(t => t.gameObject).ToList(); }
        internal static void Register(GameObject go) { roots.Add(go); }
        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

        public static void Reset()
        {
            // An OnDestroy may make a singleton again; it goes too, so the next run starts afresh.
            for (int pass = 0; pass < 5 && roots.Any(g => !g.isAsset && !g.destroyed); pass++)
                foreach (GameObject g in roots.ToList()) if (!g.isAsset) Destroy(g);
            roots.RemoveAll(g => !g.isAsset);
            coroutines.Clear(); timers.Clear(); pendingScene = null; activeScene = "";
            Time.Reset();
        }

        // ---- messages
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo Find(Type type, string name)
        {
            MethodInfo m;
            if (methods.TryGetValue((type, name), out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }
        internal static object Call(Component c, string name, object arg)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
        internal static void Send(GameObject go, string name, object arg)
        {
            foreach (Component c in go.components.ToList()) if (c is MonoBehaviour && !c.destroyed) Call(c, name, arg);
        }
        static void Wake(MonoBehaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake", null); }
            if (!b.destroyed && b.enabled && !b.enabledCalled && b.gameObject.activeInHierarchy) { b.enabledCalled = true; Call(b, "OnEnable", null); }
        }
        static void Sleep(MonoBehaviour b)
        {
            StopCoroutines(b);
            if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable", null); }
        }
        internal static void Added(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && c.gameObject.activeInHierarchy) Wake(b);
        }
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now == was) return;
            foreach (Transform t in go.transform.AllDescendants(true).ToList())
            {
                if (t != go.transform && !t.gameObject.activeSelf) continue;
                foreach (MonoBehaviour b in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (!t.gameObject.activeInHierarchy && now) continue;
                    if (now) Wake(b); else Sleep(b);
                }
            }
        }
        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour m = b as MonoBehaviour;
            if (m == null || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(m); else if (m.enabledCalled) { m.enabledCalled = false; Call(m, "OnDisable", null); }
        }
        /// <summary>
        /// Objects are torn down at once here, with OnDisable and OnDestroy sent right away; in
        /// Unity, Object.Destroy takes effect only after the current Update loop.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform t in go.transform.AllDescendants(true).Reverse().ToList())
                    foreach (Component c in t.gameObject.components.ToList()) DestroyComponent(c);
                foreach (Transform t in go.transform.AllDescendants(true).ToList()) t.gameObject.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp != null) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); return; }
            obj.destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && !b.destroyed)
            {
                Sleep(b);
                CancelInvoke(b, null);
                if (b.awoken) Call(b, "OnDestroy", null);
            }
            c.destroyed = true;
        }

        // ---- coroutines and timers
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Resume(co);
            return co;
        }
        static void Resume(Coroutine co)
        {
            co.waiting = null; co.resumeAt = -1f; co.endOfFrame = false;
            while (!co.done && co.stack.Count > 0)
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; break; }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; break; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                // A WaitForFixedUpdate resumes like a null yield, on the next frame's pass after
                // Update, because no fixed step runs here; Unity resumes it after FixedUpdate.
                if (y == null || y is WaitForFixedUpdate) return;
                if (y is WaitForSeconds) { co.resumeAt = Time.time + ((WaitForSeconds)y).seconds; return; }
                if (y is WaitForEndOfFrame) { co.endOfFrame = true; return; }
                if (y is Coroutine) { Coroutine other = (Coroutine)y; co.waiting = () => other.done; return; }
                if (y is AsyncOperation) { AsyncOperation op = (AsyncOperation)y; co.waiting = () => op.isDone; return; }
                if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                return;
            }
            co.done = true;
        }
        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine, string method)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && (c == co || (routine != null && c.routine == routine) || (method != null && c.method == method))))
                c.done = true;
        }
        internal static void StopCoroutines(MonoBehaviour owner) { foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner)) c.done = true; }
        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            timers.Add(new Timer { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }
        internal static void Schedule(float time, Action action) { timers.Add(new Timer { action = action, at = Time.time + time, repeat = -1f }); }
        internal static void ScheduleFrame(Action action) { timers.Add(new Timer { action = action, at = Time.time, repeat = -1f }); }
        internal static void CancelInvoke(MonoBehaviour owner, string method) { timers.RemoveAll(t => t.owner == (object)owner && (method == null || t.method == method)); }
        internal static bool IsInvoking(MonoBehaviour owner, string method) { return timers.Any(t => t.owner == (object)owner && (method == null || t.method == method)); }

        // ---- the frame
        static List<MonoBehaviour> Live()
        {
            return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled && !b.destroyed).ToList();
        }
        static void Each(IEnumerable<MonoBehaviour> list, string message, bool onlyStarted)
        {
            foreach (MonoBehaviour b in list)
                if (!b.destroyed && b.isActiveAndEnabled && (!onlyStarted || b.started)) Call(b, message, null);
        }
        static bool StartNew(List<MonoBehaviour> live)
        {
            bool any = false;
            foreach (MonoBehaviour b in live)
                if (!b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled) { b.started = any = true; Call(b, "Start", null); }
            return any;
        }
        /// <summary>
        /// No FixedUpdate or OnGUI message is sent in a frame here, unlike Unity's player loop.
        /// </summary>
        public static void Step()
        {
            WWW.Settle();
            Time.Advance(FrameTime);
            Clock += FrameTime;
            List<MonoBehaviour> live = Live();
            StartNew(live);
            Each(live, "Update", true);
            foreach (Timer t in timers.Where(t => t.at <= Time.time).ToList())
            {
                if (t.owner != null && t.owner.destroyed) { timers.Remove(t); continue; }
                if (t.repeat > 0f) t.at += t.repeat; else timers.Remove(t);
                if (t.action != null) t.action(); else if (t.owner.gameObject.activeInHierarchy || t.repeat <= 0f) Call(t.owner, t.method, null);
            }
            foreach (Coroutine co in coroutines.ToList())
                if (!co.done && !co.endOfFrame && (co.resumeAt < 0f || co.resumeAt <= Time.time) && (co.waiting == null || co.waiting())) Resume(co);
            Each(live, "LateUpdate", true);
            foreach (Coroutine co in coroutines.ToList()) if (!co.done && co.endOfFrame) Resume(co);
            coroutines.RemoveAll(c => c.done);
            // A script made during the frame (in Update, an Invoke or a coroutine) has its Start before the frame ends, as in Unity.
            while (StartNew(Live())) { }
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadNow(s); }
        }
        public static void Run(float seconds) { for (float t = 0; t < seconds; t += FrameTime) Step(); }
        /// <summary>The app goes to the background for that long, as the phone does it: OnApplicationPause(true) to the live components, the clock moves with no frames run, then OnApplicationPause(false).</summary>
        public static void Pause(float seconds)
        {
            foreach (MonoBehaviour b in Live()) if (!b.destroyed) Call(b, "OnApplicationPause", true);
            Clock += seconds;
            foreach (MonoBehaviour b in Live()) if (!b.destroyed) Call(b, "OnApplicationPause", false);
        }
        public static bool RunUntil(Func<bool> done, float seconds)
        {
            for (float t = 0; t < seconds; t += FrameTime) { if (done()) return true; Step(); }
            return done();
        }

        internal static void RequestScene(string name) { pendingScene = name; }
        public static void LoadNow(string name)
        {
            foreach (GameObject g in roots.ToList()) if (!g.keepOnLoad && !g.isAsset) Destroy(g);
            activeScene = name;
            if (SceneFactory != null) SceneFactory(name);
            UnityEngine.SceneManagement.SceneManager.RaiseLoaded(name);
        }
    }
}
