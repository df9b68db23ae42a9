// Stand-in of the Unity engine's UnityWebRequest and AssetBundle. There is no network here: a
// request ends at once with a connection error. A bundle is the file it was loaded from; it holds
// no assets or scenes that this stand-in can read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public byte[] data => null;
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public float downloadProgress => isDone ? 1f : 0f;
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            error = "Cannot connect to destination host";
            isDone = true;
            var operation = new UnityWebRequestAsyncOperation();
            operation.Complete();
            return operation;
        }

        public void Dispose() { downloadHandler?.Dispose(); }
    }
}

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> loaded = new List<AssetBundle>();

        /// <summary>Null, with an error logged, when no file is at the path.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            loaded.Add(bundle);
            return bundle;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (var bundle in loaded.ToList()) bundle.Unload(unloadAllObjects);
        }

        public T LoadAsset<T>(string name) where T : Object { return null; }
        public Object[] LoadAllAssets() { return new Object[0]; }
        public string[] GetAllScenePaths() { return new string[0]; }
        public void Unload(bool unloadAllLoadedObjects) { loaded.Remove(this); }
    }
}
