// Stand-in of the vehicle physics package that the game's cars and tanks carry (VehicleParent,
// Suspension, Wheel, named in Brarorix.Top.Mission.VehicleControl as the game's files name them).
// Inert: nothing is simulated; the fields hold the values set on them.
using UnityEngine;

namespace Brarorix.Top.Mission.VehicleControl
{
    /// <summary>The root of a physics vehicle.</summary>
    public class VehicleParent : MonoBehaviour
    {
        /// <summary>How many wheels touch the ground.</summary>
        public int groundedWheels;

        /// <summary>Dot of the vehicle's up with the world's up; 1 is upright.</summary>
        public float upDot = 1f;

        private Rigidbody body;

        /// <summary>Hands the vehicle the rigidbody it drives; null unhooks it.</summary>
        public void SetupVehicle(Rigidbody rigidbody)
        {
            body = rigidbody;
        }
    }

    /// <summary>One wheel's suspension: where the wheel sits and how it travels.</summary>
    public class Suspension : MonoBehaviour
    {
        public Wheel wheel;
        public Vector3 maxCompressPoint;
        public Vector3 springDirection;
        public float suspensionDistance;
        public Vector3 upDir;
        public Vector3 forwardDir;
        public float sideAngle;
        public float casterAngle;
        public float pivotOffset;
        public float flippedSideFactor = 1f;
    }

    /// <summary>A wheel: its travel, radius and spin.</summary>
    public class Wheel : MonoBehaviour
    {
        public float travelDist;
        public float actualRadius;
        public float rawRPM;
    }
}
