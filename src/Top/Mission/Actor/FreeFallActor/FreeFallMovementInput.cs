/*
 * Plain value struct that groups two float input axes with a look direction vector.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.FreeFallActor
{
    public struct FreeFallMovementInput
    {
        public float ForwardInput;
        public float SideInput;
        public Vector3 LookDirection;
    }
}
