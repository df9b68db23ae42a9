/*
 * Loads the InjectroTest scene and checks singleton resolution: lookup by class and by interface,
 * and collections of every bean implementing an interface. It also checks field injection through
 * [Inject] into single fields, arrays, collections and a private field declared in a base class.
 * Each test loads the scene itself and asserts on the beans the context returns.
 */
using System.Collections;
using System.Linq;
using NUnit.Framework;
using UnityEngine.TestTools;


namespace Brarorix.Injectro.Test.Integration
{
    public class ResolveSingletonTest : BaseLoadSceneForTest
    {
        protected override string SceneName
        {
            get { return "InjectroTest"; }
        }

        [UnityTest]
        public IEnumerator By_class()
        {
            yield return LoadScene();

            var testBean = context.GetBean<TestBean>();
            Assert.That(testBean, Is.Not.Null);
            Assert.That(testBean.DoWork(), Is.EqualTo("DoWork"));

            yield return null;
        }

        [UnityTest]
        public IEnumerator By_interface()
        {
            yield return LoadScene();

            var testBean = context.GetBean<ITestBean>();
            Assert.That(testBean, Is.Not.Null);
            Assert.That(testBean.DoWork2(), Is.EqualTo("DoWork2"));

            yield return null;
        }

        [UnityTest]
        public IEnumerator By_ICollection()
        {
            yield return LoadScene();

            // ToArray materialises the sequence so its length and elements can be checked. The
            // scene must hold exactly two ITestBeanTwo beans, and they must be different
            // instances.
            var testBeans = context.GetBeans<ITestBeanTwo>().ToArray();
            Assert.That(testBeans.Length, Is.EqualTo(2));
            Assert.That(testBeans[0].DoWorkForTwo(), Is.EqualTo("DoWorkForTwo"));
            Assert.That(testBeans[1].DoWorkForTwo(), Is.EqualTo("DoWorkForTwo"));
            Assert.That(testBeans[0], Is.Not.EqualTo(testBeans[1]));

            yield return null;
        }

        [UnityTest]
        public IEnumerator With_injects_by_class()
        {
            yield return LoadScene();

            // Only checks that a singleton with its own injections resolves and runs; the returned
            // string comes from that bean.
            var bean = context.GetBean<SingletonBeanWithInjects>();
            Assert.That(bean, Is.Not.Null);
            Assert.That(bean.DoWork(), Is.EqualTo("singletonBeanWithInjects.DoWork"));

            yield return null;
        }

        [UnityTest]
        public IEnumerator Via_Inject_Attr()
        {
            yield return LoadScene();

            var bean = context.GetBean<SingletonBeanWithInjects>();
            var testBean = bean.TestBean;
            var testBeanByInterface = bean.TestBeanByInterface;

            Assert.That(testBean, Is.Not.Null);
            Assert.That(testBean.DoWork(), Is.EqualTo("DoWork"));
            // The field injected by class and the one injected by interface must be the same
            // object, which is what makes the bean a singleton.
            Assert.That(testBean, Is.EqualTo(testBeanByInterface));

            yield return null;
        }

        [UnityTest]
        public IEnumerator By_array_via_InjectAttr()
        {
            yield return LoadScene();

            var bean = context.GetBean<SingletonBeanWithInjects>();
            var testBeanTwos = bean.TestBeanTwoArray;

            // Checking for a length above one first means the [0] and [1] accesses below fail with
            // an assertion message instead of an index error.
            Assert.That(testBeanTwos, Has.Length.GreaterThan(1));
            Assert.That(testBeanTwos[0], Is.Not.Null);
            Assert.That(testBeanTwos[1], Is.Not.Null);
            Assert.That(testBeanTwos[0].DoWorkForTwo(), Is.EqualTo("DoWorkForTwo"));
            Assert.That(testBeanTwos[1].DoWorkForTwo(), Is.EqualTo("DoWorkForTwo"));
            Assert.That(testBeanTwos[0], Is.Not.EqualTo(testBeanTwos[1]));

            yield return null;
        }

        [UnityTest]
        public IEnumerator By_ICollection_via_Inject_Attr()
        {
            yield return LoadScene();

            var bean = context.GetBean<SingletonBeanWithInjects>();
            // The same checks as the array case, for a field typed as a collection.
            var testBeanTwos = bean.TestBeanTwoCollection.ToArray();

            Assert.That(testBeanTwos, Has.Length.GreaterThan(1));
            Assert.That(testBeanTwos[0], Is.Not.Null);
            Assert.That(testBeanTwos[1], Is.Not.Null);
            Assert.That(testBeanTwos[0].DoWorkForTwo(), Is.EqualTo("DoWorkForTwo"));
            Assert.That(testBeanTwos[1].DoWorkForTwo(), Is.EqualTo("DoWorkForTwo"));
            Assert.That(testBeanTwos[0], Is.Not.EqualTo(testBeanTwos[1]));

            yield return null;
        }

        [UnityTest]
        public IEnumerator Within_private_field_in_base_class_via_inject()
        {
            yield return LoadScene();
            // The injected private field is declared in a base class, so the test only passes if
            // injection walks base types as well as the concrete type.
            var bean = context.GetBean<InkoveOrderBean>();

            Assert.That(bean, Is.Not.Null);
            Assert.That(bean.PrivateAttrBeanInject, Is.Not.Null);

            yield return null;
        }
    }
}
