/*
 * Implements IDefaultPlayerActor with almost no behaviour: most members are empty or return
 * constants. Play registers it with the current-actor processor and clears isStopped. Each update
 * it asks the water manager about the world origin instead of a player position. Once the origin
 * is classed as swimming, it stops itself and starts the injected swimming actor. This is the
 * opposite handoff to SwimmingPlayerActor leaving the water.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.WaterManager;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.SwimmingActor.Test
{
    [Singleton]
    public class DefaultPlayerActorTest: MonoBehaviour, IDefaultPlayerActor
    {
        [Inject] private ICurrentActorProcessor currentActorProcessor;
        [Inject] private IWaterManager waterManager;
        [Inject] private ISwimmingPlayerActor swimmingActor;

        private bool isStopped;
        
        public void ProcessLateUpdate()
        {
            
        }

        public void HandleInteractEvent(IInteractEvent interactEvent)
        {
           
        }

        public Vector3 GetPositionForMap()
        {
            return Vector3.zero;
        }

        public Quaternion GetRotationForMap()
        {
            return Quaternion.identity;
        }

        public Vector3 GetNPCTargetOffset()
        {
            return Vector3.zero;
        }

        public bool IsStopped()
        {
            return isStopped;
        }

        public void Play()
        {
            // Registering with the processor makes this the current actor before it marks itself
            // running.
            currentActorProcessor.ProcessNewActor(this);
            isStopped = false;
        }

        public void Stop()
        {
            isStopped = true;
        }

        public void PlayerExplode(Vector3 explosionDirection, DamageType damageType, float force,
            ForceMode applyForceMode)
        {
            
        }

        public void PlayerDie()
        {
            
        }

        public void PlayerResurrect()
        {
        }

        public void PlayerHit(float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            
        }

        public void ProcessFixedUpdate()
        {
            
        }

        public void ProcessPlayerAnimatorIK(int layerIndex)
        {
        }

        public void ProcessUpdate()
        {
            // The query uses Vector3.zero, so the switch depends only on the water state at the
            // origin, not on where anything stands.
            if (waterManager.GetWaterInteractionType(Vector3.zero) == WaterInteractionType.Swiming)
            {
                // Stopping first keeps both actors from being marked running at once.
                Stop();
                swimmingActor.Play();
            }
        }

        public void OnPlayerCollisionEnter(int ownerID, int otherID, Collision collision)
        {
            
        }

        public bool IsCarIDPlayer(int ID)
        {
            return false;
        }
        /// <summary>
        /// Unlike the swimming actor, this one reports that shooting and stamina regeneration are
        /// allowed.
        /// </summary>
        public bool IsCanShoot()
        {
            return true;
        }

        public bool IsCanRegenStamina()
        {
            return true;
        }

        public bool IsPlayerCarDrive()
        {
            return false;
        }

        public bool TeleportPlayer(Vector3 pos, Quaternion rot)
        {
            // Teleport requests always report failure.
            return false;
        }
    }
}
