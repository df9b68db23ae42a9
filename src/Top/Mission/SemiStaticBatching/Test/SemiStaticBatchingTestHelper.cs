/*
 * Lists the objects expected to be batched into sector A and sector B.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.SemiStaticBatching.Test
{
    public class SemiStaticBatchingTestHelper : MonoBehaviour
    {
        public GameObject[] SectorAObjects;
        public GameObject[] SectorBObjects;
    }
}
