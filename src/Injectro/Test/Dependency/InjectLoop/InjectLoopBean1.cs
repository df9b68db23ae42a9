/*
 * Part of a three-bean inject cycle: it injects InjectLoopBean2, which leads back here through
 * InjectLoopBean3. PostResolved is empty.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Dependency.InjectLoop
{
    public class InjectLoopBean1 : MonoBehaviour, IPostResolved
    {
        [Inject] private InjectLoopBean2 Bean2;

        public void PostResolved()
        {
         
        }
    }
}
