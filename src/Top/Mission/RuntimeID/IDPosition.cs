/*
 * Pairs a runtime id with a world position, the form in which GetAlivePolicemansPositions reports
 * policemen.
 */
using UnityEngine;
namespace Brarorix.Top.Mission.RuntimeID
{
    public struct IDPosition
    {
        public int ID;
        public Vector3 pos;
    }
}
