/*
 * Downloads the asset bundles named in the inspector arrays from their URLs, saves them as files
 * under persistentDataPath/Bundles, and loads objects or scenes from those files. The status
 * methods are meant to be polled. Each call reports whether a bundle is on disk or loaded and how
 * far its download has got, starts a coroutine download when asked, and rethrows a failed request
 * as DownloadErrorException. A scene bundle also needs its listed content bundles, and its
 * progress is the average over all of them. GetSceneFromBundle loads the bundles and returns a
 * scene path; when that path is loaded, the sceneLoaded handler unloads them again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Brarorix.Injectro.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Brarorix.Top.Global.NetworkResources
{
    [Serializable]
    public class ContentBundle
    {
        public string BundleName;

        public string BundleURL;

        [HideInInspector] public AssetBundle LoadedBundle;

        /// <summary>
        /// While this is non-null, a download is running or has failed. The status check reads it
        /// for progress or errors, and it is null once the file is saved.
        /// </summary>
        public UnityWebRequest WebRequest;
    }

    [Serializable]
    public class SceneBundle : ContentBundle
    {
        /// <summary>
        /// Every name listed here must match a BundleName in ContentBundles. Otherwise the status
        /// check throws, and the dictionary lookups in GetSceneFromBundle and SceneLoad fail.
        /// </summary>
        public string[] ContentBundlesNames;
    }

    public class DownloadErrorException : Exception
    {
        /// <summary>
        /// The request's error text is stored only here; the constructor passes nothing to the base
        /// Exception.
        /// </summary>
        public string DownloadErrorMessage;

        public DownloadErrorException(string message)
        {
            DownloadErrorMessage = message;
        }
    }

    [Singleton]
    public class NetworkResourcesManager : MonoBehaviour, INetworkResourcesManager, IPostResolved
    {
        public ContentBundle[] ContentBundles;

        public SceneBundle[] SceneBundles;

        private readonly Dictionary<string, ContentBundle> contentBundlesDict = new Dictionary<string, ContentBundle>();

        private readonly Dictionary<string, SceneBundle> sceneBundlesDict = new Dictionary<string, SceneBundle>();

        private string lastLoadedScene;

        private SceneBundle lastLoadedSceneBundle;

        public static void ClearDownloadedBundles()
        {
            // The directory is deleted recursively. GetBundleDirectory creates it first, so the
            // delete never meets a missing directory.
            Directory.Delete(GetBundleDirectory(), true);
        }

        public void PostResolved()
        {
            SceneManager.sceneLoaded += SceneLoad;

            for (int i = 0; i < ContentBundles.Length; i++)
            {
                var bundle = ContentBundles[i];
                // Dictionary.Add throws on a duplicate key, so names must be unique within each
                // array. Content and scene bundles use separate dictionaries, so one name may
                // appear in both.
                contentBundlesDict.Add(bundle.BundleName, bundle);
            }

            for (int i = 0; i < SceneBundles.Length; i++)
            {
                var bundle = SceneBundles[i];
                sceneBundlesDict.Add(bundle.BundleName, bundle);
            }
        }

        public bool GetContentBundleDownloadedStatus(string bundleName, bool autoStartDownload = true)
        {
            float loadProgress;
            return GetContentBundleDownloadedStatus(bundleName, out loadProgress, autoStartDownload);
        }

        public bool GetContentBundleDownloadedStatus(string bundleName, out float loadingProgress, bool autoStartDownload = true)
        {
            if (!contentBundlesDict.TryGetValue(bundleName, out var contentBundle))
            {
                throw new Exception("Bundle with name '" + bundleName + "' doesn't exist.");
            }

            return GetContentBundleDownloadingStatus(contentBundle, out loadingProgress, autoStartDownload);
        }

        public bool GetContentBundleDownloadingStatus(ContentBundle contentBundle, out float loadingProgress, bool autoStartDownload = true)
        {
            loadingProgress = 0f;

            // A bundle counts as downloaded once its file exists, even if it was never loaded into
            // memory.
            if (contentBundle.LoadedBundle != null || BundleExistOnDisk(contentBundle.BundleName))
            {
                loadingProgress = 1f;
                return true;
            }

            if (contentBundle.WebRequest != null)
            {
                // A failed request stays attached until this check runs. Here it is disposed and
                // cleared, so the next call with autoStartDownload starts a fresh download instead
                // of throwing again.
                if (contentBundle.WebRequest.error != null)
                {
                    string error = contentBundle.WebRequest.error;
                    contentBundle.WebRequest.Dispose();
                    contentBundle.WebRequest = null;
                    throw new DownloadErrorException(error);
                }

                loadingProgress = contentBundle.WebRequest.downloadProgress;
                return false;
            }

            if (autoStartDownload)
            {
                // StartCoroutine runs DownloadContentBundle up to its first yield straight away,
                // so WebRequest is already set. A second status call in the same frame therefore
                // reports progress and does not start a second download.
                StartCoroutine(DownloadContentBundle(contentBundle));
            }

            return false;
        }

        public bool GetSceneBundleDownloadedStatus(string sceneBundleName, bool autoStartDownload = true)
        {
            float loadProgress;
            return GetSceneBundleDownloadedStatus(sceneBundleName, out loadProgress, autoStartDownload);
        }

        public bool GetSceneBundleDownloadedStatus(string sceneBundleName, out float loadingProgress, bool autoStartDownload = true)
        {
            loadingProgress = 0f;

            if (!sceneBundlesDict.TryGetValue(sceneBundleName, out var sceneBundle))
            {
                throw new Exception("Scene bundle with name '" + sceneBundleName + "' doesn't exist.");
            }

            int objectsCount = 1;
            float progressValue;

            bool isLoaded = GetContentBundleDownloadingStatus(sceneBundle, out progressValue, autoStartDownload);

            // The loop checks every content bundle even after one is found missing, so all
            // downloads begin in a single call.
            for (int i = 0; i < sceneBundle.ContentBundlesNames.Length; i++)
            {
                string bundleName = sceneBundle.ContentBundlesNames[i];

                float contentLoadProgress;
                if (!GetContentBundleDownloadedStatus(bundleName, out contentLoadProgress, autoStartDownload))
                {
                    isLoaded = false;
                }

                objectsCount++;
                progressValue += contentLoadProgress;
            }

            // Example: the scene bundle is at 1.0 and two content bundles are at 0.5 and 0. The
            // progress is then (1 + 0.5 + 0) / 3 = 0.5.
            loadingProgress = progressValue / objectsCount;
            return isLoaded;
        }

        public T GetObjectFromBundle<T>(string bundleName, string objectName) where T : UnityEngine.Object
        {
            // Returns null while the bundle is not yet on disk. The status call starts its
            // download as a side effect.
            if (!GetContentBundleDownloadedStatus(bundleName))
            {
                return null;
            }

            if (!contentBundlesDict.TryGetValue(bundleName, out var contentBundle))
            {
                throw new Exception("Bundle with name '" + bundleName + "' doesn't exist.");
            }

            // Loads the file again on every call, unless the bundle is already loaded.
            bool wasLoaded = contentBundle.LoadedBundle != null;
            if (!wasLoaded)
            {
                LoadBundleFromDisk(contentBundle);
            }

            var result = contentBundle.LoadedBundle.LoadAsset<T>(objectName);
            if (!wasLoaded)
            {
                // Unload(false) frees the bundle but keeps the asset just loaded, so result is
                // still usable after this.
                contentBundle.LoadedBundle.Unload(false);
            }

            if (result == null)
            {
                throw new Exception("Bundle with name '" + bundleName + "' not contains object with name '" + objectName + "' ");
            }

            return result;
        }

        public string GetSceneFromBundle(string sceneBundleName)
        {
            if (!GetSceneBundleDownloadedStatus(sceneBundleName))
            {
                return null;
            }

            if (!sceneBundlesDict.TryGetValue(sceneBundleName, out var sceneBundle))
            {
                throw new Exception("Scene bundle with name '" + sceneBundleName + "' doesn't exist.");
            }

            // The scene bundle and its content bundles stay loaded until SceneLoad sees the
            // returned path load. The caller must load that path next.
            LoadBundleFromDisk(sceneBundle);

            for (int i = 0; i < sceneBundle.ContentBundlesNames.Length; i++)
            {
                var bundleName = sceneBundle.ContentBundlesNames[i];
                var bundle = contentBundlesDict[bundleName];

                LoadBundleFromDisk(bundle);
                bundle.LoadedBundle.LoadAllAssets();
            }

            // The scene bundle must hold at least one scene, because only the first scene path is
            // used.
            lastLoadedScene = sceneBundle.LoadedBundle.GetAllScenePaths()[0];
            lastLoadedSceneBundle = sceneBundle;

            return lastLoadedScene;
        }

        private static string GetBundleDirectory()
        {
            var directoryPath = Application.persistentDataPath + "/Bundles";

            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            // The trailing slash lets callers append a bundle name directly to form a file path.
            return directoryPath + "/";
        }

        private IEnumerator DownloadContentBundle(ContentBundle bundle)
        {
            var download = UnityWebRequest.Get(bundle.BundleURL);
            bundle.WebRequest = download;

            yield return download.SendWebRequest();

            // On error the request is left in WebRequest, so the next status check can report and
            // clear it.
            if (download.error != null)
            {
                yield break;
            }

            SaveBundleInFolder(bundle.BundleName, download.downloadHandler.data);
            bundle.WebRequest = null;
        }

        private bool BundleExistOnDisk(string bundleName)
        {
            string bundlePath = GetBundleDirectory() + bundleName;
            return File.Exists(bundlePath);
        }

        private void LoadBundleFromDisk(ContentBundle bundle)
        {
            string bundlePath = GetBundleDirectory() + bundle.BundleName;
            bundle.LoadedBundle = AssetBundle.LoadFromFile(bundlePath);
        }

        private void SaveBundleInFolder(string bundleName, byte[] bytes)
        {
            File.WriteAllBytes(GetBundleDirectory() + bundleName, bytes);
        }

        /// <summary>
        /// Runs for every scene load. It reacts only to the path last returned by
        /// GetSceneFromBundle. Content bundles unload with false, which keeps their loaded
        /// assets alive for the scene.
        /// </summary>
        private void SceneLoad(Scene scene, LoadSceneMode loadSceneMode)
        {
            if (lastLoadedScene != null)
            {
                if (scene.path == lastLoadedScene)
                {
                    lastLoadedSceneBundle.LoadedBundle.Unload(false);

                    for (int i = 0; i < lastLoadedSceneBundle.ContentBundlesNames.Length; i++)
                    {
                        var bundleName = lastLoadedSceneBundle.ContentBundlesNames[i];
                        contentBundlesDict[bundleName].LoadedBundle.Unload(false);
                    }

                    // Clearing these fields means later scene loads are ignored until
                    // GetSceneFromBundle is called again.
                    lastLoadedScene = null;
                    lastLoadedSceneBundle = null;
                }
            }
        }
    }
}
