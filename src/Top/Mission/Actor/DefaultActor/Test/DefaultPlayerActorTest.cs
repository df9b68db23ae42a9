/*
 * Play-mode integration tests that drive the default player actor by hand in a loaded test scene.
 * Each test calls Mocks to register substitutes and capture input callbacks, loads the scene, then
 * calls SetUp, which finds the scene helper, prepares the presenter, starts the actor and speeds
 * time up fivefold. Loops then feed fake input through the captured callbacks and step
 * ProcessUpdate and ProcessFixedUpdate once per frame until a scene trigger fires or a time budget
 * runs out. NSubstitute then checks which follow-up actor was played.
 */
using System.Collections;
using System.Collections.Generic;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.Actor.FreeFallActor;
using Brarorix.Top.Mission.Actor.RagdollActor;
using Brarorix.Top.Mission.Inventory;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.Vehicle.Car.Actor.GoToCarPlayerActor;
using Brarorix.Top.Mission.VehicleControl;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
using Object = UnityEngine.Object;

namespace Brarorix.Top.Mission.Actor.DefaultActor.Test
{
    public class DefaultPlayerActorTest : BaseLoadSceneForTest
    {
        /// <summary>
        /// Scene helper found by SetUp; the mock lambdas and the test bodies read its presenter,
        /// start point, triggers and weapon configs.
        /// </summary>
        private DefaultPlayerActorTestStuff testStuff;

