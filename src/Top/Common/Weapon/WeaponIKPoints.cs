/*
 * Component holding four inspector-assigned transforms for the hand, elbow and weapon pivot IK
 * points.
 */
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    public class WeaponIKPoints : MonoBehaviour
    {
        public Transform RightHandPoint;
        public Transform RightElbowPoint;
        public Transform LeftHandPoint;
        public Transform WeaponPivot;
    }
}
