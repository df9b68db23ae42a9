/*
 * Callback contract that tells a manager whether an object ID belongs to a battlefield, along with
 * that battlefield's ID, center and radius.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using UnityEngine;

namespace Brarorix.Top.Mission.Battlefield
{
    public interface IBattlefieldReact : IDialableManager, IBean, ICheckID
    {
        void IDInBattlefield(int objID, int bfID, bool idIsMemberBf, Vector3 bfCenter, float bfRadius);
    }
}
