/*
 * A two-sector ISectorManager for tests: sector 1 holds z > 0 and sector 0 holds everything else.
 * The active sector follows the TestDynamicObj in the scene. Sector events go out only when
 * RaiseEvents is called. The event controller is created in PostResolved, so listener calls and
 * RaiseEvents must come after it. Every member the test does not use throws NotSupportedException.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Global.LoadScene;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.PDOManager.Test
{
    [Singleton, PostResolveDependency(typeof(ILoadSceneManager))]
    public class SectorManagerForTest : MonoBehaviour, ISectorManager, IPostResolved
    {
        [Inject] private ILoadSceneManager loadSceneManager;
        private EventController<SectorEvent, SectorEventParametrs> eventController;

        public void PostResolved()
        {
            eventController = new EventController<SectorEvent, SectorEventParametrs>(loadSceneManager, true);
        }

        public bool IsInActiveSector(Vector3 pos)
        {
            throw new NotSupportedException();
        }

        public int GetSector(Vector3 pos)
        {
            // A position at exactly z = 0 counts as sector 0.
            if (pos.z > 0) return 1;
            return 0;
        }

        public int GetSectorCount()
        {
            throw new NotSupportedException();
        }

        public void GetAroundSectors(int centerSector, ref List<int> listForFill)
        {
            throw new NotSupportedException();
        }
        
        public void GetAllActiveSectors(ref List<int> listForFill)
        {
            // Assigns a new list to the ref argument instead of filling the caller's list, so the
            // list first passed in is left unchanged. A TestDynamicObj must be in the scene.
            if (FindObjectOfType<TestDynamicObj>().gameObject.transform.position.z > 0)
            {
                listForFill = new List<int>{1};
                return;
            } 
            listForFill = new List<int>{0};
        }
        
        public Vector3 GetDynamicWorldCenter()
        {
            throw new NotSupportedException();
        }

        public float DistanceBetweenSectors(int sector1, int sector2)
        {
            throw new NotSupportedException();
        }

        public Vector3 GetSectorCenter(int sectorId)
        {
            throw new NotSupportedException();
        }

        public void AddListener<TA>(Action<SectorEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TA : SectorEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }

        public void RemoveListener<TR>(Action<SectorEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TR : SectorEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }

        public void RaiseEvents()
        {
            List<int> activeSectors = new List<int>();
            GetAllActiveSectors(ref activeSectors);
            // Only one sector is ever active, so the other one is deactivated: active {1} gives
            // deactivate {0}, and active {0} gives deactivate {1}.
            List<int> sectorsForDeactivate = !activeSectors.Contains(0)  ? new List<int>{0}: new List<int>{1};
            // Activation is raised before deactivation, so listeners see the new sector before the
            // old one is dropped.
            eventController.RaiseEvent<SectorActivateEvent>(new SectorEventParametrs {ReadOnlySectors = activeSectors});
            eventController.RaiseEvent<SectorDeactivateEvent>(new SectorEventParametrs {ReadOnlySectors = sectorsForDeactivate});
        }
    }
}
