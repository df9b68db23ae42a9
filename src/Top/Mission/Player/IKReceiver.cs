using UnityEngine;

namespace Brarorix.Top.Mission.Player
{
    /// <summary>
    /// Routes the OnAnimatorIK callback to the assigned IIKReactable class
    /// </summary>
    public class IKReceiver : MonoBehaviour
    {
        private IIKReactable ikReactable;

        public void SetIKReactable(IIKReactable newIKReactable)
        {
            ikReactable = newIKReactable;
        }

        /// <summary>
        /// Unity calls this on the Animator's object for each IK layer; with no reactable set,
        /// nothing happens.
        /// </summary>
        private void OnAnimatorIK(int layerIndex)
        {
            ikReactable?.ProcessPlayerAnimatorIK(layerIndex);
        }
    }
}
