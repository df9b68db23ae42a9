/*
 * Part of a three-bean inject cycle: it injects InjectLoopBean3, which injects InjectLoopBean1 and
 * closes the loop. PostResolved is empty.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Dependency.InjectLoop
{
    public class InjectLoopBean2 : MonoBehaviour, IPostResolved
    {
        [Inject] private InjectLoopBean3 Bean3;

        public void PostResolved()
        {
         
        }
    }
}
