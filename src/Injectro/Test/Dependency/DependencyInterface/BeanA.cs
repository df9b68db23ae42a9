/*
 * Bean whose post-resolve dependency is declared by an interface rather than a class, and which
 * sets a flag once its PostResolved runs.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Dependency.DependencyInterface
{
    [PostResolveDependency(typeof(IBeanB))]
    public class BeanA : MonoBehaviour, IPostResolved
    {
        public bool Postresolved { get; private set; }
        

        public void PostResolved()
        {
            Postresolved = true;
        }
    }
}
