/*
 * Test bean that records its type in the shared call log when post-resolved, and declares BeanG
 * and BeanE as dependencies.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Dependency
{
    [PostResolveDependency(typeof(BeanG), typeof(BeanE))]
    public class BeanF : MonoBehaviour, IPostResolved
    {
        [Inject] private CallOrder callOrder;

        public void PostResolved()
        {
            callOrder.Call(this.GetType());
        }
    }
}
