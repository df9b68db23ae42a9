/*
 * Abstract base for pickup assets. Each carries a pickup name reported by GetName, a model prefab,
 * and a sound type marked with the SoundTypes selective-string type.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Mission.Pickups.Database
{
    public abstract class PickupInfo : ScriptableObject, IInfo
    {
        [SelectiveString(SelectiveStringType.PickupName)]
        [SerializeField]
        private string pickupName;

        /// <summary>
        /// Prefab for the pickup's visible model.
        /// </summary>
        [SerializeField] private GameObject modelPrefab;
        [SelectiveString(SelectiveStringType.SoundTypes)]
        [SerializeField] private string soundType;
        
        public string GetName()
        {
            return pickupName;
        }

        public GameObject ModelPrefab => modelPrefab;
        public string SoundType => soundType;
    }
}
