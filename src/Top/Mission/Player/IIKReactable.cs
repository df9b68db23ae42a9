/*
 * Single hook that receives an animator layer index, the same parameter Unity's OnAnimatorIK gets.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Player
{
    public interface IIKReactable
    {
        void ProcessPlayerAnimatorIK(int layerIndex);
    }
}
