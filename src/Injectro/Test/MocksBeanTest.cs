/*
 * Component that uses its mocked dependencies once resolved: it declares IMockedBean as a
 * PostResolveDependency and in PostResolved calls DoWork on the single injected mock and on each
 * element of the injected array.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    [PostResolveDependency(new []{typeof(IMockedBean)})]
    public class MocksBeanTest : MonoBehaviour, IPostResolved
    {
        [Inject] private IMockedBean mockedBean;
        [Inject] private IMockedBean[] mockedBeans;

        public void PostResolved()
        {
            // Throws NullReferenceException if the single mock or the array was not injected.
            mockedBean.DoWork();
            foreach(var mockedBeantemp in mockedBeans)
            {
                mockedBeantemp.DoWork();
            }
        }
    }
}
