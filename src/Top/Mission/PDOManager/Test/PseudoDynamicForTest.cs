/*
 * Applies the same impulse and already-dynamic gate as the base handler. It skips the filter and
 * dialer, takes IPDOManager from SceneContext.Instance and reports the collision with 0 as the
 * other ID.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.PDOManager;
using UnityEngine;

namespace Brarorix.Top.Mission.PDOManager.Test
{
    public class PseudoDynamicForTest : PseudoDynamicObject
    {
        private InjectroContext context;
        
        private void OnCollisionEnter(Collision other)
        {
            if (other.impulse.magnitude < StayImpulse || AlreadyDynamic) return;
            context = SceneContext.Instance;
            context.GetBean<IPDOManager>().CollisionEnter(ID, 0, other);
        }
    }
}
