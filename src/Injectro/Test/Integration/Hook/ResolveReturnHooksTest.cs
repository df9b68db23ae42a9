/*
 * Checks through an NSubstitute IHookProcessor that the hook beans in HooksTestScene forward their
 * lifecycle calls. Loading the scene should cause one PostResolved, and creating then returning a
 * HooksProto should add one more PostResolved and one PreReturned.
 */
using System.Collections;
using UnityEngine.TestTools;

using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration.Hooks;

namespace Brarorix.Injectro.Test.Integration.Hook
{
    public class ResolveReturnHooksTest : BaseLoadSceneForTest
    {
        protected override string SceneName { get { return "HooksTestScene"; } }

        [UnityTest]
        public IEnumerator PostResolved_by_singleton_bean()
        {
            var processor = Substitute.For<IHookProcessor>();
            // The substitute is registered before LoadScene, so the processor the scene's beans
            // receive is this one and its calls can be counted.
            Mocks.Add<IHookProcessor>(processor);

            yield return LoadScene();

            processor.Received(1).PostResolved();

            yield return null;
        }

        [UnityTest]
        public IEnumerator PostResolved_and_PreReturned_by_prototype_bean()
        {
            var processor = Substitute.For<IHookProcessor>();
            Mocks.Add<IHookProcessor>(processor);

            yield return LoadScene();

            var proto = context.CreatePrototype<HooksProto>((Transform)null);

            context.ReturnBean(proto);
            // The expected two is the call from the scene load plus the call from the new
            // prototype.
            processor.Received(2).PostResolved();
            processor.Received(1).PreReturned();

            yield return null;
        }
    }
}
