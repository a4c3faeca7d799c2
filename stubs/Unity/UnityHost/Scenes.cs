// Stand-in for the Unity player's scene loading, prefab instantiation and scene-file field wiring (not a Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityHost
{
    public static partial class Player
    {
        public static readonly List<string> SceneNames = new List<string>();
        static readonly Dictionary<string, Action> sceneBuilds = new Dictionary<string, Action>();
        public static Scene ActiveScene { get; private set; } = new Scene { name = "", buildIndex = -1 };
        static string loadingScene;
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op, int frame)> pendingLoads = new List<(string, LoadSceneMode, AsyncOperation, int)>();

        /// <summary>Adds a scene to the table; its build index is its place in the table.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!SceneNames.Contains(name)) SceneNames.Add(name);
            sceneBuilds[name] = build;
        }

        /// <summary>Creates a root (or child) object holding a component, as a scene file would.</summary>
        public static T Spawn<T>(string name = null, Transform parent = null) where T : Component => Spawn(name ?? typeof(T).Name, parent, typeof(T)).GetComponent<T>();
        public static GameObject Spawn(string name, Transform parent, params Type[] components)
        {
            GameObject g = null;
            Build(() => { g = new GameObject(name, components); if (parent != null) g.transform.SetParent(parent, false); });
            return g;
        }

        /// <summary>Builds objects with the lifecycle held back, wires their fields, then wakes them.</summary>
        public static void Build(Action build)
        {
            int before = objects.Count;
            building++;
            try { build(); }
            catch (Exception e) { Report(e); }
            finally { building--; }
            if (building == 0) Wake(objects.Skip(before).ToList());
        }

        static void Wake(IList<GameObject> made)
        {
            foreach (var g in made.ToList()) FillTree(g, 0);
            foreach (var g in made.Where(g => g != null && g.transform.parent == null || !made.Contains(g.transform.parent.gameObject)).ToList())
                if (!g.destroyed) RefreshTree(g);
        }

        internal static void LoadScene(string name, LoadSceneMode mode, AsyncOperation op)
        {
            // A load requested outside a frame happens at once, but Unity's LoadScene always
            // completes at the start of the next frame.
            if (inFrame || op != null) pendingLoads.Add((name, mode, op, frameCount));
            else DoLoad(name, mode, null);
        }

        static void LoadPending()
        {
            foreach (var l in pendingLoads.ToList())
            {
                if (l.op != null && l.frame == frameCount) continue;
                pendingLoads.Remove(l);
                DoLoad(l.name, l.mode, l.op);
            }
        }

        static void DoLoad(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in objects.Where(g => g.transform.parent == null && !persistent.Contains(g)).ToList()) DestroyNow(g);
                // Clearing the whole queue also drops delayed destroys of objects kept across
                // scenes, which Unity would still carry out.
                destroyQueue.Clear();
                ActiveScene = new Scene { name = name, buildIndex = SceneNames.IndexOf(name) };
            }
            loadingScene = name;
            if (sceneBuilds.TryGetValue(name, out var build)) Build(build);
            else Console.WriteLine($"Scene '{name}' has no build step in the scene table: loaded empty");
            Console.WriteLine($"[scene {name} loaded]");
            loadingScene = null;
            op?.Complete();
        }

        internal static AsyncOperation UnloadScene(string name)
        {
            // Objects are destroyed at once and the returned operation is already done, while
            // Unity's unload completes over later frames.
            foreach (var g in objects.Where(g => g.transform.parent == null && sceneOf.TryGetValue(g, out var s) && s == name).ToList()) DestroyNow(g);
            return AsyncOperation.Done();
        }

        /// <summary>Destroys every object and pending work, for a fresh start (tests).</summary>
        public static void Reset()
        {
            foreach (var g in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
            objects.Clear(); persistent.Clear(); sceneOf.Clear(); coroutines.Clear(); invokes.Clear();
            destroyQueue.Clear(); pendingLoads.Clear(); waits.Clear(); Exceptions.Clear(); RequestsInFlight = 0; KeysDown.Clear();
            ActiveScene = new Scene { name = "", buildIndex = -1 };
            QuitRequested = false;
            Time.timeScale = 1f;
            PlayerPrefs.Reload();
        }

        // ---- scene-file wiring ----

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))
                        yield return f;
        }

        static void FillTree(GameObject g, int depth)
        {
            foreach (var t in g.transform.Walk(true).ToList())
                foreach (var c in t.gameObject.Components.ToList()) Fill(c, depth);
        }

        /// <summary>Fills each null serialized reference field the way a scene file would hold it.</summary>
        static void Fill(Component c, int depth)
        {
            // Unity leaves an unassigned reference field null. Here the field is filled instead:
            // with a new child object named after the field, or, for a component type outside
            // Unity's assembly, with the first live instance of that type anywhere.
            if (c is Transform || depth > 3 || c.GetType().Assembly == typeof(Object).Assembly) return;
            foreach (var f in SerializedFields(c.GetType()))
            {
                var type = f.FieldType;
                if (!typeof(Object).IsAssignableFrom(type) && f.GetValue(c) == null) f.SetValue(c, Serialized(type, 1));
                if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || f.GetValue(c) as Object != null) continue;
                if (type == typeof(GameObject))
                    f.SetValue(c, Child(c, f.Name).gameObject);
                else if (typeof(Transform).IsAssignableFrom(type))
                    f.SetValue(c, Child(c, f.Name));
                else if (typeof(Component).IsAssignableFrom(type))
                {
                    var existing = type.Assembly == typeof(Object).Assembly ? null
                        : objects.Where(o => !o.destroyed).SelectMany(o => o.Components).FirstOrDefault(type.IsInstanceOfType);
                    if (existing == null)
                    {
                        var child = Child(c, f.Name);
                        existing = child.gameObject.AddComponent(type);
                        FillTree(child.gameObject, depth + 1);
                    }
                    f.SetValue(c, existing);
                }
                else if (type.GetConstructor(Type.EmptyTypes) != null)
                {
                    var asset = (Object)Activator.CreateInstance(type);
                    asset.name = f.Name;
                    f.SetValue(c, asset);
                }
            }
        }

        /// <summary>
        /// What Unity's serializer gives a field of a [Serializable] class of the app: an instance whose strings are
        /// empty, lists and arrays empty and nested serializable classes created, down to its depth limit (10); else null.
        /// </summary>
        static object Serialized(Type type, int depth)
        {
            if (depth > 10 || !type.IsClass || type.IsAbstract || typeof(Object).IsAssignableFrom(type) || type.Assembly == typeof(object).Assembly
                || !type.IsDefined(typeof(SerializableAttribute), false) || type.GetConstructor(Type.EmptyTypes) == null) return null;
            var value = Activator.CreateInstance(type);
            foreach (var f in SerializedFields(type).Where(f => f.GetValue(value) == null))
            {
                var t = f.FieldType;
                f.SetValue(value, t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
                    : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(t) : Serialized(t, depth + 1));
            }
            return value;
        }

        static Transform Child(Component c, string name)
        {
            var g = new GameObject(name);
            g.transform.SetParent(c.transform, false);
            return g.transform;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent)
        {
            if (original is GameObject g) return CloneTree(g, parent);
            if (original is Component c)
            {
                var root = CloneTree(c.gameObject, parent);
                int i = c.gameObject.Components.IndexOf(c);
                return root.Components[i];
            }
            return original.Copy();
        }

        static GameObject CloneTree(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            building++;
            GameObject root;
            try
            {
                root = CopyObject(original, map);
                if (parent != null) root.transform.SetParent(parent, false);
                foreach (var pair in map.ToList())
                    if (pair.Value is Component comp && !(comp is Transform)) Remap(comp, map);
            }
            finally { building--; }
            root.name = original.name + "(Clone)";
            if (building == 0) RefreshTree(root);
            return root;
        }

        static GameObject CopyObject(GameObject original, Dictionary<Object, Object> map)
        {
            var g = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            g.activeSelfValue = original.activeSelfValue;
            map[original] = g;
            map[original.transform] = g.transform;
            g.transform.CopyFrom(original.transform);
            foreach (var c in original.Components.Where(c => !(c is Transform)))
            {
                var copy = (Component)c.Copy();
                copy.destroyed = false;
                copy.Attach(g);
                g.Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in original.transform)
            {
                var cg = CopyObject(child.gameObject, map);
                cg.transform.parentValue = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        /// <summary>
        /// References into the copied hierarchy point at the copies; serialized lists are copied, and so is each
        /// [Serializable] object of the app's, which Unity's serializer holds by value.
        /// </summary>
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(c.GetType()))
            {
                var v = f.GetValue(c);
                if (v is Object o && o != null && map.TryGetValue(o, out var m)) f.SetValue(c, m);
                else if (v != null && !(v is Object) && v.GetType().Assembly != typeof(object).Assembly && v.GetType().IsDefined(typeof(SerializableAttribute), false))
                    f.SetValue(c, typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null));
                else if (v is IList list && f.FieldType.IsGenericType && !f.FieldType.IsArray)
                {
                    var copy = (IList)Activator.CreateInstance(f.FieldType);
                    foreach (var item in list) copy.Add(item is Object io && io != null && map.TryGetValue(io, out var mi) ? mi : item);
                    f.SetValue(c, copy);
                }
                else if (v is Array arr)
                {
                    var copy = (Array)arr.Clone();
                    for (int i = 0; i < copy.Length; i++)
                        if (copy.GetValue(i) is Object io && io != null && map.TryGetValue(io, out var mi)) copy.SetValue(mi, i);
                    f.SetValue(c, copy);
                }
            }
        }
    }
}
