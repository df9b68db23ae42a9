/*
 * Tests loss notification. After MakeBeanKnowALoss registers a watcher for a bean, returning that
 * bean, or the prototype it was created with, should call the watcher's KnowALoss with the lost
 * bean and its GameObject. Each test builds a chain of singleton master, prototype and slave,
 * registers watchers, returns beans and counts the calls on the substitute processor.
 */
using System.Collections;

using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test.Integration.KnowALoss
{
    public class KnowALossTest : BaseLoadSceneForTest
    {
        protected override string SceneName { get { return "KnowALossTestScene"; } }

        [UnityTest]
        public IEnumerator Singleton_know_for_Slave_bean_on_master_bean_return()
        {
            IKnowALossProcessor processor;
            yield return InitSceneAndMocks(out processor);

            var masterBean = context.GetBean<KnowALossBean>();
            var prototypeBean = context.CreatePrototype<PrototypeBean>(masterBean);
            var slaveBean = context.CreatePrototype<SlaveBean>(prototypeBean);

            // The GameObject is taken before ReturnBean, so the expected argument does not depend
            // on what the context does to the slave on return.
            var go = context.GetOwnGameObject(slaveBean);
            context.MakeBeanKnowALoss<KnowALossBean>(masterBean, slaveBean);

            context.ReturnBean(prototypeBean);
            // A second prototype and slave pair is created and returned but never registered;
            // Received(1) requires that this adds no further KnowALoss call.
            prototypeBean = context.CreatePrototype<PrototypeBean>(masterBean);
            context.CreatePrototype<SlaveBean>(prototypeBean);
            context.ReturnBean(prototypeBean);

            processor.Received(1).KnowALoss(go, slaveBean);

            yield return null;
        }

        [UnityTest]
        public IEnumerator Singleton_know_for_Slave_and_Master_beans_return()
        {
            IKnowALossProcessor processor;
            yield return InitSceneAndMocks(out processor);

            var masterBean = context.GetBean<KnowALossBean>();
            var prototypeBean = context.CreatePrototype<PrototypeBean>(masterBean);
            var slaveBean = context.CreatePrototype<SlaveBean>(prototypeBean);

            var goSlave = context.GetOwnGameObject(slaveBean);
            var goMaster = context.GetOwnGameObject(prototypeBean);

            context.MakeBeanKnowALoss<KnowALossBean>(masterBean, slaveBean);
            // Both the slave and its prototype are registered, so the single ReturnBean of the
            // prototype should report each loss once, each with its own GameObject.
            context.MakeBeanKnowALoss<KnowALossBean>(masterBean, prototypeBean);
            context.ReturnBean(prototypeBean);

            processor.Received(1).KnowALoss(goSlave, slaveBean);
            processor.Received(1).KnowALoss(goMaster, prototypeBean);

            yield return null;
        }

        [UnityTest]
        public IEnumerator Not_known_by_removed_prototype_bean()
        {
            IKnowALossProcessor processor;
            yield return InitSceneAndMocks(out processor);

            var masterBean = context.GetBean<KnowALossBean>();
            var prototypeBean = context.CreatePrototype<PrototypeBean>(masterBean);
            var slaveBean = context.CreatePrototype<SlaveBean>(prototypeBean);

            var knowLossProto = context.CreatePrototype<KnowALossProto>(masterBean);
            context.MakeBeanKnowALoss<KnowALossProto>(knowLossProto, slaveBean);
            // The watcher is itself a prototype and is returned before prototypeBean, so no
            // KnowALoss call at all is expected when the slave goes.
            context.ReturnBean(knowLossProto);

            context.ReturnBean(prototypeBean);

            processor.DidNotReceive().KnowALoss(Arg.Any<GameObject>(), Arg.Any<IBean>());

            yield return null;
        }
        /// <summary>
        /// Not an iterator, since it has no yield, so it may take an out parameter. The mocks are
        /// added as soon as it is called, and only the enumerator from LoadScene is left for the
        /// caller to yield.
        /// </summary>
        IEnumerator InitSceneAndMocks(out IKnowALossProcessor processor)
        {
            processor = Substitute.For<IKnowALossProcessor>();
            Mocks.Add<IKnowALossProcessor>(processor);

            // The remaining substitutes are only registered so loading has them; no test checks
            // their calls.
            Mocks.Add<IHierarchyBean>(Substitute.For<IHierarchyBean>());
            Mocks.Add<PrototypeBean2>(Substitute.For<PrototypeBean2>());
            Mocks.Add<ITestBean>(Substitute.For<ITestBean>());

            return LoadScene();
        }
    }
}
