// Stand-in for the Unity player loop (not a Unity API): frames, lifecycle calls, coroutines, Invoke, scenes and settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityHost
{
    public static partial class Player
    {
        /// <summary>
        /// Each Step advances time by this fixed amount, whereas Unity's frame time follows the
        /// real time a frame takes.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        public static float time { get; private set; }
        /// <summary>Player time scaled by Time.timeScale, which WaitForSeconds counts.</summary>
        static float scaledTime;
        public static int frameCount { get; private set; }

        // Settings, read once at start; tests may set them.
        public static string PersistentDataPath { get; set; } = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is string p && p != ""
            ? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
        public static string Hosts { get; set; } = Environment.GetEnvironmentVariable("UNITY_HOSTS") ?? "";
        public static string Language { get; set; } = Environment.GetEnvironmentVariable("UNITY_LANGUAGE") is string l && l != "" ? l : "Vietnamese";
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static bool QuitRequested { get; set; }
        /// <summary>Exceptions thrown by the app's callbacks; logged, and kept here for tests.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Web requests in flight; while any is, each frame also waits a little real time.</summary>
        public static int RequestsInFlight;
        /// <summary>Transfers still running on background threads; a frame waits (a little) for them.</summary>
        public static int TransfersRunning;

        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>();
        public static void PressKey(KeyCode key) => keysPending.Add(key);

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly HashSet<GameObject> persistent = new HashSet<GameObject>();
        static readonly Dictionary<GameObject, string> sceneOf = new Dictionary<GameObject, string>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static int building;
        static bool inFrame;

        internal static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed).ToList();

        internal static void Register(GameObject g)
        {
            objects.Add(g);
            sceneOf[g] = loadingScene ?? ActiveScene.name;
        }

        // ---- lifecycle ----

        internal static void Added(Component c) { if (building == 0) Refresh(c); }
        internal static void EnabledChanged(Behaviour b, bool value) { if (building == 0) Refresh(b); }
        internal static void ActiveChanged(GameObject g, bool before)
        {
            if (building > 0 || before == g.activeInHierarchy) return;
            RefreshTree(g);
        }

        static void RefreshTree(GameObject g)
        {
            foreach (var t in g.transform.Walk(true).ToList())
                foreach (var c in t.gameObject.Components.ToList()) Refresh(c);
        }

        /// <summary>Brings a component's Awake/OnEnable/OnDisable state in line with its object.</summary>
        static void Refresh(Component c)
        {
            if (c.destroyed || c is Transform) return;
            bool active = c.gameObject.activeInHierarchy;
            if (active && !c.awoken) { c.awoken = true; Call(c, "Awake", null); }
            bool shouldLive = active && !c.destroyed && (!(c is Behaviour b) || b.enabled);
            if (shouldLive && !c.live) { c.live = true; Call(c, "OnEnable", null); }
            else if (!shouldLive && c.live) { c.live = false; Call(c, "OnDisable", null); }
            if (!active && c is MonoBehaviour mb) StopCoroutines(mb);
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a method by name as Unity's messages do; exceptions are logged, not thrown.</summary>
        internal static object Call(object target, string name, object arg)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }

        public static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        /// <summary>Sends a message (OnApplicationQuit, OnApplicationFocus, ...) to every live component.</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (var c in AllObjects().SelectMany(g => g.Components).Where(c => c.live).ToList()) Call(c, message, arg);
        }

        // ---- frames ----

        public static void Step()
        {
            inFrame = true;
            frameCount++;
            time += FrameTime;
            scaledTime += FrameTime * Time.timeScale;
            KeysDown.Clear();
            KeysDown.UnionWith(keysPending);
            keysPending.Clear();

            var live = AllObjects().SelectMany(g => g.Components).OfType<MonoBehaviour>().Where(c => c.live).ToList();
            foreach (var c in live)
            {
                if (c.started || !c.live) continue;
                c.started = true;
                if (Call(c, "Start", null) is IEnumerator routine) StartCoroutine(c, routine);
            }
            foreach (var c in live) if (c.live && c.started) Call(c, "Update", null);
            foreach (var c in live) if (c.live && c.started) Call(c, "LateUpdate", null);
            // Coroutines resume here, after LateUpdate, while Unity resumes those waiting on null
            // or WaitForSeconds after Update and before LateUpdate.
            TickCoroutines();
            TickInvokes();
            TickWaits();
            foreach (var (obj, _) in destroyQueue.Where(d => d.at <= time).ToList())
            {
                destroyQueue.RemoveAll(d => ReferenceEquals(d.obj, obj));
                DestroyNow(obj);
            }
            inFrame = false;
            LoadPending();
            // Unity's player has no such wait. While web requests are in flight, a frame here may
            // sleep up to 200 ms of real time, stopping early once no background transfer is
            // running.
            for (var clock = System.Diagnostics.Stopwatch.StartNew(); RequestsInFlight > 0 && clock.ElapsedMilliseconds < 200;)
            {
                if (Volatile.Read(ref TransfersRunning) == 0) break;
                Thread.Sleep(1);
            }
        }

        /// <summary>Runs frames for that much player time.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0, n = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i < n; i++) Step();
        }

        /// <summary>Runs frames until the condition holds or the player time runs out; returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 30f)
        {
            for (float end = time + seconds; !condition() && time < end;) Step();
            return condition();
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.waitingFor = null;
            c.resumeAt = 0;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); c.done = true; break; }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: c.resumeAt = scaledTime + w.seconds; return;
                    case CustomYieldInstruction y: c.waitingFor = y; return;
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    case null: return;
                    default: c.waitingFor = top.Current; return;
                }
            }
            coroutines.Remove(c);
        }

        static bool Waiting(Coroutine c) => c.resumeAt > scaledTime + 1e-4f || c.waitingFor switch
        {
            Coroutine other => !other.done,
            AsyncOperation op => !op.isDone,
            CustomYieldInstruction y => y.keepWaiting,
            _ => false,
        };

        static void TickCoroutines()
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { Stop(c); continue; }
                if (!Waiting(c)) Advance(c);
            }
        }

        static void Stop(Coroutine c) { c.done = true; coroutines.Remove(c); }
        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine) { if (routine != null) Stop(routine); }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine) =>
            coroutines.Where(c => c.owner == owner && c.routine == routine).ToList().ForEach(Stop);
        internal static void StopCoroutine(MonoBehaviour owner, string method) =>
            coroutines.Where(c => c.owner == owner && c.routine.GetType().Name.Contains("<" + method + ">")).ToList().ForEach(Stop);
        internal static void StopCoroutines(MonoBehaviour owner) =>
            coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList().ForEach(Stop);

        // ---- continuations (UniTask, awaiting) ----

        static readonly List<(Func<bool> ready, Action then)> waits = new List<(Func<bool>, Action)>();

        /// <summary>Runs the action on the player loop, in the first frame in which ready() holds.</summary>
        public static void WaitFor(Func<bool> ready, Action then) => waits.Add((ready, then));

        static void TickWaits()
        {
            foreach (var w in waits.ToList())
            {
                bool ready;
                try { ready = w.ready(); } catch (Exception e) { waits.Remove(w); Report(e); continue; }
                if (!ready) continue;
                waits.Remove(w);
                try { w.then(); } catch (Exception e) { Report(e); }
            }
        }

        // ---- Invoke ----

        internal static void Invoke(MonoBehaviour owner, string method, float delay, float repeat) =>
            invokes.Add((owner, method, time + delay, repeat));
        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));

        static void TickInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (i.at > time + 1e-4f || !invokes.Remove(i)) continue;
                if (!i.owner) continue;
                if (i.repeat >= 0) invokes.Add((i.owner, i.method, i.at + Math.Max(i.repeat, FrameTime), i.repeat));
                Call(i.owner, i.method, null);
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float delay)
        {
            if (!obj) return;
            if (!inFrame && delay <= 0 && !(obj is GameObject || obj is Component)) { obj.destroyed = true; return; }
            destroyQueue.Add((obj, time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                // As Unity: the whole hierarchy is disabled before any of it is destroyed.
                foreach (var c in g.transform.Walk(true).SelectMany(t => t.gameObject.Components).Where(c => c.live).ToList()) { c.live = false; Call(c, "OnDisable", null); }
                foreach (var t in g.transform.Walk(true).Reverse().ToList())
                {
                    foreach (var c in t.gameObject.Components.ToList()) DestroyComponent(c);
                    t.gameObject.destroyed = true;
                    t.destroyed = true;
                    objects.Remove(t.gameObject);
                    persistent.Remove(t.gameObject);
                    sceneOf.Remove(t.gameObject);
                }
                g.transform.parentValue?.children.Remove(g.transform);
                g.transform.parentValue = null;
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.Components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Transform) return;
            if (c.live) { c.live = false; Call(c, "OnDisable", null); }
            if (c.awoken) Call(c, "OnDestroy", null);
            if (c is MonoBehaviour mb) { StopCoroutines(mb); CancelInvoke(mb, null); }
            c.destroyed = true;
        }

        internal static void KeepAcrossScenes(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            // The target's root is kept even when the target is not a root, whereas Unity keeps
            // only root objects, or components on them, and warns otherwise.
            if (g != null) persistent.Add(g.transform.root.gameObject);
        }
    }
}
