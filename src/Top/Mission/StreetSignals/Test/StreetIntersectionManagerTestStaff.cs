/*
 * Scene marker holding the car colliders of two lines, read by the intersection manager test.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.StreetSignals.Test
{
    public class StreetIntersectionManagerTestStaff : MonoBehaviour
    {
        public Collider firstLineCarColliders;
        public Collider secondLineCarColliders;
    }
}
