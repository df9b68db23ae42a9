/*
 * Value struct of humanoid input: two float axes, a look vector, and jump, aim and sprint flags.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.NPC
{
    public struct HumanoidMovementInput
    {
        public float ForwardInput;
        public float SideInput;
        public Vector3 LookDirection;
        public bool JumpInput;
        public bool AimInput;
        public bool SprintInput;
    }
}
