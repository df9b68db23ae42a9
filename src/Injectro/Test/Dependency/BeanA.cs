/*
 * Test bean that records its type in the shared call log when post-resolved, and declares BeanB,
 * BeanC and BeanD as dependencies.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Dependency
{
    [PostResolveDependency(typeof(BeanB), typeof(BeanC), typeof(BeanD))]
    public class BeanA : MonoBehaviour, IPostResolved
    {
        [Inject] private CallOrder callOrder;

        public void PostResolved()
        {
            callOrder.Call(this.GetType());
        }
    }
}
