/*
 * Ignored timing test that compares 1000 create-and-return cycles through the context with 1000
 * Instantiate-and-DestroyImmediate cycles of the same object. It logs the time per operation for
 * each loop and asserts that the context is faster.
 */
using Brarorix.Injectro.Core;
using NUnit.Framework;
using System.Collections;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Injectro.Test.Integration
{
    public class PerformanceTest : BaseLoadSceneForTest
    {
        protected override string SceneName
        {
            get
            {
                return "InjectroTest";
            }
        }

        [Ignore("Performance should be increased"), UnityTest]
        public IEnumerator Compare_preformance_with_Instantiate()
        {
            yield return LoadScene();

            TestBean testBean = context.GetBean<TestBean>();

            // A warm-up creation finds the GameObject behind the prototype and the object PrefabOf
            // returns for it, which the second loop instantiates; the bean is then returned.
            var prototypeBean = context.CreatePrototype<IProtoOne>(testBean);
            var slaveObject = context.GetOwnGameObject(prototypeBean);

            var slave = context.PrefabOf(slaveObject);
            context.ReturnBean(prototypeBean);

            float timeStamp = Time.realtimeSinceStartup;
            // A float, so the division below is done in floating point; the loop's int counter is
            // compared with it as a float.
            const float steps = 1000f;

            for (int i = 0; i < steps; i++)
            {
                prototypeBean = context.CreatePrototype<IProtoOne>(testBean);
                context.ReturnBean(prototypeBean);
            }

            // Multiplying seconds by 100000 and dividing by 1000 steps gives the time per
            // operation in units of 10^-5 seconds; for example 0.5 seconds in total logs 50.000.
            const int powerDegreeOfUnits = 100 * 1000;
            float diffInjector = Time.realtimeSinceStartup - timeStamp;
            Debug.Log("Time per via Injector: " + string.Format("{0:0.000} * 10^-5", diffInjector * powerDegreeOfUnits / steps));

            timeStamp = Time.realtimeSinceStartup;
            for (int i = 0; i < steps; i++)
            {
                // DestroyImmediate removes each copy before the next one, so only one copy exists
                // at a time, as in the context loop.
                Object.DestroyImmediate(GameObject.Instantiate(slave));
            }
            float diffInstantiate = Time.realtimeSinceStartup - timeStamp;
            Debug.Log("Time per one via Instantiate: " + string.Format("{0:0.000} * 10^-5", diffInstantiate * powerDegreeOfUnits / steps));

            // Compares the total times of both loops, not the logged values.
            Assert.That(diffInjector, Is.LessThan(diffInstantiate));
            yield return null;
        }
    }
}
