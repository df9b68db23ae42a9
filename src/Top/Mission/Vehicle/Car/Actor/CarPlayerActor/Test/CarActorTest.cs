/*
 * Play-mode integration tests for the player car actor. Each test mocks the pool, camera, actor
 * processor, input and player managers, loads the scene, then finds the scene's CarActorTestStaff
 * and spawns a car presenter at the start trigger. Play starts the actor, and the mocked processor
 * hands it to the staff object, whose Update and FixedUpdate drive it. Captured input callbacks
 * then steer the car until a target trigger fires. Every test registers its mocks before LoadScene
 * and calls StaffSetup after it, since StaffSetup looks up scene objects.
 */
namespace Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor.Test {
    using System;
    using System.Collections;
    using Brarorix.Top.Common.Pool;
    using Brarorix.Top.Common.TestHelpers;
    using Injectro.Test.Integration;
    using Mission.Actor;
    using Mission.Camera;
    using Mission.Common;
    using Mission.Player;
    using Mission.WaterManager;
    using NSubstitute;
    using NUnit.Framework;
    using RuntimeID;
    using UnityEngine;
    using UnityEngine.TestTools;
    using Brarorix.Top.Common.Input;
    using Player;

    public class CarActorTest : BaseLoadSceneForTest {
        /// <summary>
        /// The scene must contain a CarActorTestStaff, or StaffSetup fails its assert.
        /// </summary>
        protected override string SceneName => "CarActorTestScene";
        
        private Vector3 p = Vector3.zero;
        private Quaternion r = Quaternion.identity;

        private CarActorTestStaff testStaff;

        private CarStatus status = new CarStatus();

        /// <summary>
        /// These callbacks are captured by the input mock when the actor subscribes, and calling
        /// them injects axis values. They stay null until a subscription happens.
        /// </summary>
        private Action<float> MoveHorizontalAction;
        private Action<float> MoveVerticalAction;
        private IPoolManager pool;
        private ICameraManager cameraManager;
        private ICurrentActorProcessor actorProcessor;
        private IInputManager inputManager;
        private CarStatus carStatus;
        private IComplexCarPresenter carPresenter;
        
        private IWaterManager waterManager;
        /// <summary>
        /// The water mock returns this value on every query, and the test changes it between
        /// ProcessUpdate calls.
        /// </summary>
        private WaterInteractionType curWaterInteractionType;
        private IPlayerManager playerManager;
        
        [UnityTest]
        public IEnumerator CarActor_Play_Processing() {
            MockManagers();
            yield return LoadScene();
            StaffSetup();
            var actor = context.GetBean<ICarPlayerActor>();
            actor.Play(carStatus, carPresenter);
            
            // Passes only if Play hands the actor to the processor exactly once; the mock also
            // forwards it to the staff for per-frame updates.
            actorProcessor.Received(1).ProcessNewActor(actor);
        }

        [UnityTest]
        public IEnumerator CarActor_CreatePresenter() {
            MockManagers();
            yield return LoadScene();
            StaffSetup();
            
            var actor = context.GetBean<ICarPlayerActor>();
            actor.Play(carStatus, carPresenter);
            
            // StaffSetup already makes one such call on the same bean, and it counts toward this
            // exact total.
            pool.Received(1).GetFromPool(testStaff.carComplexPresenterPrefab);
            // Gives the spawned car frames to touch the start trigger before the check.
            yield return new WaitForSeconds(1);
            Assert.That(testStaff.startPoint.TriggerChecked, Is.EqualTo(true));
        }

        [UnityTest]
        public IEnumerator CarActor_Camera_Set_FollowTarget() {
            MockManagers();
            yield return LoadScene();
            StaffSetup();
            
            var actor = context.GetBean<ICarPlayerActor>();
            actor.Play(carStatus, carPresenter);
            
            yield return new WaitForSeconds(1);
            // The camera mock copies the transform it receives into the staff camera's
            // TargetLookAt, so this checks that the car's root object was passed.
            var carTransform = UnityEngine.Object.FindObjectOfType<ComplexCarPresenter>().GetRootGameObject().transform;
            Assert.That(testStaff.cameraManager.TargetLookAt, Is.EqualTo(carTransform));
        }

        [UnityTest]
        public IEnumerator CarActor_Move_Forward() {
            MockManagers();
            yield return LoadScene();
            StaffSetup();

            var actor = context.GetBean<ICarPlayerActor>();
            actor.Play(carStatus, carPresenter);

            yield return new WaitForSeconds(1);
            Assert.That(testStaff.startPoint.TriggerChecked, Is.EqualTo(true));

            // No assertion ends this loop: the test passes once the car reaches the trigger and
            // keeps looping otherwise.
            while (!testStaff.endForwardPoint.TriggerChecked) {
                // Full forward input every frame; the staff's Update and FixedUpdate turn it into
                // motion.
                MoveVerticalAction(1);
                yield return null;
            }
        }

