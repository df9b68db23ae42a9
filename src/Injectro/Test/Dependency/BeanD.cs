/*
 * Test bean with no declared post-resolve dependencies that logs its type into the shared call
 * log.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Dependency
{
    public class BeanD : MonoBehaviour, IPostResolved
    {
        [Inject] private CallOrder callOrder;

        public void PostResolved()
        {
            callOrder.Call(this.GetType());
        }
    }
}
