/*
 * Checks that two substitutes registered under IMockedBean are injected into the beans of
 * MocksTestScene, which call DoWork by the time loading finishes.
 */
using System.Collections;

using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test.Integration.Mocking
{
    public class MocksTest : BaseLoadSceneForTest
    {
        protected override string SceneName
        {
            get
            {
                return "MocksTestScene";
            }
        }

        [UnityTest]
        public IEnumerator Inject_mocks()
        {
            var mockedBean = Substitute.For<IMockedBean>();
            var mockedBean2 = Substitute.For<IMockedBean>();

            Mocks.Add<IMockedBean>(mockedBean);
            Mocks.Add<IMockedBean>(mockedBean2);

            yield return LoadScene();

            // The counts fix how the scene's injection points are spread over the two mocks: the
            // first one registered gets two DoWork calls and the second gets one.
            mockedBean.Received(2).DoWork();
            mockedBean2.Received(1).DoWork();

            yield return null;
        }
    }
}
