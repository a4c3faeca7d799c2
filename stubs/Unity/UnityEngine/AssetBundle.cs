// Stand-in for Unity's asset bundles and Resources prefabs: a bundle is a JSON file { "assetName": ["ComponentType", ...] }, an asset an inactive prefab.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityHost;

namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>
    /// A bundle file is JSON naming each asset and the component types its prefab holds (types of the app's assembly,
    /// else of the engine's). LoadAsset&lt;GameObject&gt; returns that prefab: an inactive GameObject named after the
    /// asset, holding those components, its serialized fields filled as a scene's are, kept across scene loads, the
    /// same object on each load. As Unity's, a file that can't be read loads as null, and so does a file already loaded
    /// by a bundle not yet unloaded. Async loads complete in the next frame.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>(StringComparer.Ordinal);

        readonly string path;
        readonly Dictionary<string, string[]> assets;
        readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

        AssetBundle(string path, Dictionary<string, string[]> assets)
        {
            this.path = path;
            this.assets = new Dictionary<string, string[]>(assets, StringComparer.OrdinalIgnoreCase);
            name = Path.GetFileName(path);
        }

        public static AssetBundle LoadFromFile(string path)
        {
            string full;
            try { full = Path.GetFullPath(path ?? ""); }
            catch (Exception) { full = path ?? ""; }
            if (string.IsNullOrEmpty(path) || !File.Exists(full))
            {
                Debug.LogError($"Unable to open archive file: {path}");
                return null;
            }
            if (loaded.TryGetValue(full, out var other) && other)
            {
                Debug.LogError($"The AssetBundle '{path}' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            Dictionary<string, string[]> assets;
            try { assets = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(File.ReadAllText(full)); }
            catch (Exception) { assets = null; }
            if (assets == null)
            {
                Debug.LogError($"Failed to read data for the AssetBundle '{Path.GetFileName(path)}'.");
                return null;
            }
            var bundle = new AssetBundle(full, assets);
            loaded[full] = bundle;
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            int frame = Player.frameCount;
            Player.WaitFor(() => Player.frameCount > frame, () =>
            {
                try { request.assetBundle = LoadFromFile(path); }
                finally { request.Complete(); }
            });
            return request;
        }

        /// <summary>An asset by its name (any case, with or without a folder and extension); null when there is none.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            if (!this)
            {
                Debug.LogError("This AssetBundle has been unloaded.");
                return null;
            }
            string key = name == null ? null : assets.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase))
                ?? assets.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase));
            if (key == null) return null;
            if (!prefabs.TryGetValue(key, out var prefab) || !prefab)
                prefabs[key] = prefab = Prefabs.Build(Path.GetFileNameWithoutExtension(key), assets[key]);
            return Prefabs.As<T>(prefab);
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var request = new AssetBundleRequest();
            int frame = Player.frameCount;
            Player.WaitFor(() => Player.frameCount > frame, () =>
            {
                try { request.asset = LoadAsset<T>(name); }
                finally { request.Complete(); }
            });
            return request;
        }

        /// <summary>Frees the file for another load; with true, also destroys the prefabs loaded from it.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var prefab in prefabs.Values) if (prefab) DestroyImmediate(prefab);
            prefabs.Clear();
            if (loaded.TryGetValue(path, out var b) && ReferenceEquals(b, this)) loaded.Remove(path);
            destroyed = true;
        }
    }

    public static partial class Resources
    {
        /// <summary>
        /// A prefab listed in Player.ResourcePrefabs (an inactive prefab, as a bundle's), or null as for a path the
        /// project's Resources folders don't hold.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (path == null || !Player.ResourcePrefabs.TryGetValue(path, out var components)) return null;
            if (!resourcePrefabs.TryGetValue(path, out var prefab) || !prefab)
                resourcePrefabs[path] = prefab = Prefabs.Build(Path.GetFileName(path), components);
            return Prefabs.As<T>(prefab);
        }

        static readonly Dictionary<string, GameObject> resourcePrefabs = new Dictionary<string, GameObject>();
    }

    static class Prefabs
    {
        /// <summary>An inactive GameObject holding the named components, wired as a scene's, kept across scene loads.</summary>
        internal static GameObject Build(string name, IEnumerable<string> componentTypes)
        {
            GameObject prefab = null;
            Player.Build(() =>
            {
                prefab = new GameObject(name);
                prefab.SetActive(false);
                foreach (string typeName in componentTypes ?? Enumerable.Empty<string>())
                {
                    var type = Find(typeName);
                    if (type == null) Debug.LogWarning($"The prefab '{name}' names a component type '{typeName}' that doesn't exist.");
                    else prefab.AddComponent(type);
                }
            });
            Object.DontDestroyOnLoad(prefab);
            return prefab;
        }

        internal static T As<T>(GameObject prefab) where T : Object
        {
            if (prefab is T t) return t;
            if (typeof(Component).IsAssignableFrom(typeof(T))) return (T)(Object)prefab.GetComponent(typeof(T));
            return null;
        }

        /// <summary>A component type by full or short name: the app's assembly first, then the engine's.</summary>
        static Type Find(string typeName)
        {
            if (appTypes == null)
            {
                var app = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Assembly-CSharp");
                if (app != null) appTypes = Components(app);
            }
            return Match(appTypes ?? Type.EmptyTypes, typeName) ?? Match(engineTypes ??= Components(typeof(Object).Assembly), typeName);
        }

        static Type[] appTypes, engineTypes;

        static Type[] Components(System.Reflection.Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            return types.Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Transform) && t != typeof(RectTransform)).ToArray();
        }

        static Type Match(Type[] types, string typeName) =>
            types.FirstOrDefault(t => t.FullName == typeName) ?? types.FirstOrDefault(t => t.Name == typeName);
    }
}

namespace UnityHost
{
    public static partial class Player
    {
        /// <summary>The prefabs Resources.Load finds: path -> the component types the prefab holds (set by the host).</summary>
        public static readonly System.Collections.Generic.Dictionary<string, string[]> ResourcePrefabs =
            new System.Collections.Generic.Dictionary<string, string[]>();
    }
}
