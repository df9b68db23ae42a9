/*
 * Serializable holder of eight limb target transforms, a hand, foot, knee and elbow on each side,
 * set in the inspector wherever it is a serialized field.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Player
{
    /// <summary>
    /// Container class for humanoid limb target transforms
    /// </summary>
    [Serializable]
    public class HumanoidIKFollowTargets
    {
        public Transform LeftHand;
        public Transform RightHand;
        public Transform LeftFoot;
        public Transform RightFoot;
        public Transform LeftKnee;
        public Transform RightKnee;
        public Transform LeftElbow;
        public Transform RightElbow;
    }
}
