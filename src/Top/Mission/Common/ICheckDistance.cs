/*
 * For an object ID and a position, returns a bool and writes a distance through an out float.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.RuntimeID;
using UnityEngine;

namespace Brarorix.Top.Mission.Common
{
    public interface ICheckDistance : IBean
    {
        bool GetDistance(int id, Vector3 pos, out float distance);
    }
}
