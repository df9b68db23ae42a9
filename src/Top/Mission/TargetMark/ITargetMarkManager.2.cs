using UnityEngine;
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.TargetMark
{
    /// <summary>
    /// With a shift, the marker is offset from the target transform.
    /// </summary>
    public interface ITargetMarkManager : IBean
    {
        void SetTaget(Transform target, Vector3 shift);
        void SetTaget(Transform target);
        void UpdateSetTargetPoint(Vector3 point);
        void ClearTarget();
    }
}
