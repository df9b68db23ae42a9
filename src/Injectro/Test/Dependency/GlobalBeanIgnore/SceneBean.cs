/*
 * Bean that declares GlobalBean as a post-resolve dependency and records in a flag that its own
 * PostResolved has run.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Dependency.GlobalBeanIgnore
{
    [PostResolveDependency(typeof(GlobalBean))]
    public class SceneBean : MonoBehaviour, IPostResolved
    {
        public bool Postresolved { get; private set; }

        public void PostResolved()
        {
            Postresolved = true;
        }
    }
}
