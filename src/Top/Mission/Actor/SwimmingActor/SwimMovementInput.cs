/*
 * Value struct of movement input: two float axes, a sprint flag, a dive axis and a look vector.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.SwimmingActor
{
    public struct SwimMovementInput
    {
        public float ForwardInput;
        public float SideInput;
        public bool SprintInput;
        public float DiveInput;
        public Vector3 LookDirection;
    }
}