        /// <summary>
        /// Actor under test, resolved from the context in SetUp and stepped manually rather than by
        /// its own update loop.
        /// </summary>
        private IDefaultPlayerActor                           defaultPlayerActor;
        /// <summary>
        /// Input callbacks captured from SubscribeToInputEvent, keyed by input type; tests invoke
        /// them with axis values such as 1, -1 or 0, and the indexer throws if a type was never
        /// subscribed.
        /// </summary>
        private Dictionary<InputType, System.Action<float>>   inputActions = new Dictionary<InputType, System.Action<float>>();
        private IInventoryManager                             inventoryManager;
        /// <summary>
        /// Config the GetCurrentWeapon mock builds its weapon from; when null, the mock falls back
        /// to the scene's melee config.
        /// </summary>
        private WeaponInfo weaponConfig;
        protected override string                             SceneName => "DefaultPlayerActorTestScene";
        /// <summary>
        /// Lifts the player 40 units above the start point and expects the free fall actor to be
        /// played exactly once; the 10000 ms timeout fails a run that hangs.
        /// </summary>
        [UnityTest]
        [Timeout(10000)]
        public IEnumerator FreeFall_Start()
        {

            Mocks();

            IFreeFallPlayerActor fallPlayerActor = TestUtils.Mock<IFreeFallPlayerActor>();

            yield return LoadScene();

            SetUp();

            // += adds the start point to the current position, so a player at (0,0,0) with the
            // start point at (1,2,3) ends up at (1,42,3).
            testStuff.ComplexPlayerPresenter.transform.position += testStuff.StartPoint.position + Vector3.up * 40;

            // time sums scaled deltaTime, so at timeScale 5 the 2-second budget lasts about 0.4
            // real seconds; the loop ends early once the actor reports it has stopped.
            float time = 0;
            while (time < 2 && !defaultPlayerActor.IsStopped())
            {
                time += Time.deltaTime;
                defaultPlayerActor.ProcessUpdate();
                defaultPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }

            fallPlayerActor.Received(1).Play();
            ResetTimeScale();
        }
        [UnityTest]
        [Timeout(10000)]
        public IEnumerator FreeFall_NotEnoughSpace()
        {

            Mocks();

            IFreeFallPlayerActor fallPlayerActor = TestUtils.Mock<IFreeFallPlayerActor>();

            yield return LoadScene();

            SetUp();

            // Time scale goes back to 1 here, so the 5-second budget below runs at normal speed;
            // the player starts only 19 units up, shifted sideways, and free fall must not play.
            ResetTimeScale();
            testStuff.ComplexPlayerPresenter.transform.position = testStuff.StartPoint.position + Vector3.up * 19 + Vector3.left * 10 + Vector3.forward * 5;

            float time = 0;
            while (time < 5 && !defaultPlayerActor.IsStopped())
            {
                time += Time.deltaTime;
                defaultPlayerActor.ProcessUpdate();
                defaultPlayerActor.ProcessFixedUpdate();
                // Waits for the next physics step instead of the end of the frame.
                yield return new WaitForFixedUpdate();
            }

            fallPlayerActor.Received(0).Play();
        }
        [UnityTest]
        [Timeout(10000)]
        public IEnumerator Simple_Movement()
        {

            Mocks();

            yield return LoadScene();

            SetUp();

            // Each loop pushes one axis until its trigger is entered: forward reaches trigger 0,
            // back reaches 1, left reaches 2 and right reaches 3; only the Timeout ends a run
            // whose trigger never fires.
            while (!testStuff.SimpleMovementTriggers[0].IsTriggered)
            {
                inputActions[InputType.VerticalMove].Invoke(1);

                defaultPlayerActor.ProcessUpdate();
                defaultPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }

            while (!testStuff.SimpleMovementTriggers[1].IsTriggered)
            {
                inputActions[InputType.VerticalMove].Invoke(-1);

                defaultPlayerActor.ProcessUpdate();
                defaultPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }

            // Zeroes the vertical axis so the sideways passes below are not mixed with forward or
            // backward motion.
            inputActions[InputType.VerticalMove].Invoke(0);

            while (!testStuff.SimpleMovementTriggers[2].IsTriggered)
            {
                inputActions[InputType.HorizontalMove].Invoke(-1);

                defaultPlayerActor.ProcessUpdate();
                defaultPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }

            while (!testStuff.SimpleMovementTriggers[3].IsTriggered)
            {
                inputActions[InputType.HorizontalMove].Invoke(1);

                defaultPlayerActor.ProcessUpdate();
                defaultPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }

            ResetTimeScale();
        }
        [UnityTest]
        [Timeout(15000)]
        public IEnumerator Aim_Movement()
        {
            Mocks();

            yield return LoadScene();
            SetUp();

            // Same route as Simple_Movement, but Aim is held at 1 every frame, and the path runs
            // through AimMovementTriggers under a 15000 ms timeout.
            while (!testStuff.AimMovementTriggers[0].IsTriggered)
            {
                inputActions[InputType.VerticalMove].Invoke(1);
                inputActions[InputType.Aim].Invoke(1);

                defaultPlayerActor.ProcessUpdate();
                defaultPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }

            while (!testStuff.AimMovementTriggers[1].IsTriggered)
            {
                inputActions[InputType.VerticalMove].Invoke(-1);
                inputActions[InputType.Aim].Invoke(1);

                defaultPlayerActor.ProcessUpdate();
                defaultPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }

            inputActions[InputType.VerticalMove].Invoke(0);

            while (!testStuff.AimMovementTriggers[2].IsTriggered)
            {
                inputActions[InputType.HorizontalMove].Invoke(-1);
                inputActions[InputType.Aim].Invoke(1);


                defaultPlayerActor.ProcessUpdate();
                defaultPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }

            while (!testStuff.AimMovementTriggers[3].IsTriggered)
            {
                inputActions[InputType.HorizontalMove].Invoke(1);
                inputActions[InputType.Aim].Invoke(1);


                defaultPlayerActor.ProcessUpdate();
                defaultPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }

            ResetTimeScale();
        }
        [UnityTest]
        public IEnumerator Interact_With_Vehicle()
        {
            Mocks();

            yield return LoadScene();

            SetUp();
            // The vehicle presenter reports ID 666; linking it to the scene's VehicleSource lets
            // the PresenterEnterInTrigger mock forward that ID to the actor.
            TestVehiclePresenter vehiclePresenter = Object.FindObjectOfType<TestVehiclePresenter>();
            Object.FindObjectOfType<VehicleSource>().SetPresenter(vehiclePresenter);

            float time = 0;
            // Moves right for 2 scaled seconds so the player walks into the vehicle trigger before
            // Interact is pressed.
            while (time < 2)
            {
                inputActions[InputType.HorizontalMove].Invoke(1);
                time += Time.deltaTime;
                defaultPlayerActor.ProcessUpdate();
                defaultPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }
            
            inputActions[InputType.Interact].Invoke(1);

            Assert.That(defaultPlayerActor.IsStopped, Is.EqualTo(true));
            // The go-to-car actor must have been played with the ID that TestVehiclePresenter
            // reports.
            context.GetBean<IGoToCarPlayerActor>().Received().Play(666);
            ResetTimeScale();
        }
        [UnityTest]
        [Timeout(10000)]
        public IEnumerator Jump()
        {
            Mocks();

            yield return LoadScene();

            SetUp();

            // Holds forward and jump together until JumpTriggers[0] is entered.
            while (!testStuff.JumpTriggers[0].IsTriggered)
            {
                inputActions[InputType.VerticalMove].Invoke(1);
                inputActions[InputType.Jump].Invoke(1);

                defaultPlayerActor.ProcessUpdate();
                defaultPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }

            ResetTimeScale();
        }
        [UnityTest]
        [Timeout(10000)]
        public IEnumerator Fight()
        {
            Mocks();
            IMeleeTargetManager meleeTargetManager = TestUtils.Mock<IMeleeTargetManager>();

            yield return LoadScene();

            // Looked up after LoadScene because the object lives in the scene; the
            // GetTargetTransform lambda captures it.
            GameObject               target        = GameObject.Find("TestFightTarget");
            List<MeleeTargetnfo> targetsResult = new List<MeleeTargetnfo>();
            // On any GetTargetsInRange call, the Do callback replaces the ref argument at index 2
            // with a new list holding one target of id 0; GetTargetTransform then maps any id to
            // the scene target.
            meleeTargetManager.WhenForAnyArgs(x => x.GetTargetsInRange(Arg.Any<Vector3>(), Arg.Any<float>(), ref targetsResult)).Do(x =>
                                                                                                                               {
                                                                                                                                    x[2] = new List<MeleeTargetnfo>();
                                                                                                                                   ((List<MeleeTargetnfo>)x[2]).Add(new MeleeTargetnfo() { id = 0 });
                                                                                                                               });
            meleeTargetManager.GetTargetTransform(Arg.Any<int>()).Returns(info => target.transform);

            SetUp();

            // Holding Aim with the stubbed target in range must carry the player into
            // FightTrigger.
            while (!testStuff.FightTrigger.IsTriggered)
            {
                inputActions[InputType.Aim].Invoke(1);

                defaultPlayerActor.ProcessUpdate();
                defaultPlayerActor.ProcessFixedUpdate();
                yield return new WaitForEndOfFrame();
            }

            ResetTimeScale();
        }
        [UnityTest]
        public IEnumerator Correct_Weapon_On_Actor_Play()
        {
            Mocks();

            yield return LoadScene();

            SetUp();

            ComplexPlayerPresenter presenter = testStuff.ComplexPlayerPresenter;
            // The default config is melee, so the animator starts without HasWeapon; after the
            // player dies, switching weaponConfig to the ranged config and playing again must set
            // it.
            Assert.IsFalse(presenter.GetAnimator().GetBool("HasWeapon"));
            defaultPlayerActor.PlayerDie();
            // Cleared so new subscriptions can be added without Dictionary.Add throwing on keys
            // that are already present.
            inputActions.Clear();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            
            weaponConfig = testStuff.TestRangedWeaponConfig;
            
            defaultPlayerActor.Play();
            Assert.IsTrue(presenter.GetAnimator().GetBool("HasWeapon"));
            // Reset so later GetCurrentWeapon calls fall back to the melee config again.
            weaponConfig = null;
            ResetTimeScale();
        }
        [UnityTest]
        public IEnumerator Try_Drop_Ragdool_On_Collision()
        {
            Mocks();

            yield return LoadScene();

            SetUp();

            // Activates the box and gives it a downward velocity of 100; its collision is reported
            // to the actor, which must play the ragdoll actor within one scaled second.
            testStuff.TestPhysicsBox.gameObject.SetActive(true);
            testStuff.TestPhysicsBox.AddForce(Vector3.down * 100, ForceMode.VelocityChange);
            yield return new WaitForSeconds(1);
            context.GetBean<IRagdollPlayerActor>().Received().Play();
            
            ResetTimeScale();
        }
        [UnityTest]
        public IEnumerator Try_Drop_Ragdoll_On_Die()
        {
            Mocks();

            yield return LoadScene();

            SetUp();

            // Dying must hand over to the ragdoll actor at once; this is checked without waiting a
            // frame.
            defaultPlayerActor.PlayerDie();

            context.GetBean<IRagdollPlayerActor>().Received().Play();

            ResetTimeScale();
        }

