using Brarorix.Injectro.Core;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.DefaultUI;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.RagdollActor
{
    /// <summary>
    /// The player as a limp body: the ragdoll model lies where it fell, and once it has lain still
    /// it stands up and hands control to the actor given to Play (the default actor unless told
    /// otherwise). A dead player stays down; a wake-up blocked by something above the body kills
    /// the player, as it does an NPC.
    /// </summary>
    [Singleton]
    public class RagdollPlayerActor : MonoBehaviour, IRagdollPlayerActor
    {
        /// <summary>
        /// Relative collision speed at or above which a hit throws a standing-up body down again.
        /// </summary>
        private const float MinVelocityToKnockDown = 10f;

        [Inject] private ICurrentActorProcessor currentActorProcessor;
        [Inject] private IPlayerManager playerManager;
        [Inject] private IDefaultPlayerActor defaultPlayerActor;
        [Inject] private IDefaultView defaultView;
        [Inject] private IVFXManager vfxManager;
        [Inject] private ISoundManager soundManager;

        private readonly SimpleDirectedVFXParameters hitVFXParams = new SimpleDirectedVFXParameters();

        private RagdollPlayerPresenter playerPresenter;
        private PlayerRagdollController ragdollController;
        private IPlayerActor actorAfterStandUp;
        private bool isStopped = true;

        /// <summary>
        /// Falls down at rest and stands up as the default actor.
        /// </summary>
        public void Play()
        {
            Play(defaultPlayerActor);
        }

        /// <summary>
        /// Swaps in the ragdoll model (the player manager kicks it with the last hit), adds the
        /// given velocity to every body, and starts the lie-still timer from now.
        /// </summary>
        public void Play(IPlayerActor actorAfterStandUp, Vector3 velocity = default(Vector3))
        {
            currentActorProcessor.ProcessNewActor(this);
            isStopped = false;
            this.actorAfterStandUp = actorAfterStandUp ?? defaultPlayerActor;

            playerPresenter = playerManager.GetPlayerPresenter<RagdollPlayerPresenter>();
            var modelHelper = playerPresenter.GetModelHelper();
            if (velocity != Vector3.zero)
            {
                for (var i = 0; i < modelHelper.Rigidbodies.Length; i++)
                {
                    modelHelper.Rigidbodies[i].velocity += velocity;
                }
            }

            ragdollController = new PlayerRagdollController(this, playerPresenter.GetAnimator(),
                playerPresenter.GetTransform(), modelHelper, playerPresenter.GetCameraTarget(),
                playerManager.GetGroundedLayerMask());
            playerPresenter.ResetCameraFollowTarget(false);
            defaultView.ChangeRightContollPanel(RightControllPanelType.Ragdoll);
        }

        public bool IsStopped()
        {
            return isStopped;
        }

        public void ProcessUpdate()
        {
            if (isStopped)
            {
                return;
            }

            ragdollController.ProcessUpdate();
        }

        public void ProcessFixedUpdate()
        {
            if (isStopped)
            {
                return;
            }

            ragdollController.ProcessFixedUpdate();
        }

        public void ProcessLateUpdate()
        {
            if (isStopped)
            {
                return;
            }

            ragdollController.ProcessLateUpdate();
        }

        /// <summary>
        /// Only a living player gets up.
        /// </summary>
        public bool IsRagdollCanWakeUp()
        {
            return playerManager.IsAlive();
        }

        /// <summary>
        /// The stand-up animation has ended: the next actor takes the player from here.
        /// </summary>
        public void RagdollEndStandUp()
        {
            if (isStopped)
            {
                return;
            }

            Stop();
            actorAfterStandUp.Play();
        }

        /// <summary>
        /// No room to stand up kills the player, like an NPC whose wake-up fails.
        /// </summary>
        public void RagdollFailWakeupAttempt()
        {
            playerManager.CallDie();
        }

        /// <summary>
        /// Nothing the player meets while lying down (vehicle triggers, shots, reloads) changes the
        /// ragdoll, so the events are let go.
        /// </summary>
        public void HandleInteractEvent(IInteractEvent interactEvent)
        {
        }

        /// <summary>
        /// A hard knock while getting up throws the body down again.
        /// </summary>
        public void OnPlayerCollisionEnter(int ownerID, int otherID, Collision collision)
        {
            if (isStopped || collision.relativeVelocity.magnitude < MinVelocityToKnockDown)
            {
                return;
            }

            ragdollController.SetStandUpState(false);
        }

        /// <summary>
        /// The camera target follows the body (between the toes), unlike the presenter root, which
        /// only moves when the body stands up.
        /// </summary>
        public Vector3 GetPositionForMap()
        {
            return playerPresenter.GetCameraTarget().position;
        }

        public Quaternion GetRotationForMap()
        {
            return playerPresenter.GetCameraTarget().rotation;
        }

        /// <summary>
        /// The body lies on the ground, so NPCs aim at the tracked point itself.
        /// </summary>
        public Vector3 GetNPCTargetOffset()
        {
            return Vector3.zero;
        }

        public bool IsCarIDPlayer(int ID)
        {
            return false;
        }

        public bool IsPlayerCarDrive()
        {
            return false;
        }

        public bool IsCanShoot()
        {
            return false;
        }

        public bool IsCanRegenStamina()
        {
            return true;
        }

        /// <summary>
        /// Moves the whole body with its root and stops it; refused while the ragdoll is not
        /// playing.
        /// </summary>
        public bool TeleportPlayer(Vector3 pos, Quaternion rot)
        {
            if (isStopped)
            {
                return false;
            }

            StopBodies();
            playerPresenter.GetTransform().SetPositionAndRotation(pos, rot);
            return true;
        }

        /// <summary>
        /// Blood and sound for bullets and melee; a melee blow also keeps a rising body down.
        /// </summary>
        public void PlayerHit(float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            switch (damageType)
            {
                case DamageType.Blunt:
                case DamageType.Slice:
                    PlayHitEffect("Hit/Melee/Body", hitPos, hitDir);
                    if (!isStopped)
                    {
                        ragdollController.SetStandUpState(false);
                    }

                    break;
                case DamageType.Bullet:
                    PlayHitEffect("Hit/Bullet/Body", hitPos, hitDir);
                    break;
            }
        }

        /// <summary>
        /// The blast throws the body down again and is shared out between its rigidbodies, as for
        /// an NPC ragdoll.
        /// </summary>
        public void PlayerExplode(Vector3 explosionDirection, DamageType damageType, float force,
            ForceMode applyForceMode)
        {
            if (isStopped)
            {
                return;
            }

            ragdollController.SetStandUpState(false);
            var rigidbodies = playerPresenter.GetModelHelper().Rigidbodies;
            if (rigidbodies.Length == 0)
            {
                return;
            }

            var forcePerBody = force / rigidbodies.Length;
            for (var i = 0; i < rigidbodies.Length; i++)
            {
                rigidbodies[i].AddForce(explosionDirection * forcePerBody, applyForceMode);
            }
        }

        /// <summary>
        /// A body that was getting up falls back; it stays down until the player is alive again.
        /// </summary>
        public void PlayerDie()
        {
            if (isStopped)
            {
                return;
            }

            ragdollController.SetStandUpState(false);
        }

        /// <summary>
        /// The revived body is brought to rest, so it can stand up at the spot the player manager
        /// moves it to.
        /// </summary>
        public void PlayerResurrect()
        {
            if (isStopped)
            {
                return;
            }

            StopBodies();
        }

        /// <summary>
        /// The ragdoll poses its bones by physics and the stand-up clip; it sets no IK goals.
        /// </summary>
        public void ProcessPlayerAnimatorIK(int layerIndex)
        {
        }

        private void Stop()
        {
            isStopped = true;
            ragdollController = null;
        }

        private void StopBodies()
        {
            var rigidbodies = playerPresenter.GetModelHelper().Rigidbodies;
            for (var i = 0; i < rigidbodies.Length; i++)
            {
                rigidbodies[i].velocity = Vector3.zero;
                rigidbodies[i].angularVelocity = Vector3.zero;
            }
        }

        private void PlayHitEffect(string sound, Vector3 hitPos, Vector3 hitDir)
        {
            hitVFXParams.Set("Hit/Blood");
            hitVFXParams.Set(hitPos, -hitDir);
            vfxManager.PlayEffect(hitVFXParams);
            soundManager.Play(sound, hitPos);
        }
    }
}
