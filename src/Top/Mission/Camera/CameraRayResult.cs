/*
 * Result of a camera ray cast: a hit flag, a time, the collider, the raw RaycastHit and an int ID.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera
{
    public struct CameraRayResult
    {
        public bool GotObject;
        public float Time;
        public Collider ObjectCollider;
        public RaycastHit RaycastHit;
        public int HittedId;
    }
}
