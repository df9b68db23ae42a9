/*
 * Lets a manager that holds policemen report their live positions, activate one by id, and check
 * whether an id belongs to a policeman.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.RuntimeID;

namespace Brarorix.Top.Mission.Police
{
    public interface IPolicemanHolder : IBean
    {
        void GetAlivePolicemansPositions(ref List<IDPosition> positions);
        bool MakePolicemanActive(int ID);
        bool IsIDPoliceman(int ID);
    }
}
