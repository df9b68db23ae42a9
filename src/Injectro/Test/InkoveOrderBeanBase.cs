/*
 * Component that checks the callback order the container promises: its injected fields must be set
 * before PostResolved runs, and PostResolved must run before Unity calls Start. Each step records
 * an int flag, and an InjectroTestException is thrown when an earlier step is missing. PreReturned
 * sets the flag back to 0.
 */
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    [PostResolveDependency(new[] { typeof(ITestBeanTwo) })]
    public class InkoveOrderBeanBase : MonoBehaviour, IPostResolved, IBean, IPreReturned
    {
        [Inject] public ITestBeanTwo attrBeanInject;

        [Inject] private ITestBeanTwo privateAttrBeanInject;
        public ITestBeanTwo PrivateAttrBeanInject 
        {
            get
            {
                return privateAttrBeanInject;
            }
        }

        // Set to 1 by PostResolved and back to 0 by PreReturned.
        public int postResolveInvoke;
        // Set to 1 when Unity calls Start, so a test can see that Start ran.
        public int startInvoke;

        public void PostResolved()
        {
            postResolveInvoke = 1;
            // Checks only the public field; privateAttrBeanInject is still read through the
            // PrivateAttrBeanInject property.
            if (attrBeanInject == null)
            {
                throw new Utils.InjectroTestException("[Inject] value should be set already, but not. FAILED");
            }
        }

        void Start()
        {
            startInvoke = 1;
            // Start throws unless PostResolved has set the flag since the last PreReturned.
            if (postResolveInvoke != 1)
            {
                throw new Utils.InjectroTestException("PostResolved() should be called before Start(), but not. FAILED");
            }
        }

        public void PreReturned()
        {
            // Clears the post-resolve flag, so a value of 1 means PostResolved has run again since
            // the bean was last returned.
            postResolveInvoke = 0;
        }
    }
}
