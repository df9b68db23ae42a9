/*
 * Holds a vehicle door's scene references and animates opening and closing through a four-state
 * machine. Open and Close only choose a state. The owner must call AnimationProcess every frame;
 * it moves a progress value toward 1 or 0 at speedOpen per second and turns the door joint about
 * its local Y axis by the eased progress times maxOpenAngle. Getters expose the seat, opening,
 * bring and damage-check positions, and the damage-check object can be switched on and off.
 */
using System;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Vehicle.Car.Helpers;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle
{
    [Serializable]
    public class VehicleDoor : VehiclePart
    {
        [SerializeField] private Transform doorJoint;
        [SerializeField] private Transform openPosition;
        [SerializeField] private Transform sitPosition;
        [SerializeField] private Transform playerBringPosition;
        [SerializeField] private Transform damageCheckSitPosition;
        [SerializeField] private float damageCheckCylinderRadius;
        [SerializeField] private float damageCheckCylinderHeight;

        /// <summary>
        /// Degrees by which the easing curve's output is scaled to give the joint's Y angle.
        /// </summary>
        [SerializeField] private float maxOpenAngle = 75f;

        /// <summary>
        /// Progress moves by this much per second, so a full open or close takes 1/speedOpen
        /// seconds, about 0.33 s at the default of 3.
        /// </summary>
        [Tooltip("1/(this value) = animation speed")]
        [SerializeField] private float speedOpen = 3f;

        [Tooltip("Animation curve for easing")]
        [SerializeField] private AnimationCurve animationEasing;

        [SerializeField] private SitPosition sitPositionEnum;
        [SerializeField] private HumanoidIKFollowTargets humanoidIKFollowTargets;

        public bool GenerateDamageCollider;

        public float SpeedOpen => speedOpen;
        public HumanoidIKFollowTargets HumanoidIKFollowTargets => humanoidIKFollowTargets;
        
        /// <summary>
        /// The two PROCESS states are the moving phases; OPEN and CLOSE pin the progress at 1 and
        /// 0.
        /// </summary>
        public enum DoorState
        {
            OPEN,
            CLOSE,
            OPENPROCESS,
            CLOSEPROCESS
        }

        private float currentAnimationProgress;
        private DoorState currentState = DoorState.CLOSE;
        
        public bool IsOpen()
        {
            return currentState == DoorState.OPEN;
        }

        /// <summary>
        /// Without animation the state jumps to OPEN, and the next AnimationProcess snaps the door
        /// fully open. With animation, a closed or closing door starts opening from its current
        /// progress, while an open or already opening door is left as it is.
        /// </summary>
        public void Open(bool withAnimation = true)
        {
            if (!withAnimation)
                currentState = DoorState.OPEN;
            else
            {
                if (currentState == DoorState.CLOSE || currentState == DoorState.CLOSEPROCESS)
                    currentState = DoorState.OPENPROCESS;
            }
        }

        /// <summary>
        /// Mirrors Open. Without animation the door snaps shut on the next AnimationProcess; with
        /// animation only an open or opening door starts closing.
        /// </summary>
        public void Close(bool withAnimation = true)
        {
            if (!withAnimation)
                currentState = DoorState.CLOSE;
            else
            {
                if (currentState == DoorState.OPEN || currentState == DoorState.OPENPROCESS)
                    currentState = DoorState.CLOSEPROCESS;
            }
        }

        public Transform GetOpenPosition()
        {
            return openPosition;
        }
        
        public Transform GetSitPosition()
        {
            return sitPosition;
        }

        public Transform GetDamageCheckSitPosition()
        {
            return this.damageCheckSitPosition;
        }

        public float GetDamageCheckCylinderRadius()
        {
            return this.damageCheckCylinderRadius;
        }
        
        public float GetDamageCheckCylinderHeight()
        {
            return this.damageCheckCylinderHeight;
        }

        public DoorState GetCurrentDoorState()
        {
            return this.currentState;
        }
        /// <summary>
        /// Sets the state without touching progress; the next AnimationProcess applies it.
        /// </summary>
        public void SetCurrentDoorState(DoorState doorState)
        {
             this.currentState = doorState;
        }

        public float GetCurrentAnimationProgress()
        {
            return this.currentAnimationProgress;
        }
        public void SetCurrentAnimationProgress(float animationProgress)
        {
             this.currentAnimationProgress = animationProgress;
        }

        public SitPosition GetSitPositionEnum()
        {
            return this.sitPositionEnum;
        }

        public Transform GetPlayerBringPosition()
        {
            return playerBringPosition;
        }

        /// <summary>
        /// Toggles the object only when its active state differs from the requested one. A missing
        /// damage-check transform is ignored.
        /// </summary>
        public void ToggleDamageCollider(bool value)
        {
            if(damageCheckSitPosition != null && damageCheckSitPosition.gameObject.activeInHierarchy != value)
            {
                damageCheckSitPosition.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// On the step where the state flips, progress can pass 1 or drop below 0; the next call in
        /// OPEN or CLOSE clamps it. Example: with speedOpen 3 and deltaTime 0.02, progress 0.98
        /// becomes 1.04, the door is rotated with 1.04, the state becomes OPEN, and the next call
        /// sets progress to 1.
        /// </summary>
        public void AnimationProcess(float deltaTime)
        {
            switch (currentState)
            {
                case DoorState.OPEN:
                    currentAnimationProgress = 1;
                    break;
                case DoorState.CLOSE:
                    currentAnimationProgress = 0;
                    break;
                case DoorState.OPENPROCESS:
                    currentAnimationProgress += speedOpen * deltaTime;
                    if (currentAnimationProgress > 1)
                        currentState = DoorState.OPEN;
                    break;
                case DoorState.CLOSEPROCESS:
                    currentAnimationProgress -= speedOpen * deltaTime;
                    if (currentAnimationProgress < 0)
                        currentState = DoorState.CLOSE;
                    break;
            }

            RotateDoor();
        }

        /// <summary>
        /// Sets the rotation outright on the joint's local Y axis, so it does not build up between
        /// calls.
        /// </summary>
        private void RotateDoor()
        {
            var angle = animationEasing.Evaluate(currentAnimationProgress) * maxOpenAngle;
            doorJoint.localRotation = Quaternion.Euler(0f, angle, 0f);
        }
    }
}
