/*
 * Declares the target mark calls: follow a transform, optionally with an offset, clear the target,
 * or place the mark at a fixed point.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.TargetMark
{
    public partial interface ITargetMarkManager:IBean
    {
        public void SetTaget(Transform target);
        public void SetTaget(Transform target, Vector3 shift);

        public void ClearTarget();
        public void UpdateSetTargetPoint(Vector3 point);
    }
}
