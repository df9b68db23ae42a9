/*
 * Defines an asset that pairs one idle clip with one walk clip under a set name. GetName returns
 * that name. PedestrianController's AnimatorHandler writes the two clips into the override slots
 * of a pedestrian's animator.
 */
using System;
using UnityEngine;
using Brarorix.Top.Common.Database;
using Object = UnityEngine.Object;

namespace Brarorix.Top.Mission.Pedestrian
{
    [Serializable]
    [CreateAssetMenu(fileName = "NewNPCInfo", menuName = "Configs/PedestrianAnimationInfo", order = 0)]
    public class PedestrianAnimationSetInfo : ScriptableObject, IInfo
    {
        /// <summary>
        /// The name is chosen through the PedestrianAnimationSet selective-string type and is what
        /// GetName reports.
        /// </summary>
        [SerializeField]
        [SelectiveString(SelectiveStringType.PedestrianAnimationSet)] 
        private string animSetName;

        [SerializeField] private AnimationClip idleClip;
        [SerializeField] private AnimationClip walkClip;
        public AnimationClip IdleClip => idleClip;
        public AnimationClip WalkClip => walkClip;

        public string GetName()
        {
            return animSetName;
        }
    }
}
