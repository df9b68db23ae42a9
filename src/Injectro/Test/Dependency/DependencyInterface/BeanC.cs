/*
 * End of the interface dependency chain: it implements IBeanC and does nothing when post-resolved.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Dependency.DependencyInterface
{
    public class BeanC : MonoBehaviour, IPostResolved, IBeanC
    {
        public void PostResolved()
        {
        }
    }
}
