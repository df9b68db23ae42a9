/*
 * Test bean that records its type in the shared call log when post-resolved, and declares BeanD
 * and BeanE as dependencies.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Dependency
{
    [PostResolveDependency(typeof(BeanD), typeof(BeanE))]
    public class BeanC : MonoBehaviour, IPostResolved
    {
        [Inject] private CallOrder callOrder;

        public void PostResolved()
        {
            callOrder.Call(this.GetType());
        }
    }
}
