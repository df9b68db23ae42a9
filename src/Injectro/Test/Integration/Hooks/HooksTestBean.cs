/*
 * Hook beans that pass PostResolved and PreReturned on to an injected IHookProcessor, so tests can
 * count the calls on a substitute. HooksProto is the same bean under a separate type, used when
 * creating a prototype.
 */
using UnityEngine;

using NUnit.Framework;
using Brarorix.Injectro.Core;


namespace Brarorix.Injectro.Test.Integration.Hooks
{
    [PostResolveDependency(typeof(IHookProcessor))]
    public class HooksBean : MonoBehaviour, IHooksBean
    {
        [Inject] IHookProcessor processor;

        public void PreReturned()
        {
            processor.PreReturned();
        }

        public void PostResolved()
        {
            processor.PostResolved();
        }
    }

    public class HooksProto : HooksBean, IHooksProto { }
}
