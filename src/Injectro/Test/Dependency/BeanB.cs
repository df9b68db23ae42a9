/*
 * Test bean that writes its type to the shared call log when post-resolved, and declares BeanG as
 * a dependency.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Dependency
{
    [PostResolveDependency(typeof(BeanG))]
    public class BeanB : MonoBehaviour, IPostResolved
    {
        [Inject] private CallOrder callOrder;

        public void PostResolved()
        {
            callOrder.Call(this.GetType());
        }
    }
}