        /// <summary>
        /// Registers substitutes for the input, inventory, pool, player and vehicle managers; the
        /// lambdas read testStuff and weaponConfig when the mocks are called, not now, which is why
        /// this can run before the scene loads.
        /// </summary>
        private void Mocks()
        {
            inputActions.Clear();
            TestUtils.Mock<IInputManager>().When(x => x.SubscribeToInputEvent(Arg.Any<InputType>(), Arg.Any<System.Action<float>>(), Arg.Any<bool>()))
                     .Do(x =>
                         {
                             // Records each callback that the code under test subscribes; a second
                             // subscription for the same input type throws on Add.
                             inputActions.Add((InputType)x[0], (System.Action<float>)x[1]);
                         });
            inventoryManager = TestUtils.Mock<IInventoryManager>();
            inventoryManager.GetCurrentWeapon().Returns(x =>
                                                        {
                                                            MeleeResultingWeapon meleeWeapon = new MeleeResultingWeapon();
                                                            RangedResultingWeapon rangedWeapon = new RangedResultingWeapon();

                                                            if (weaponConfig == null)
                                                            {
                                                                // Stores the fallback, so later calls reuse it until
                                                                // a test resets the field.
                                                                weaponConfig = Object.FindObjectOfType<DefaultPlayerActorTestStuff>().TestWeaponConfig;
                                                            }
                                                            // The as-cast is tested through its bool conversion,
                                                            // so this branch runs only when the config is melee;
                                                            // a config of neither type makes the mock return
                                                            // null.
                                                            if(weaponConfig as MeleeWeaponInfo)
                                                            {
                                                                meleeWeapon.FillWeaponFields(weaponConfig);
                                                                return meleeWeapon;
                                                            }
                                                            if(weaponConfig as RangeWeaponInfo)
                                                            {
                                                                rangedWeapon.FillWeaponFields(weaponConfig);
                                                                return rangedWeapon;
                                                            }

                                                            return null;
                                                        });
            // Pool requests are answered with fresh Object.Instantiate copies, so no instance is
            // reused between calls.
            IPoolManager poolManager = TestUtils.Mock<IPoolManager>();
            ((Object)poolManager.GetFromPool(Arg.Any<GameObject>(), Arg.Any<Vector3>(), Arg.Any<Quaternion>()))
                       .Returns(x =>
                                {
                                    return Object.Instantiate((Object)x[0], (Vector3)x[1], (Quaternion)x[2]);
                                });
            poolManager.GetFromPool(Arg.Any<WeaponIKPoints>())
                       .Returns(x =>
                                {
                                    return Object.Instantiate((WeaponIKPoints)x[0]);
                                });

            IPlayerManager playerManager = TestUtils.Mock<IPlayerManager>();
            // Unity's Default layer is index 0, so the mask is 1 << 0 = 1.
            LayerMask groundedMask = 1 << LayerMask.NameToLayer("Default");
            playerManager.GetGroundedLayerMask().Returns(x => groundedMask);
            // Both presenter queries resolve to the scene helper's presenter at call time.
            playerManager.GetPlayerPresenter<ComplexPlayerPresenter>().Returns(x => Object.FindObjectOfType<DefaultPlayerActorTestStuff>().ComplexPlayerPresenter);
            playerManager.GetCurrentPlayerPresenter().Returns(x => Object.FindObjectOfType<DefaultPlayerActorTestStuff>().ComplexPlayerPresenter);
            // Stamina checks pass for every action type, so no move is blocked by stamina.
            playerManager.IsEnoughStaminaForAction(Arg.Any<StaminaActionType>()).Returns(true);
            // A collider that carries a VehicleSource sends a VehicleInTriggerEvent with its
            // presenter ID to the actor; other colliders are ignored.
            playerManager.When(x => x.PresenterEnterInTrigger(Arg.Any<Collider>())).Do(x =>
                                                                                      {
                                                                                          VehicleSource vehicleSource = ((Collider)x[0]).GetComponent<VehicleSource>();
                                                                                          if(vehicleSource != null)
                                                                                          {
                                                                                              context.GetBean<IDefaultPlayerActor>().HandleInteractEvent(new VehicleInTriggerEvent() { VehicleID = vehicleSource.GetPresenter().ID });
                                                                                          }
                                                                                      });

            playerManager.GetPlayerPosition().Returns(x => testStuff.ComplexPlayerPresenter.transform.position);

            IVehicleManager vehicleManager = TestUtils.Mock<IVehicleManager>();
            // Every vehicle ID is reported as known and enterable, so vehicle checks cannot stop
            // the interact path.
            vehicleManager.IsContainsID(Arg.Any<int>()).Returns(true);
            vehicleManager.IsPlayerCanGetInVehicle(Arg.Any<int>()).Returns(true);
        }

        /// <summary>
        /// Must follow LoadScene because it looks up scene objects; it sets up the presenter with
        /// id 0 and its first child as the model, clears leftover velocity, starts the actor and
        /// only then raises timeScale.
        /// </summary>
        private void SetUp()
        {
            testStuff = Object.FindObjectOfType<DefaultPlayerActorTestStuff>();

            testStuff.ComplexPlayerPresenter.Setup(0, context,
                                          testStuff.ComplexPlayerPresenter.transform.GetChild(0).gameObject,
                                          testStuff.ComplexPlayerPresenter.GetAnimator().avatar);

            testStuff.ComplexPlayerPresenter.GetRigidbody().velocity = Vector3.zero;

            defaultPlayerActor = context.GetBean<IDefaultPlayerActor>();
            defaultPlayerActor.Play();


            // Scaled deltaTime and WaitForSeconds both run five times faster from here on.
            Time.timeScale = 5f;
        }

        /// <summary>
        /// Runs after every test as TearDown, and most tests also call it at their end, so an early
        /// assertion failure does not leave time sped up.
        /// </summary>
        [TearDown]
        public void ResetTimeScale()
        {
            Time.timeScale = 1f;
        }
    }
}
