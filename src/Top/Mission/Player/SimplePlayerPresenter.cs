/*
 * Presenter for the simple player model. It reports the Simple type and returns null for both the
 * NavMeshAgent and the rigidbody.
 */
using Brarorix.Top.Mission.Common;
using UnityEngine;
using UnityEngine.AI;

namespace Brarorix.Top.Mission.Player
{
    public class SimplePlayerPresenter : BasePlayerPresenter
    {
        public override NavMeshAgent GetNavMeshAgent()
        {
            return null;
        }

        public override Rigidbody GetRigidbody()
        {
            return null;
        }

        public override PlayerModelType UsedModelType()
        {
            return PlayerModelType.Simple;
        }
    }
}
