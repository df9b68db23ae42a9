/*
 * Holds a material, mesh and object name as search criteria.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.SemiStaticBatching
{
    public class SemiStaticBatchingSearch : MonoBehaviour
    {
        public Material SearchMaterial;
        public Mesh SearchMesh;
        public string GameObjectName;
    }
}
