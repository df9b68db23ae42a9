/*
 * Declares three interaction event structs and two actor contracts. Each event struct implements
 * IInteractEvent, so any of them can go to HandleInteractEvent, which takes the interface type and
 * so receives the struct boxed. IPlayerActor has separate hooks for Update, FixedUpdate and
 * LateUpdate, so whatever drives it must call each from the matching Unity phase.
 * IPlayerActorWithVehicle does not inherit IPlayerActor, so it has to be checked for separately.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Vehicle;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor
{
    public struct PlayerShootEvent : IInteractEvent
    {
        public Vector3 HitPosition;
    }

    /// <summary>
    /// The in and out events carry only an int vehicle ID.
    /// </summary>
    public struct VehicleInTriggerEvent : IInteractEvent
    {
        public int VehicleID;
    }

    public struct VehicleOutTriggerEvent : IInteractEvent
    {
        public int VehicleID;
    }

    /// <summary>
    /// Inherits PlayerHit, PlayerExplode, PlayerDie, PlayerResurrect and ProcessPlayerAnimatorIK,
    /// so every actor implements those on top of its own members.
    /// </summary>
    public interface IPlayerActor : IBean, IPlayerHittable, IIKReactable
    {
        void Play();
        bool IsStopped();
        void ProcessUpdate();
        void ProcessFixedUpdate();
        void ProcessLateUpdate();
        void HandleInteractEvent(IInteractEvent interactEvent);
        void OnPlayerCollisionEnter(int ownerID, int otherID, Collision collision);
        Vector3 GetPositionForMap();
        Quaternion GetRotationForMap();
        Vector3 GetNPCTargetOffset();
        bool IsCarIDPlayer(int ID);
        bool IsPlayerCarDrive();
        bool IsCanShoot();
        bool IsCanRegenStamina();
        /// <summary>
        /// Returns bool, so a teleport request can report that it did not happen.
        /// </summary>
        bool TeleportPlayer(Vector3 pos, Quaternion rot);
    }

    public interface IPlayerActorWithVehicle
    {
        bool IsVehicleInited();
        bool IsVehicleAlive();
        float GetVehicleHP();
        float GetVehicleMaxHP();
        void RepairVehicle(float amount);
        void SetCarRemovableInactiveSector(int idCar, bool removableInactiveSector);
    }
}
