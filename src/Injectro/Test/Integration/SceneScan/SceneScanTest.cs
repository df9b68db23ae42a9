/*
 * Loads SceneScanTest and checks that beans found on the scene are injected into each other.
 * InsideBean and OnSceneBean each receive the other and the ISaBean, all as the same instances the
 * context hands out, and both end up active and enabled. A second test expects lookup of
 * OnSceneBean2 to fail.
 */
using System.Collections;
using NUnit.Framework;
using UnityEngine.TestTools;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.SingletonAnnotation;

namespace Brarorix.Injectro.Test.Integration.SceneScan
{
    public class SceneScanTest : BaseLoadSceneForTest
    {
        protected override string SceneName
        {
            get
            {
                return "SceneScanTest";
            }
        }

        [UnityTest]
        public IEnumerator Inject_scanned_bean()
        {
            yield return LoadScene();

            // The cast reaches InsideBean's public fields and throws InvalidCastException if the
            // context returns another IInsideBean implementation.
            var insideBean = (InsideBean)context.GetBean<IInsideBean>();
            var saBean = context.GetBean<ISaBean>();
            var onSceneBean = context.GetBean<OnSceneBean>();

            Assert.That(saBean.GetBean(), Is.Not.Null);
            Assert.That(saBean.GetBean(), Is.EqualTo(insideBean));

            Assert.That(insideBean.onSceneBean, Is.Not.Null);
            Assert.That(insideBean.onSceneBean, Is.EqualTo(onSceneBean));
            Assert.That(insideBean.saBean, Is.Not.Null);
            Assert.That(insideBean.saBean, Is.EqualTo(saBean));
            Assert.True(insideBean.isActiveAndEnabled);

            Assert.That(onSceneBean.insideBean, Is.Not.Null);
            Assert.That(onSceneBean.insideBean, Is.EqualTo(insideBean));
            Assert.That(onSceneBean.saBean, Is.Not.Null);
            Assert.That(onSceneBean.saBean, Is.EqualTo(saBean));
            Assert.True(onSceneBean.isActiveAndEnabled);

            yield return null;
        }

        [UnityTest]
        public IEnumerator Try_bean_without_singleton_attribute()
        {
            yield return LoadScene();

            // The test expects lookup of OnSceneBean2 to throw NoSuchBeanException rather than
            // return null.
            Assert.Throws<NoSuchBeanException>(() => context.GetBean<OnSceneBean2>());

            yield return null;
        }
    }
}
