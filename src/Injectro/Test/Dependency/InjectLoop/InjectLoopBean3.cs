/*
 * Closes a three-bean inject cycle by injecting InjectLoopBean1, which reaches this bean through
 * InjectLoopBean2. PostResolved is empty.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Dependency.InjectLoop
{
    public class InjectLoopBean3 : MonoBehaviour, IPostResolved
    {
        [Inject] private InjectLoopBean1 Bean1;

        public void PostResolved()
        {
          
        }
    }
}
