/*
 * Play-mode tests for the free-fall actor. Each test sets up mocks, loads the test scene, then
 * starts the actor in SetUp and pumps ProcessUpdate and ProcessFixedUpdate once per frame for up
 * to five seconds. The mocked input manager keeps the actor's subscribed callbacks so a test can
 * feed move values straight into them. Collision callbacks are routed back into the actor through
 * the mocked player manager and dialer. The checks are which trigger volume the player reaches, or
 * that the ragdoll actor is started once.
 */
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Actor.DefaultActor.Test;
using Brarorix.Top.Mission.Actor.RagdollActor;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using NSubstitute;
using NUnit.Framework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.TestTools;
using Assert = NUnit.Framework.Assert;

namespace Brarorix.Top.Mission.Actor.FreeFallActor.Test
{
    public class FreeFallActorTest : BaseLoadSceneForTest
    {

        /// <summary>
        /// Found in SetUp; supplies the presenter, start point and trigger volumes from the loaded
        /// scene.
        /// </summary>
        private FreeFallTestStuff testStuff;
        private IFreeFallPlayerActor freeFallPlayerActor;
       

        protected override string SceneName => "FreeFallActorTestScene";

        [UnityTest]
        public IEnumerator Glide_Idle()
        {

            Mocks();
            yield return LoadScene();
            SetUp();
            testStuff.ComplexPlayerPresenter.transform.position = testStuff.StartPoint.position;

            float time = 0;
            // The loop ends after five seconds of frame time, when the actor stops, or when the
            // trigger fires; only the trigger is asserted, so a timeout or an early stop fails the
            // test.
            while (time < 5f && !freeFallPlayerActor.IsStopped() && !testStuff.ForwardTrigger.IsTriggered)
            {
                time += Time.deltaTime;
                freeFallPlayerActor.ProcessUpdate();
                freeFallPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }
            Assert.IsTrue(testStuff.ForwardTrigger.IsTriggered);
        }
        [UnityTest]
        public IEnumerator Glide_Forward()
        {

            Mocks();
            yield return LoadScene();
            SetUp();
            testStuff.ComplexPlayerPresenter.transform.position = testStuff.StartPoint.position;

            float time = 0;
            while (time < 5f && !freeFallPlayerActor.IsStopped() && !testStuff.FarForwardTrigger.IsTriggered)
            {
                // Calls the actor's own VerticalMove callback with full forward input every frame.
                inputActions[InputType.VerticalMove](1);
                time += Time.deltaTime;
                freeFallPlayerActor.ProcessUpdate();
                freeFallPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }
            Assert.IsTrue(testStuff.FarForwardTrigger.IsTriggered);
        }
        [UnityTest]
        public IEnumerator Glide_Side()
        {

            Mocks();
            yield return LoadScene();
            SetUp();
            testStuff.ComplexPlayerPresenter.transform.position = testStuff.StartPoint.position;

            float time = 0;
            while (time < 5f && !freeFallPlayerActor.IsStopped() && !testStuff.LeftTrigger.IsTriggered)
            {
                // A constant -1 on the horizontal axis is expected to carry the player into
                // LeftTrigger.
                inputActions[InputType.HorizontalMove](-1);
                time += Time.deltaTime;
                freeFallPlayerActor.ProcessUpdate();
                freeFallPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }
            Assert.IsTrue(testStuff.LeftTrigger.IsTriggered);
        }

        [UnityTest]
        public IEnumerator Glide_RagdollOnCollision()
        {
            Mocks();
            // Created before the scene loads, like the other mocks. Received(1) then requires
            // exactly one Play call, so a run that never stops within five seconds fails.
            var ragdollPlayerActor = Brarorix.Top.Common.TestHelpers.TestUtils.Mock<IRagdollPlayerActor>();
            yield return LoadScene();
            SetUp();
            testStuff.ComplexPlayerPresenter.transform.position = testStuff.StartPoint.position;

            float time = 0;
            while (time < 5f && !freeFallPlayerActor.IsStopped())
            {
                // Steers the opposite way to Glide_Side, toward something the player hits to end
                // the glide.
                inputActions[InputType.HorizontalMove](1);
                time += Time.deltaTime;
                freeFallPlayerActor.ProcessUpdate();
                freeFallPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }
            ragdollPlayerActor.Received(1).Play();
        }

