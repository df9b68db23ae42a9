/*
 * Loads a scene whose seven beans log their post-resolve calls into the singleton CallOrder, then
 * checks the log against the post-resolve dependencies the beans declare.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration;
using UnityEngine;
using UnityEngine.TestTools;
using Assert = NUnit.Framework.Assert;
using Is = NUnit.Framework.Is;

namespace Brarorix.Injectro.Test.Dependency
{
    public class DependencyTest : BaseLoadSceneForTest
    {
        private CallOrder CallOrder;

        protected override string SceneName => "DependencyTestScene";

        [UnityTest]
        public IEnumerator PostResolvedOrder()
        {
            yield return LoadScene();
            CallOrder = context.GetBean<CallOrder>();
            // Seven distinct types means every bean from BeanA to BeanG was post-resolved at least
            // once, and the HashSet ignores repeated calls.
            Assert.That(new HashSet<System.Type>(CallOrder.Calls).Count, Is.EqualTo(7));
            // Each Greater asserts that the dependent bean appears later in the log than the bean
            // it depends on. IndexOf compares first occurrences, and a missing type would give -1.
            Assert.Greater(CallOrder.Calls.IndexOf(typeof(BeanA)), CallOrder.Calls.IndexOf(typeof(BeanB)));
            Assert.Greater(CallOrder.Calls.IndexOf(typeof(BeanA)), CallOrder.Calls.IndexOf(typeof(BeanC)));
            Assert.Greater(CallOrder.Calls.IndexOf(typeof(BeanA)), CallOrder.Calls.IndexOf(typeof(BeanD)));
            // BeanB declares BeanG directly, so BeanG must be logged first.
            Assert.Greater(CallOrder.Calls.IndexOf(typeof(BeanB)), CallOrder.Calls.IndexOf(typeof(BeanG)));
            Assert.Greater(CallOrder.Calls.IndexOf(typeof(BeanC)), CallOrder.Calls.IndexOf(typeof(BeanD)));
            Assert.Greater(CallOrder.Calls.IndexOf(typeof(BeanC)), CallOrder.Calls.IndexOf(typeof(BeanE)));
            Assert.Greater(CallOrder.Calls.IndexOf(typeof(BeanC)), CallOrder.Calls.IndexOf(typeof(BeanG)));
            Assert.Greater(CallOrder.Calls.IndexOf(typeof(BeanC)), CallOrder.Calls.IndexOf(typeof(BeanE)));
            yield return null;
        }
    }
}
