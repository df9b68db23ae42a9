/*
 * Contract for the current player actor. It receives each new IPlayerActor and interaction events,
 * and supplies the map position, rotation and an NPC target offset. It answers questions about
 * vehicles, car ids, shooting and stamina, and is the event controller for PlayerActorChangeEvent.
 * It also takes collisions by owner and other int ids, and teleports with a bool result.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Vehicle;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor
{
    public interface ICurrentActorProcessor : IBean, IPlayerHittable, IIKReactable,
                                              IEventController<PlayerActorChangeEvent, PlayerActorEventParametrs>
    {
        void ProcessNewActor(IPlayerActor actor);
        void HandleInteractEvent(IInteractEvent interactEvent);

        Vector3 GetPositionForMap();
        Quaternion GetRotationForMap();
        Vector3 GetNPCTargetOffset();

        bool IsCarIDPlayer(int ID);
        bool IsCurrentActorHasVehicle(out IPlayerActorWithVehicle playerActorWithVehicle);
        bool IsPlayerCarDrive();

        bool CurrentActorCanShoot();

        bool CurrentActorCanRegenStamina();
        
        void PlayerEnterInCollision(int ownerID, int otherID, Collision collision);
        
        bool TeleportPlayer(Vector3 pos, Quaternion rot);

    }
}