        /// <summary>
        /// Must run after LoadScene. Calling Play here fills inputActions through the mocked
        /// subscription, which the loops then use.
        /// </summary>
        private void SetUp()
        {
            testStuff = Object.FindObjectOfType<FreeFallTestStuff>();
            testStuff.ComplexPlayerPresenter.Setup(0, context, testStuff.ComplexPlayerPresenter.transform.GetChild(0).gameObject, testStuff.ComplexPlayerPresenter.GetAnimator().avatar);
            freeFallPlayerActor = context.GetBean<IFreeFallPlayerActor>();
            freeFallPlayerActor.Play();
        }
        /// <summary>
        /// Filled by the input mock on each subscription, keyed by input type; Dictionary.Add
        /// throws on a repeated key, so Mocks clears it at the start of every test.
        /// </summary>
        private Dictionary<InputType,System.Action<float>> inputActions = new Dictionary<InputType, System.Action<float>>();
        private void Mocks()
        {
            inputActions.Clear();
            var inputManager = Brarorix.Top.Common.TestHelpers.TestUtils.Mock<IInputManager>();
            inputManager.When(manager => manager.SubscribeToInputEvent(Arg.Any<InputType>(), Arg.Any<System.Action<float>>(), Arg.Any<bool>()))
                .Do(info =>
                {
                    inputActions.Add((InputType)info[0], (System.Action<float>)info[1]);
                });

            var pool = Brarorix.Top.Common.TestHelpers.TestUtils.Mock<IPoolManager>();
            // Pool requests simply instantiate the given prefab at the requested position and
            // rotation.
            pool.GetFromPool(Arg.Any<GameObject>(), Arg.Any<Vector3>(), Arg.Any<Quaternion>())
               .Returns(info => Object.Instantiate((UnityEngine.Object)info[0], (Vector3)info[1], (Quaternion)info[2]));



            var playerManager = Brarorix.Top.Common.TestHelpers.TestUtils.Mock<IPlayerManager>();
            // Bit for the Default layer, which is layer 0, so the mask is 1.
            LayerMask layerMask = 1 << LayerMask.NameToLayer("Default");
            playerManager.GetGroundedLayerMask().Returns(info =>layerMask);
            playerManager.GetPlayerPresenter<ComplexPlayerPresenter>()
           .Returns(info => Object.FindObjectOfType<FreeFallTestStuff>().ComplexPlayerPresenter);
            playerManager.GetCurrentPlayerPresenter()
           .Returns(info => Object.FindObjectOfType<FreeFallTestStuff>().ComplexPlayerPresenter);
            // Reads testStuff when called rather than now, so it works once SetUp has assigned
            // testStuff.
            playerManager.GetPlayerPosition().Returns(Info => testStuff.ComplexPlayerPresenter.transform.position);
            // Forwards any CollisionEnter to the actor so collisions in the scene reach its
            // OnPlayerCollisionEnter.
            playerManager.WhenForAnyArgs(manager => manager.CollisionEnter(Arg.Any<int>(), Arg.Any<int>(), Arg.Any<Collision>())).Do(info =>
            {
                freeFallPlayerActor.OnPlayerCollisionEnter((int)info[0], (int)info[1], (Collision)info[2]);
            });

            var universalDialer = Brarorix.Top.Common.TestHelpers.TestUtils.Mock<IUniversalDialer>();
            // Collision-enter lookups for any ID return the player manager mock, whose
            // CollisionEnter forwards to the actor.
            universalDialer.Dial<ICollisionEnterManager>(Arg.Any<int>()).Returns(playerManager);

        }
    }
}
