/*
 * Scene markers for static pickups: each spawner holds a pickup name, a respawn time and an
 * amount, and the helper collects them into the array the pickup manager reads.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Pickups
{
    public class PickupSpawner : MonoBehaviour
    {
        [SelectiveString("PickupName")] public string PickupName;
        [Range(1, 360)] public float RespawnTime = 30;
        public int Amount = 10;
    }

    public class PickupSpawnerHelper : MonoBehaviour
    {
        public PickupSpawner[] PickupSpawners = new PickupSpawner[0];

        public void FindPickupSpawners()
        {
            // Collects every spawner in the loaded scenes and reparents each one under the helper.
            PickupSpawners = FindObjectsOfType<PickupSpawner>();
            foreach (var spawner in PickupSpawners)
            {
                spawner.transform.SetParent(transform);
            }
        }
    }
}
