using UnityEngine;

namespace Brarorix.Top.Mission.WaterManager
{
    /// <summary>
    /// Placed in a location scene: lists the objects whose renderer bounds are water volumes, and
    /// the water surfaces shown above or under the water.
    /// </summary>
    public class WaterHelper : MonoBehaviour
    {
        [SerializeField] private GameObject[] helpers = new GameObject[0];
        [SerializeField] private WaterObject[] waterObjects = new WaterObject[0];

        public GameObject[] GetHelpers()
        {
            return helpers;
        }

        public WaterObject[] GetWaterObjects()
        {
            return waterObjects;
        }
    }
}
