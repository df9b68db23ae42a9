using UnityEngine;

namespace Brarorix.Top.Mission.SemiStaticBatching
{
    /// <summary>
    /// Sits on a root object of the location scene and lists the objects to batch: the global
    /// ones together, the sector ones per sector.
    /// </summary>
    public class SemiStaticBatchingHelper : MonoBehaviour
    {
        public GameObject[] StaticGlobal = new GameObject[0];
        public GameObject[] SectorStaticObjects = new GameObject[0];
    }
}
