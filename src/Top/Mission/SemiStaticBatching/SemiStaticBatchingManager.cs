/*
 * Combines static scene geometry into batches once the first location scene finishes loading.
 * After injection, PostResolved subscribes to scene-load events, and the handler looks for a
 * SemiStaticBatchingHelper among the loaded scene's root objects before batching its two object
 * lists. Sector objects are grouped by the sector their position falls in and then by shared
 * material, and each group is combined under its own hidden volume placed at the sector center.
 * Global objects are grouped only by material and combined under volumes at the origin. The nested
 * dictionaries exist only for the duration of one batching pass.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Global.LoadScene;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brarorix.Top.Mission.SemiStaticBatching
{
    [PostResolveDependency(typeof(ILoadSceneManager), typeof(ISectorManager))]
    [Singleton]
    public class SemiStaticBatchingManager : MonoBehaviour, IPostResolved
    {
        [Inject]
        private ILoadSceneManager loadSceneManager;
        [Inject]
        private ISectorManager sectorManager;

        /// <summary>
        /// Template instantiated for every batch root; each copy is renamed, positioned, activated
        /// and hidden.
        /// </summary>
        [SerializeField]
        private GameObject volumePrefab;
        /// <summary>
        /// Set by SceneLoadedAction and read by both batching passes, which run only when it is
        /// non-null.
        /// </summary>
        private SemiStaticBatchingHelper helper;
        private Scene locationScene;

        public void PostResolved()
        {
            loadSceneManager.AddListener<LoadSceneEvent>(SceneLoadedAction, EventContextType.Scene);
        }

        private void SceneLoadedAction(SceneEventParametrs sceneEvent)
        {
            // Events for other scene types are ignored and the subscription stays active; the
            // first location scene removes it, so batching happens at most once per manager even
            // if no helper is found.
            if (sceneEvent.SceneContainer.SceneType == SceneType.Location)
            {
                loadSceneManager.RemoveListener<LoadSceneEvent>(SceneLoadedAction, EventContextType.Scene);

                helper = FindHelper(sceneEvent);
                if (helper != null)
                {
                    ApplyStaticBatching();
                    return;
                }

                Debug.LogWarning("No helper found.");
                return;
            }
        }

        /// <summary>
        /// Only root objects are checked, and the first one carrying the component wins; a helper
        /// on a child object is not found.
        /// </summary>
        private SemiStaticBatchingHelper FindHelper(SceneEventParametrs sceneEvent)
        {
            foreach (var obj in sceneEvent.Scene.GetRootGameObjects())
            {
                var helper = obj.GetComponent<SemiStaticBatchingHelper>();
                if (helper != null)
                {
                    return helper;
                }
            }
            return null;
        }

        /// <summary>
        /// Sector batching runs before global batching, and each pass creates its own volumes.
        /// </summary>
        private void ApplyStaticBatching()
        {
            BatchingBySector();

            GlobalBatching();
        }

        private void GlobalBatching()
        {
            // Groups the global objects by shared material so each material gets one combined
            // batch; for example, five objects using two materials yield two volumes.
            IDictionary<Material, List<GameObject>> gameObjectsByMaterial = new Dictionary<Material, List<GameObject>>();
            foreach (var item in helper.StaticGlobal)
            {
                // Destroyed or unassigned entries are reported and skipped instead of stopping the
                // pass.
                if (item == null)
                {
                    Debug.LogError("Missing object in SemiStaticBatchingHelper. Something has been deleted, please update the list.");
                    continue;
                }

                var itemMat = item.GetComponent<MeshRenderer>().sharedMaterial;
                var gameObjectsForMat = GenerateGameObjectsForMaterial(itemMat, ref gameObjectsByMaterial);

                gameObjectsForMat.Add(item);
            }
            foreach (var item in gameObjectsByMaterial)
            {
                // Global volumes sit at the world origin, are named after the material, and are
                // hidden from the hierarchy and not saved with the scene.
                var volume = Instantiate(volumePrefab);
                volume.name = "GlobalStaticVolume_" + item.Key.name;
                volume.transform.position = Vector3.zero;
                volume.SetActive(true);
                volume.hideFlags = HideFlags.HideAndDontSave;

                // Unity's StaticBatchingUtility merges the listed objects' meshes into one static
                // batch rooted at the volume.
                StaticBatchingUtility.Combine(item.Value.ToArray(), volume);
            }
        }

        private void BatchingBySector()
        {
            // Both maps are keyed first by sector index and then by material, and they are filled
            // together, so every sector/material pair that has a volume also has its object list.
            IDictionary<int, IDictionary<Material, List<GameObject>>> gameObjectsBySectorByMat = new Dictionary<int, IDictionary<Material, List<GameObject>>>();
            IDictionary<int, IDictionary<Material, GameObject>> volumeBySectorByMat = new Dictionary<int, IDictionary<Material, GameObject>>();

            for (int i = 0; i < helper.SectorStaticObjects.Length; i++)
            {
                var currentGameObject = helper.SectorStaticObjects[i];

                if (currentGameObject == null)
                {
                    continue;
                }

                // The sector is chosen from the object's world position at the moment batching
                // runs.
                var currentSector = sectorManager.GetSector(currentGameObject.transform.position);

                AddGameObjectToMapSector(currentSector, currentGameObject, ref volumeBySectorByMat, ref gameObjectsBySectorByMat);
            }
            foreach (var item in volumeBySectorByMat)
            {
                var sector = item.Key;
                var volumeByMat = item.Value;
                // This indexer lookup cannot miss because AddGameObjectToMapSector adds to both
                // maps for the same sector and material.
                var gameObjectsByMat = gameObjectsBySectorByMat[sector];
                foreach (var itemMat in volumeByMat)
                {
                    var material = itemMat.Key;
                    var volume = itemMat.Value;

                    StaticBatchingUtility.Combine(gameObjectsByMat[material].ToArray(), volume);
                }
            }
        }

        /// <summary>
        /// Objects without a MeshRenderer are skipped before any map entry or volume is created.
        /// For example, three objects with material M, two in sector 3 and one in sector 5, produce
        /// volumes named "Volume_3_" and "Volume_5_" followed by M's name, holding two objects and
        /// one object.
        /// </summary>
        private void AddGameObjectToMapSector(int sector, GameObject workinGameObject, ref IDictionary<int, IDictionary<Material, GameObject>> volumeBySectorByMat, ref IDictionary<int, IDictionary<Material, List<GameObject>>> gameObjectsBySectorByMat)
        {
            var meshRenderer = workinGameObject.GetComponent<MeshRenderer>();
            if (meshRenderer == null)
            {
                return;
            }

            var sharedMaterial = meshRenderer.sharedMaterial;

            var gameObjectsByMat = GenerateGameObjectsByMaterialForSector(sector, ref gameObjectsBySectorByMat);

            var gameObjectsForMat = GenerateGameObjectsForMaterial(sharedMaterial, ref gameObjectsByMat);

            gameObjectsForMat.Add(workinGameObject);

            GenerateVolumeForSectorForMaterial(sector, sharedMaterial, ref volumeBySectorByMat);
        }

        /// <summary>
        /// Returns the list for the material, creating and storing an empty one on first use;
        /// returns null when the map itself is null.
        /// </summary>
        private List<GameObject> GenerateGameObjectsForMaterial(Material sharedMaterial, ref IDictionary<Material, List<GameObject>> gameObjByMat)
        {
            List<GameObject> gameObjectsForMat = null;
            if (gameObjByMat != null)
            {
                if (!gameObjByMat.TryGetValue(sharedMaterial, out gameObjectsForMat))
                {
                    gameObjectsForMat = new List<GameObject>();
                    gameObjByMat.Add(sharedMaterial, gameObjectsForMat);
                }
            }

            return gameObjectsForMat;
        }

        /// <summary>
        /// Same get-or-create pattern one level up: fetches or adds the material map for the
        /// sector, or returns null when the outer map is null.
        /// </summary>
        private IDictionary<Material, List<GameObject>> GenerateGameObjectsByMaterialForSector(int sector, ref IDictionary<int, IDictionary<Material, List<GameObject>>> gameObjectsBySectorByMat)
        {
            IDictionary<Material, List<GameObject>> gameObjectsByMat = null;
            if (gameObjectsBySectorByMat != null)
            {
                if (!gameObjectsBySectorByMat.TryGetValue(sector, out gameObjectsByMat))
                {
                    gameObjectsByMat = new Dictionary<Material, List<GameObject>>();
                    gameObjectsBySectorByMat.Add(sector, gameObjectsByMat);
                }
            }

            return gameObjectsByMat;
        }

        /// <summary>
        /// Ensures the sector has a material-to-volume map, then asks for the volume at the sector
        /// center; the center is queried on every call, even when the volume already exists.
        /// </summary>
        private void GenerateVolumeForSectorForMaterial(int sector, Material sharedMaterial, ref IDictionary<int, IDictionary<Material, GameObject>> volumeBySectorByMat)
        {
            if (!volumeBySectorByMat.TryGetValue(sector, out var volumeByMat))
            {
                volumeByMat = new Dictionary<Material, GameObject>();
                volumeBySectorByMat.Add(sector, volumeByMat);
            }

            var volumePosition = sectorManager.GetSectorCenter(sector);
            GenerateVolume("Volume_" + sector + "_", sharedMaterial, volumePosition, ref volumeByMat);
        }

        /// <summary>
        /// Creates the volume only the first time a material appears in this map, and later calls
        /// return the existing instance, so there is one batch root per sector and material.
        /// </summary>
        private GameObject GenerateVolume(string volumeName, Material sharedMaterial, Vector3 volumePosition, ref IDictionary<Material, GameObject> volumeByMat)
        {
            if (!volumeByMat.TryGetValue(sharedMaterial, out var volume))
            {
                volume = Instantiate(volumePrefab);
                volume.name = volumeName + sharedMaterial.name;
                volume.transform.position = volumePosition;
                volume.SetActive(true);
                volume.hideFlags = HideFlags.HideAndDontSave;

                volumeByMat.Add(sharedMaterial, volume);
            }

            return volume;
        }
    }
}
