/*
 * Middle link of the interface chain: it implements IBeanB and declares IBeanC as its dependency.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Dependency.DependencyInterface
{
    [PostResolveDependency(typeof(IBeanC))]
    public class BeanB : MonoBehaviour, IPostResolved, IBeanB
    {
        public void PostResolved()
        {
        }
    }
}
