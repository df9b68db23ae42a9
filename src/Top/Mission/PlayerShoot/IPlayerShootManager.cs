/*
 * Declares the player shooting contract: querying whether the player is firing, limiting aim
 * angles on two axes, toggling aim mode, and equipping or clearing vehicle slot weapons together
 * with their muzzle transforms. In BodyPartType, Body is zero and so is the default value.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.UniversalDialing.MeleeHitReceiver;
using Brarorix.Top.Mission.Vehicle.Tank.TankPlayerActor;
using UnityEngine;

namespace Brarorix.Top.Mission.PlayerShoot
{
    public enum BodyPartType
    {
        Body = 0,
        Head = 1
    }
    public interface IPlayerShootManager : IBean
    {
        bool IsShooting();
        void SetBoundAngels(float xMaxAngle, float yMaxAngle);
        void SetAimShoot(bool stat);
        /// <summary>
        /// slotNumber defaults to 0, so a caller that uses only one slot can leave it out.
        /// </summary>
        void EquipSlotWeapon(IWeapon newSlotWeapon, Transform[] muzzles, int slotNumber = 0);
        void UnequipAllVehicleSlotWeapon();
    }
}
