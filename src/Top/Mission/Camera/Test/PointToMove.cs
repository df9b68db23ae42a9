/*
 * Marked Serializable, so Unity can store these fields when the struct is a field of a serialized
 * object: a wait time, a point, a speed and a sphere collider.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Test
{
    [System.Serializable]
    public struct PointToMove
    {
        public float StayOnPoint;
        public Transform Point;
        public float SpeedToNextPoint;
        public SphereCollider CheckPoint;
    }
}
