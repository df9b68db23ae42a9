/*
 * Mutable record that the pickup manager keeps for each spawned pickup: its database entry, pooled
 * object, amount, respawn timing, collected flag and optional collect callback.
 */
using System;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.Pickups.Database;

namespace Brarorix.Top.Mission.Pickups
{
    class PickupContainer
    {
        public int id;
        public int Amount;
        public Database.PickupInfo info;
        public PickupObject PickupObjectInstance;
        public float RespawnTime;
        public float PickupTime;
        public bool IsPickuped;
        public bool DestroyIfOutVisible;
        public Action<Database.PickupInfo> OnPickupCallback;
    }
}