        [UnityTest]
        public IEnumerator CarActor_Move_BackWard() {
            MockManagers();
            yield return LoadScene();
            StaffSetup();

            var actor = context.GetBean<ICarPlayerActor>();
            actor.Play(carStatus, carPresenter);

            yield return new WaitForSeconds(1);
            Assert.That(testStaff.startPoint.TriggerChecked, Is.EqualTo(true));
            
            while (!testStaff.endBackWardPoint.TriggerChecked) {
                // -1 on the vertical axis drives backward.
                MoveVerticalAction(-1);
                yield return null;
            }
        }

        [UnityTest]
        public IEnumerator CarActor_Move_Forward_Right() {
            MockManagers();
            yield return LoadScene();
            StaffSetup();

            var actor = context.GetBean<ICarPlayerActor>();
            actor.Play(carStatus, carPresenter);
            
            yield return new WaitForSeconds(1);
            Assert.That(testStaff.startPoint.TriggerChecked, Is.EqualTo(true));

            while (!testStaff.endRightPoint.TriggerChecked) {
                MoveVerticalAction(1);
                // Full forward with full right steering, until the right trigger fires.
                MoveHorizontalAction(1);
                yield return null;
            }
        }

        [UnityTest]
        public IEnumerator CarActor_Move_Forward_Left() {
            MockManagers();
            yield return LoadScene();
            StaffSetup();

            var actor = context.GetBean<ICarPlayerActor>();
            actor.Play(carStatus, carPresenter);
            
            yield return new WaitForSeconds(1);
            Assert.That(testStaff.startPoint.TriggerChecked, Is.EqualTo(true));

            while (!testStaff.endLeftdPoint.TriggerChecked) {
                MoveVerticalAction(1);
                // -1 on the horizontal axis steers left.
                MoveHorizontalAction(-1);
                yield return null;
            }
        }

        [UnityTest]
        public IEnumerator CarActor_Water_Damage() {
            MockManagers();
            // Only this test mocks the water manager.
            MockWaterManager();
            yield return LoadScene();
            StaffSetup();

            // Dry first: an update with None must not hit the player.
            curWaterInteractionType = WaterInteractionType.None;
            var actor = context.GetBean<ICarPlayerActor>();
            actor.Play(carStatus, carPresenter);
            // No frame passes between these direct calls, so only they see each water value.
            actor.ProcessUpdate();
            playerManager.DidNotReceive().Hit(Arg.Any<int>(), Arg.Any<int>(), Arg.Any<float>(), Arg.Any<UniversalDialing.HitReceiver.DamageType>(), Arg.Any<Vector3>(),
                                              Arg.Any<Vector3>());

            // Underwater must cause at least one player Hit; Received() with no count accepts any
            // number.
            curWaterInteractionType = WaterInteractionType.Underwater;
            actor.ProcessUpdate();
            playerManager.Received().Hit(Arg.Any<int>(), Arg.Any<int>(), Arg.Any<float>(), Arg.Any<UniversalDialing.HitReceiver.DamageType>(), Arg.Any<Vector3>(),
                                              Arg.Any<Vector3>());
        }

        [UnityTest]
        public IEnumerator CarActor_BrakeHighlights_TurnOn() {
            MockManagers();
            yield return LoadScene();
            StaffSetup();
            var actor = context.GetBean<ICarPlayerActor>();
            actor.Play(carStatus, carPresenter);
            // Realtime waits keep the timing independent of Time.timeScale.
            yield return new WaitForSecondsRealtime(2);
            Assert.That(testStaff.startPoint.TriggerChecked, Is.EqualTo(true));
            MoveVerticalAction(1);
            yield return new WaitForSecondsRealtime(2);
            // Reverse input while the car still moves forward is the braking case checked here.
            MoveVerticalAction(-1);
            //ждем чтобы успели окончательно остановиться
            yield return null;
            yield return null;
            yield return null;
            //чтобы не проскочило проверку
            bool IsBackLightActive = UnityEngine.Object.FindObjectOfType<ComplexCarPresenter>().IsBackLightActive();
            yield return new WaitForSecondsRealtime(1);
            Assert.AreEqual(IsBackLightActive, true);
        }
        #region mockSetup

        /// <summary>
        /// The camera's follow call is recorded on the real staff CameraDefault so a test can read
        /// it, and the start point transform is returned. The lambda reads testStaff only when
        /// called, after StaffSetup has set it.
        /// </summary>
        private void MockCameraManager() {
            TestUtils.Mock<ICameraManager>().SetFollowTarget(Arg.Any<Transform>())
                .Returns(info => {
                    testStaff.cameraManager.TargetLookAt = info[0] as Transform;
                    return testStaff.startPoint.transform; 
                });
        }
        
