using UnityEngine;
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.TargetMark
{
    /// <summary>
    /// With a shift, the marker is offset from the target transform.
    /// </summary>
    public partial interface ITargetMarkManager : IBean
    {
    }
}
