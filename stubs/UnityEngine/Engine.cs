// Stand-in for the Unity engine's player loop (not the real engine): scene load, frames, messages, invokes, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static string dataPath = Path.Combine(AppContext.BaseDirectory, "data");
        public static string serverUrl;
        public static bool offline;
        public static TextWriter output = Console.Out;
        public static TextWriter log = TextWriter.Null;

        internal static bool sceneLoaded;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

        class InvokeEntry { public MonoBehaviour target; public string method; public double due, repeat; public bool cancelled; }

        public static IEnumerable<GameObject> Roots
        {
            get { return objects.Where(o => !o.destroyed && o.transform.parent == null).ToList(); }
        }

        public static void Reset()
        {
            foreach (var c in components) c.destroyed = true;
            foreach (var o in objects) o.destroyed = true;
            objects.Clear(); components.Clear(); coroutines.Clear(); invokes.Clear();
            sceneLoaded = false;
            Time.Reset(); Input.Reset(); Random.InitState(0);
            PlayerPrefs.cache = null; ES2.cache = null;
            DG.Tweening.DOTween.Clear();
            IT_Gesture.ResetState();
            Unibiller.ResetState();
            GoogleMobileAds.Api.RewardBasedVideoAd.instance = null;
            Localization.ResetState();
            UIButton.current = null; UIInput.current = null; NGUITools.soundVolume = 1f;
            SoundManager.ResetState();
            ObjectPoolExtensions.ResetState();
        }

        public static void LoadScene()
        {
            sceneLoaded = true;
            var snap = components.ToArray();
            foreach (var c in snap)
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && !mb.awoken && mb.gameObject.activeInHierarchy)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                }
            }
            foreach (var c in snap) if (c is MonoBehaviour mb) Refresh(mb);
        }

        /// <summary>
        /// Only Start, Update, invokes, coroutines, tweens and sound are stepped, so FixedUpdate
        /// and LateUpdate, which Unity's player loop also calls, are never called here.
        /// </summary>
        public static void Frame()
        {
            Time.Advance();
            Input.Latch();
            components.RemoveAll(c => c.destroyed);
            objects.RemoveAll(o => o.destroyed);
            var snap = components.ToArray();
            foreach (var c in snap)
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed || !mb.live || mb.started) continue;
                mb.started = true;
                var e = Call(mb, "Start") as IEnumerator;
                if (e != null) mb.StartCoroutine(e);
            }
            RunInvokes();
            foreach (var c in snap)
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && mb.live && mb.started) Call(mb, "Update");
            }
            RunCoroutines(false);
            DG.Tweening.DOTween.Step(Time.deltaTime);
            SoundManager.Step(Time.unscaledDeltaTime);
            RunCoroutines(true);
        }

        public static void Run(float seconds)
        {
            int n = Math.Max(1, (int)Math.Ceiling(seconds * 60.0 - 1e-4));
            for (int i = 0; i < n; i++) Frame();
        }

        // Awake (once, when first active) and OnEnable/OnDisable when the behaviour's live state changes.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (!sceneLoaded || mb.destroyed) return;
            bool active = mb.gameObject.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed) return;
                active = mb.gameObject.activeInHierarchy;
            }
            bool live = active && mb.enabled;
            if (live != mb.live)
            {
                mb.live = live;
                Call(mb, live ? "OnEnable" : "OnDisable");
            }
        }

        internal static void Refresh(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
            if (!g.activeInHierarchy) foreach (var co in coroutines) if ((object)co.owner.gameObject == g) co.done = true;
            foreach (var k in g.transform.kids.ToArray()) Refresh(k.gameObject);
        }

        internal static void DestroyTree(GameObject g)
        {
            foreach (var k in g.transform.kids.ToArray()) DestroyTree(k.gameObject);
            foreach (var c in g.comps.ToArray()) DestroyComponent(c);
            g.destroyed = true;
            g.transform.destroyed = true;
            if (g.transform.parent != null) g.transform.parent.kids.Remove(g.transform);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                CancelInvoke(mb, null);
                if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.comps.Remove(c);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // Finds a method by name, private ones included, in the class or its base classes.
        internal static MethodInfo FindMethod(Type t, string name, int args)
        {
            var key = (t, name, args);
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (var k = t; k != null && m == null; k = k.BaseType)
            {
                var all = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsGenericMethod && x.GetParameters().Length <= 1).ToList();
                m = all.FirstOrDefault(x => x.GetParameters().Length == args) ?? all.FirstOrDefault();
            }
            return methods[key] = m;
        }

        internal static object Call(object target, string name)
        {
            var m = FindMethod(target.GetType(), name, 0);
            return m == null ? null : Call(target, m, null);
        }

        internal static object Call(object target, MethodInfo m, object arg)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Catch(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---- invokes ----
        internal static void Invoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, due = Time.t + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            foreach (var e in invokes)
                if (e.target == (object)target && (method == null || e.method == method)) e.cancelled = true;
            invokes.RemoveAll(e => e.cancelled);
        }

        static void RunInvokes()
        {
            var due = invokes.Where(e => e.due <= Time.t + 1e-5).OrderBy(e => e.due).ToList();
            foreach (var e in due)
            {
                if (e.cancelled) continue;
                if (e.target.destroyed) { e.cancelled = true; continue; }
                if (e.repeat > 0) e.due += e.repeat; else e.cancelled = true;
                var m = FindMethod(e.target.GetType(), e.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                else Call(e.target, m, null);
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        // ---- coroutines ----
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner) c.done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            var snap = coroutines.Where(c => !c.done && (c.wait is WaitForEndOfFrame) == endOfFrame).ToList();
            foreach (var c in snap) if (!c.done && c.Ready()) c.Step();
            coroutines.RemoveAll(c => c.done);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal bool done;
        int frame;
        double until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal bool Ready()
        {
            if (wait is WaitForEndOfFrame) return true;
            if (Time.frameCount <= frame) return false;
            if (wait is WaitForSeconds) return Time.t + 1e-5 >= until;
            if (wait is Coroutine c) return c.done;
            if (wait is WWW w) return w.isDone;
            return true;
        }

        // Runs the routine up to its next yield; a stop during the step takes effect after it.
        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                wait = y;
                frame = Time.frameCount;
                if (y is WaitForSeconds s) until = Time.t + s.seconds;
                return;
            }
        }
    }
}
