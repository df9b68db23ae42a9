/*
 * Loads a scene holding the interface-linked beans and checks that BeanA's PostResolved ran, which
 * shows that dependencies declared as interfaces were met by the beans implementing them.
 */
using System.Collections;
using NUnit.Framework;
using Brarorix.Injectro.Test.Integration;
using UnityEngine.TestTools;

namespace Brarorix.Injectro.Test.Dependency.DependencyInterface
{
    public class DependencyInterfaceTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "DependencyInterfaceTestScene";

        [UnityTest]
        public IEnumerator Dependency_interface_test()
        {
            yield return LoadScene();
            var beanA = context.GetBean<BeanA>();
            Assert.IsTrue(beanA.Postresolved);
            yield return null;
        }
    }
}
