/*
 * Play-mode test that loads a scene and fires its scene-change callback by hand. It then moves a
 * marker body between two sectors split at z = 0 and raises the sector events itself. After each
 * step it counts PseudoDynamicObjects and Rigidbodies. Every wait goes through the shared
 * CustomTimer, so the scene needs one. Entering sector 1 is expected to give four objects and
 * leaving it none. A collision run is expected to add one Rigidbody, which is gone again after the
 * sector is left and re-entered.
 */
using Brarorix.Injectro.Test;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.LoadScene;
using NSubstitute;
using NSubstitute.Extensions;
using NUnit.Framework;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.TestTools;
using Time = UnityEngine.Time;

namespace Brarorix.Top.Mission.PDOManager.Test
{
    public class PDOManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "PDOManagerTestScene";
        private GameObject dynamicObj;
        private Action<SceneEventParametrs> changeSceneAction;

        [UnityTest]
        public IEnumerator PDOActivation()
        {
            MockForLoadSceneManager();
            yield return LoadScene(); //грузим сцену
            // The mock from MockForLoadSceneManager captured this callback, so invoking it here
            // stands in for the load scene manager announcing the change.
            changeSceneAction.Invoke(new SceneEventParametrs());

            ISectorManager sectorManager = context.GetBean<ISectorManager>();
            SectorManagerForTest sectorManagerForTest = sectorManager as SectorManagerForTest;
            dynamicObj = UnityEngine.Object.FindObjectOfType<TestDynamicObj>().gameObject;
            yield return new CustomWaitFrame(2);
            
            //проверяем что объектов в нашем секторе нету и что пассивных объектов нету тоже.
            PseudoDynamicObject[] checkList = UnityEngine.Object.FindObjectsOfType<PseudoDynamicObject>();
            
            yield return new CustomWaitFrame(2);
            Assert.That(checkList.Length, Is.EqualTo(0));

            // z = 0.1 places the body in sector 1 for the test sector manager, so RaiseEvents
            // activates sector 1 and deactivates sector 0.
            dynamicObj.transform.position = new Vector3(0, 0, 0.1f);
            yield return new CustomWaitFrame(2);
            sectorManagerForTest.RaiseEvents(); //поскольку это все идет на событийном потоке, то надо рейзить искусственно.
            yield return new CustomWaitFrame(2);
            checkList = UnityEngine.Object.FindObjectsOfType<PseudoDynamicObject>();
            Assert.That(checkList.Length, Is.EqualTo(4));
            
            
            // Vector3.back gives z = -1, so sector 0 becomes active and sector 1 is deactivated.
            dynamicObj.transform.position = Vector3.back;
            yield return new CustomWaitFrame(2);
            sectorManagerForTest.RaiseEvents();
            yield return new CustomWaitFrame(2);
            checkList = UnityEngine.Object.FindObjectsOfType<PseudoDynamicObject>();
            Assert.That(checkList.Length, Is.EqualTo(0));
            bool first = true;
            while (dynamicObj.transform.position.z <= 2)
            {
                // The velocity is set again on every physics step, so the body holds 5 units per
                // second forward until z passes 2.
                dynamicObj.GetComponent<Rigidbody>().velocity = 5 * Vector3.forward;
                // The first flag makes the events fire only once, on the first step after the body
                // has crossed into sector 1.
                if (dynamicObj.transform.position.z > 0 & first)
                {
                    sectorManagerForTest.RaiseEvents();
                    first = false;
                    yield return new CustomWaitFrame(2);
                }
                yield return new CustomWaitFixUpdate(1);
            }

            yield return new CustomWaitFrame(2);
            checkList = UnityEngine.Object.FindObjectsOfType<PseudoDynamicObject>();
            Rigidbody[] rigidbodies = UnityEngine.Object.FindObjectsOfType<Rigidbody>();
            Assert.That(checkList.Length, Is.EqualTo(4));
            // Two Rigidbodies are expected: the moving body's own and one more from the collision
            // run.
            Assert.That(rigidbodies.Length, Is.EqualTo(2));

            dynamicObj.transform.position = Vector3.back;
            yield return new CustomWaitFrame(2);
            sectorManagerForTest.RaiseEvents();
            yield return new CustomWaitFrame(2);
            checkList = UnityEngine.Object.FindObjectsOfType<PseudoDynamicObject>();
            Assert.That(checkList.Length, Is.EqualTo(0));
            
            dynamicObj.transform.position = new Vector3(0, 0, 0.1f);
            yield return new CustomWaitFrame(2);
            sectorManagerForTest.RaiseEvents();
            yield return new CustomWaitFrame(2);
            checkList = UnityEngine.Object.FindObjectsOfType<PseudoDynamicObject>();
            rigidbodies = UnityEngine.Object.FindObjectsOfType<Rigidbody>();
            Assert.That(checkList.Length, Is.EqualTo(4));
            // After the sector is left and re-entered, only the moving body's Rigidbody is
            // expected, so the extra one must not survive deactivation.
            Assert.That(rigidbodies.Length, Is.EqualTo(1));
        }

        private void MockForLoadSceneManager()
        {
            ILoadSceneManager manager = TestUtils.Mock<ILoadSceneManager>();
            // Stores the action passed as the first argument of AddListener<LoadSceneEvent>, so
            // the test can call it later.
            manager
                .When(x => x.AddListener<LoadSceneEvent>(Arg.Any<Action<SceneEventParametrs>>(), Arg.Any<EventContextType>()))
                .Do(info => changeSceneAction = info[0] as Action<SceneEventParametrs>);
        }
    }
}
