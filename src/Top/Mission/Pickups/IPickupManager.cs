/*
 * Creates pickups from a name, an amount and a pose. Both create methods return an int, and
 * RemovePickup takes an int id and returns bool.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Pickups.Database;
using Brarorix.Top.Mission.RuntimeID;
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Pickups
{
    public interface IPickupManager : IPostResolved, IBean, ICheckID
    {
        int CreatePickupNonConsumable(string pickupName, int amount, Vector3 pos, Quaternion rot, bool destroyIfOutVisibleRange = true, Action<PickupInfo> pickupCallback = null);
        /// <summary>
        /// Unlike the non-consumable variant, destroyIfOutVisibleRange has no default here, so
        /// callers must pass it. pickupCallback stays optional.
        /// </summary>
        int CreatePickupConsumable(string pickupName, int amount, Vector3 pos, Quaternion rot, float respawnTime, bool destroyIfOutVisibleRange, Action<PickupInfo> pickupCallback = null);
        bool RemovePickup(int id);
    }
}
