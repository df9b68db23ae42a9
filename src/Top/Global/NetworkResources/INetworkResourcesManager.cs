/*
 * Bundle download contract. The status checks can report progress through an out float and take
 * autoStartDownload, which is true when omitted. Objects are fetched by bundle and object name,
 * and scenes by bundle name.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Global.NetworkResources
{
    public interface INetworkResourcesManager : IBean
    {
        bool GetContentBundleDownloadedStatus (string bundleName, bool autoStartDownload = true);
        bool GetContentBundleDownloadedStatus (string bundleName, out float loadingProgress, bool autoStartDownload = true);
        
        bool GetSceneBundleDownloadedStatus (string sceneBundleName, bool autoStartDownload = true);
        bool GetSceneBundleDownloadedStatus (string sceneBundleName, out float loadingProgress, bool autoStartDownload = true);
        
        /// <summary>
        /// Object here means UnityEngine.Object, because System is not imported in this file.
        /// </summary>
        T GetObjectFromBundle<T>(string bundleName, string objectName) where T : Object;
        string GetSceneFromBundle(string sceneBundleName);
    }
}
