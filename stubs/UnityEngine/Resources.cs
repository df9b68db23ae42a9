// Stand-in of the Unity engine: Resources. An asset comes from the resource table that the player
// stand-in (or a test) fills, built once on first load, or else from a text file under the
// Resources folder beside the program, as a TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class EngineStandIn
    {
        /// <summary>Takes an object built in code out of every scene so that it serves as a prefab:
        /// it gets no messages, and only its copies made by Instantiate come alive.</summary>
        public static GameObject MakePrefab(GameObject gameObject)
        {
            gameObject.MoveToScene(null);
            return gameObject;
        }

        /// <summary>Assets by resource path: each function builds its asset on the first load.</summary>
        public static readonly Dictionary<string, Func<Object>> ResourceTable = new Dictionary<string, Func<Object>>();
        internal static readonly Dictionary<string, Object> LoadedResources = new Dictionary<string, Object>();
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!EngineStandIn.LoadedResources.TryGetValue(path, out var asset) || asset == null)
            {
                asset = null;
                if (EngineStandIn.ResourceTable.TryGetValue(path, out var build))
                {
                    bool building = EngineStandIn.SceneBuilding;
                    EngineStandIn.SceneBuilding = true;
                    try { asset = build(); }
                    finally { EngineStandIn.SceneBuilding = building; }
                    if (asset is GameObject go) EngineStandIn.MakePrefab(go);
                }
                else
                {
                    var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
                    var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
                    if (file != null) asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                }
                if (asset != null) EngineStandIn.LoadedResources[path] = asset;
            }
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return EngineStandIn.ResourceTable.Keys.Where(k => k == path || k.StartsWith(path.TrimEnd('/') + "/"))
                .Select(k => Load(k, typeof(T))).OfType<T>().ToArray();
        }

        /// <summary>An engine built-in asset (a font, say): one placeholder object of the type per path.</summary>
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            var key = "builtin:" + typeof(T).FullName + ":" + path;
            if (!EngineStandIn.LoadedResources.TryGetValue(key, out var asset) || asset == null)
            {
                asset = (Object)ObjectCopier.NewInstance(typeof(T));
                asset.name = System.IO.Path.GetFileNameWithoutExtension(path);
                EngineStandIn.LoadedResources[key] = asset;
            }
            return (T)asset;
        }

        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] data) { this.data = data; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
        public override string ToString() => text;
    }
}
