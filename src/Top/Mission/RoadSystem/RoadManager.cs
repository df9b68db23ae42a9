using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Mission.RoadMapMaker;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brarorix.Top.Mission.RoadSystem
{
    /// <summary>
    /// Holds the road maps of the loaded location, built from the UnityRoadPoint helpers placed in
    /// it: vehicle points make the CAR map, the others the Pedestrian map. A point's links become
    /// indexes into its own map; a link to a point of the other map is dropped.
    /// </summary>
    [Singleton]
    [PostResolveDependency(typeof(ILoadSceneManager))]
    public class RoadManager : MonoBehaviour, IRoadManager
    {
        [Inject] private ILoadSceneManager loadSceneManager;

        private readonly List<RoadPoint> pedestrianPoints = new List<RoadPoint>();
        private readonly List<RoadPoint> carPoints = new List<RoadPoint>();

        /// <summary>
        /// Builds the maps of a location that is already loaded, and rebuilds them whenever a
        /// location scene loads.
        /// </summary>
        public void PostResolved()
        {
            loadSceneManager.AddListener<LoadSceneEvent>(OnSceneLoad, EventContextType.Scene);

            if (loadSceneManager.IsAnyLocationSceneLoaded())
            {
                // The loader records the location when the load is asked for, so the scene itself
                // may still be on its way; the load event builds the maps then.
                Scene location = SceneManager.GetSceneByName(loadSceneManager.GetCurrentLocationName());
                if (location.IsValid() && location.isLoaded)
                {
                    BuildRoadMaps(location);
                }
            }
        }

        /// <summary>
        /// Throws for an index outside 0 to GetCountRoadPoints(t) - 1.
        /// </summary>
        public RoadPoint GetRoadPoint(int index, RoadMapType t)
        {
            return GetPoints(t)[index];
        }

        public int GetCountRoadPoints(RoadMapType t)
        {
            return GetPoints(t).Count;
        }

        private List<RoadPoint> GetPoints(RoadMapType t)
        {
            return t == RoadMapType.CAR ? carPoints : pedestrianPoints;
        }

        private void OnSceneLoad(SceneEventParametrs sceneEvent)
        {
            if (sceneEvent.SceneContainer != null && sceneEvent.SceneContainer.SceneType == SceneType.Location)
            {
                BuildRoadMaps(sceneEvent.Scene);
            }
        }

        /// <summary>
        /// Every UnityRoadPoint under the scene's roots, inactive ones included, in hierarchy
        /// order; that order gives the indexes.
        /// </summary>
        private void BuildRoadMaps(Scene location)
        {
            List<UnityRoadPoint> unityPedestrianPoints = new List<UnityRoadPoint>();
            List<UnityRoadPoint> unityCarPoints = new List<UnityRoadPoint>();

            foreach (GameObject root in location.GetRootGameObjects())
            {
                foreach (UnityRoadPoint point in root.GetComponentsInChildren<UnityRoadPoint>(true))
                {
                    (point.IsVehical ? unityCarPoints : unityPedestrianPoints).Add(point);
                }
            }

            FillRoadMap(unityPedestrianPoints, pedestrianPoints);
            FillRoadMap(unityCarPoints, carPoints);
        }

        private static void FillRoadMap(List<UnityRoadPoint> source, List<RoadPoint> roadMap)
        {
            roadMap.Clear();

            Dictionary<UnityRoadPoint, int> indexes = new Dictionary<UnityRoadPoint, int>(source.Count);
            for (int i = 0; i < source.Count; i++)
            {
                indexes[source[i]] = i;
            }

            for (int i = 0; i < source.Count; i++)
            {
                UnityRoadPoint unityPoint = source[i];
                unityPoint.CreateRoadPoint(out RoadPoint roadPoint);

                foreach (UnityRoadPoint linked in unityPoint.LinkedPoint)
                {
                    if (linked != null && indexes.TryGetValue(linked, out int linkedIndex)
                        && !roadPoint.LinkedPointIndexes.Contains(linkedIndex))
                    {
                        roadPoint.LinkedPointIndexes.Add(linkedIndex);
                    }
                }

                roadMap.Add(roadPoint);
            }
        }
    }
}
