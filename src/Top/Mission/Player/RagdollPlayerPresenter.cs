/*
 * Presenter for the ragdoll player model. It has no NavMeshAgent, returns a serialized camera
 * target and uses the model helper's first rigidbody as the body. Resetting the follow target also
 * switches the camera to its third-person "Ragdoll" mode.
 */
using Brarorix.Top.Mission.Common;
using UnityEngine;
using Brarorix.Top.Mission.Camera.Behaviour;
using UnityEngine.AI;

namespace Brarorix.Top.Mission.Player
{
    public class RagdollPlayerPresenter : BasePlayerPresenter
    {
        [SerializeField] private Transform cameraTarget = null;
        public override NavMeshAgent GetNavMeshAgent()
        {
            return null;
        }

        public override Transform GetCameraTarget()
        {
            return cameraTarget;
        }

        public override Rigidbody GetRigidbody()
        {
            // Returns the element at index 0 of the model helper's rigidbodies.
            return ModelHelper.Rigidbodies[0];
        }

        public override PlayerModelType UsedModelType()
        {
            return PlayerModelType.Ragdoll;
        }

        public override void ResetCameraFollowTarget(bool IsInterpolateCameraPosition = false)
        {
            CameraManager.SetFollowTarget(GetCameraTarget(), IsInterpolateCameraPosition);
            // The third argument is passed as false to the camera manager's SetMode.
            CameraManager.SetMode(CameraBehaviourNames.ThirdPersonCameraName, "Ragdoll", false);
        }
    }
}
