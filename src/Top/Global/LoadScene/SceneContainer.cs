/*
 * Inspector data for one scene: its name, its type, an optional asset bundle name and its map
 * assets.
 */
using Brarorix.Top.Common.Map;
using UnityEngine;

namespace Brarorix.Top.Global.LoadScene
{
    [System.Serializable]
    public class SceneContainer
    {
        [SelectiveString("BaseSceneNames", "LocationSceneNames")]
        public string SceneName;
        public SceneType SceneType;
        /// <summary>
        /// An empty value is treated as a built-in scene that needs no download.
        /// </summary>
        public string BundleName;

        public MapTexture MapTexture;
        public GameObject MeshMapPrefab;
    }
}