        /// <summary>
        /// Subscriptions are matched by input type, and the second argument (the callback) is
        /// stored; other input types are ignored.
        /// </summary>
        private void MockInputManager() {
            var manager = TestUtils.Mock<IInputManager>();
            
            manager.When(x => x.SubscribeToInputEvent(InputType.HorizontalMove, Arg.Any<Action<float>>(), Arg.Any<bool>()))
                .Do(info => MoveHorizontalAction = (Action<float>) info[1]);
            
            manager.When(x => x.SubscribeToInputEvent(InputType.VerticalMove, Arg.Any<Action<float>>(), Arg.Any<bool>()))
                .Do(info => MoveVerticalAction = (Action<float>) info[1]);
        }
        
        
        /// <summary>
        /// A pool without reuse. GetFromPool instantiates a fresh active copy and calls Init on
        /// each IInitable in it. ReturnToPool deactivates and detaches the object, calls DeInit,
        /// destroys it and returns true.
        /// </summary>
        private void MockPoolManager () {
            var manager = TestUtils.Mock<IPoolManager>();
            manager.GetFromPool(Arg.Any<GameObject>())
                .Returns(info => {
                    var obj = UnityEngine.Object.Instantiate(info[0] as GameObject);
                    obj.SetActive(true);
                    foreach (var initable in obj.GetComponentsInChildren<IInitable>()) {
                        initable.Init();
                    }

                    return obj;
                });
            
            manager.ReturnToPool(Arg.Any<GameObject>())
                .Returns(info => {
                    var obj = info[0] as GameObject;
                    
                    obj.SetActive(false);
                    obj.transform.SetParent(null);
                    
                    foreach (var initable in obj.GetComponentsInChildren<IInitable>()) {
                        initable.DeInit();
                    }
                    
                    UnityEngine.Object.Destroy(obj);
                    return true;
                });
        }

        /// <summary>
        /// Runs after the scene loads. It finds the staff, builds a 50-health status from its
        /// CarInfo, caches the beans, then places a presenter at the start trigger's pose with the
        /// info's mass.
        /// </summary>
        private void StaffSetup() {
            testStaff = UnityEngine.Object.FindObjectOfType<CarActorTestStaff>();
            // Fails the test when the scene holds no CarActorTestStaff.
            Assert.AreNotEqual(testStaff, null);

            carStatus = new CarStatus {
                CurrentHealth = 50,
                Info = testStaff.carInfo,
                VehicleID = 0,
            };

            pool = context.GetBean<IPoolManager>();
            
            cameraManager = context.GetBean<ICameraManager>();
            
            actorProcessor = context.GetBean<ICurrentActorProcessor>();
            
            inputManager = context.GetBean<IInputManager>();

            // The presenter comes from the pool bean, which under the mock is a new initialised
            // instance.
            carPresenter = pool.GetFromPool(testStaff.carComplexPresenterPrefab).GetComponent<IComplexCarPresenter>();
            carPresenter.SetPosition(testStaff.startPoint.transform.position);
            carPresenter.SetRotation(testStaff.startPoint.transform.rotation);
            carPresenter.GetRigidBody().mass = testStaff.carInfo.Mass;

            // The palette is not set in the initializer above, so it keeps whatever CarStatus
            // gives by default.
            carPresenter.Setup(context, testStaff.carInfo.Model, carStatus.CurrentVehiclePalette, carStatus.VehicleID);
        }

        private void MockManagers() {
            MockPoolManager();
            MockCameraManager();
            MockActorProcessor();
            MockInputManager();
            MockPlayerManager();
        }

        private void MockWaterManager() {
            waterManager = TestUtils.Mock<IWaterManager>();
            // The lambda reads the field on every call, so changing curWaterInteractionType needs
            // no new mock.
            waterManager.GetWaterInteractionType(Arg.Any<Vector3>()).ReturnsForAnyArgs(_ => curWaterInteractionType);
        }

        /// <summary>
        /// The player presenter reports the staff object's transform. This is read lazily because
        /// the staff exists only after the scene loads.
        /// </summary>
        private void MockPlayerManager() {
            playerManager = TestUtils.Mock<IPlayerManager>();
            var playerPresenter = Substitute.For<IPlayerPresenter>();
            playerPresenter.GetTransform().Returns(_ => testStaff.transform);
            playerManager.GetCurrentPlayerPresenter().Returns(playerPresenter);
        }

        /// <summary>
        /// Links the mocked processor to the staff: any actor passed to ProcessNewActor becomes the
        /// one the staff updates.
        /// </summary>
        private void MockActorProcessor() {
            var processor = TestUtils.Mock<ICurrentActorProcessor>();
            processor.When(x => x.ProcessNewActor(Arg.Any<IPlayerActor>()))
                .Do(x => testStaff.PlayCarActor(x[0] as IPlayerActor));
        }

        #endregion
    }
}
