/*
 * Drives the street intersections of a loaded Location scene on a fixed timer. After injection,
 * PostResolved subscribes Prepare to scene load events. Prepare finds the scene's intersection
 * container, groups its intersections by the sector of their position, and calls ChangeLine once
 * on each. From then on, Update waits changeLineInterval seconds between ticks. At each tick it
 * asks the sector manager for the active sectors and advances only the intersections in those
 * sectors. Intersections in inactive sectors keep their state until their sector is active at a
 * tick.
 */
using System.Collections.Generic;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Injectro.Core;
using Brarorix.Top.Global.LoadScene;
using UnityEngine;

namespace Brarorix.Top.Mission.StreetSignals
{
    [Singleton, PostResolveDependency(typeof(ILoadSceneManager))]
    public class StreetIntersectionManager : MonoBehaviour, IStreetIntersectionManager
    {
        /// <summary>
        /// Seconds of game time between ticks. With the default 35, a scene prepared at time 10
        /// ticks first after 45, then after 80.
        /// </summary>
        [SerializeField] private float changeLineInterval = 35;

        [Inject] private ILoadSceneManager loadSceneManager;
        [Inject] private ISectorManager sectorManager;
        
        private List<int> fillListForSectors = new List<int>();
        /// <summary>
        /// Maps a sector id to the intersections whose position falls in that sector; rebuilt on
        /// each Location load that finds a container.
        /// </summary>
        private Dictionary<int, List<StreetIntersection>> objectsBySectors = new Dictionary<int, List<StreetIntersection>>();
        private StreetIntersection[] managedObjects;
        
        /// <summary>
        /// False until a Location load finds a container. It goes back to false when a later
        /// Location load finds none, which stops Update's ticks.
        /// </summary>
        private bool objectsLoaded;
        
        /// <summary>
        /// Starts at the lowest float. Prepare sets the first real deadline before objectsLoaded
        /// lets any tick run.
        /// </summary>
        private float nexTime = float.MinValue;

        public void PostResolved()
        {
            loadSceneManager.AddListener<LoadSceneEvent>(Prepare,EventContextType.Scene);
        }
        
        private void Update()
        {
            // A tick needs both a passed deadline and a loaded container.
            if (nexTime < Time.time && objectsLoaded)
            {
                nexTime = Time.time + changeLineInterval;
                // Refills the reused list with the ids of the active sectors; active sectors with
                // no intersections are skipped below.
                sectorManager.GetAllActiveSectors(ref fillListForSectors);

                int count = fillListForSectors.Count;
                for (int i = 0; i < count; i++)
                {
                    int sectorId = fillListForSectors[i];
                    if (objectsBySectors.ContainsKey(sectorId))
                    {
                        List<StreetIntersection> intersections = objectsBySectors[sectorId];
                        int countIntersections = intersections.Count;
                        for (int j = 0; j < countIntersections; j++)
                        {
                            intersections[j].ChangeLine();
                        }
                    }
                }
            }
        }
        
        private bool GetObjectFromContainer()
        {
            StreetIntersectionContainer container = FindObjectOfType<StreetIntersectionContainer>();
            if (container != null)
            {
                managedObjects = container.Intersections;
                return true;
            }
                
            return false;
        }

        private void Prepare(SceneEventParametrs obj)
        {
                
            // Loads of any other scene type leave the current state untouched.
            if(obj.SceneContainer.SceneType!=SceneType.Location) return;
            objectsLoaded = GetObjectFromContainer();
                    
            if (!objectsLoaded)
            {
                return;
            }
            // Cleared only after a container is found. A load that finds none keeps the old map,
            // but objectsLoaded stops Update from using it.
            objectsBySectors.Clear();
            int objectsCount = managedObjects.Length;
            for (int i = 0; i < objectsCount; i++)
            {
                int sector = sectorManager.GetSector(managedObjects[i].transform.position);
                List<StreetIntersection> sectorList;
                if (!objectsBySectors.TryGetValue(sector, out sectorList))
                {
                    sectorList = new List<StreetIntersection>();
                    objectsBySectors.Add(sector, sectorList);
                }

                sectorList.Add(managedObjects[i]);
                // Each intersection advances once on load, so its lines get a state at once
                // instead of waiting for the first tick.
                managedObjects[i].ChangeLine();
            }

            // Restarts the timer from load time, so the first tick comes a full interval after the
            // initial ChangeLine.
            nexTime = Time.time + changeLineInterval;
            sectorManager.GetAllActiveSectors(ref fillListForSectors);

        }
    }
}
