/*
 * Play-mode tests of the player in a mission, each driving him through input, teleports, hits and
 * explosions and then checking the results. The areas covered are actor switching, sprint, jump
 * and stamina, falling and swimming, armour and respawn, regeneration, presenters and clothes, the
 * map icon, experience, the camera and its effects, sensitivity, cars, melee and focus.
 * EnterMission waits for the city plus two frames, then records the type name of every actor the
 * player switches to. Most tests read those results through actors and LastActor, so EnterMission
 * has to run before any input is raised. Input is raised directly on the input manager, and
 * Teleport returns whether the player manager accepted the move.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.MenuUI.Options.OptionsUIPanel;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.Camera.Behaviour;
using Brarorix.Top.Mission.DefaultUI;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Player.ExpManager;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.SmartCars;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.WaterManager;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.TestTools;
using UnityEngine.UI;

namespace Brarorix.Tests.Mission
{
    /// <summary>The player in a mission: actors, movement, health, model, experience and camera.</summary>
    public class PlayerJobTests : GameTest
    {
        /// <summary>Every sound and effect the player sets off has its entry.</summary>
        protected override string[] Unwanted => NoEntry;

        /// <summary>
        /// Cleared and subscribed to in EnterMission; entries are the actor type names in the order
        /// the switches happen.
        /// </summary>
        private readonly List<string> actors = new List<string>();

        /// <summary>
        /// Mission-scope beans are resolved from SceneContext.Instance on each call, while Bean
        /// comes from the base class.
        /// </summary>
        private static T Scene<T>() where T : IBean => SceneContext.Instance.GetBean<T>();

        private static IPlayerManager Player => Scene<IPlayerManager>();

        /// <summary>
        /// Tests release an input by raising it again with 0.
        /// </summary>
        private static void Raise(InputType type, float value) => Bean<IInputManager>().RaiseInputEvent(type, value);

        /// <summary>
        /// The yaw turns about y only; the result is false when the current actor refuses, as a
        /// free-falling one does.
        /// </summary>
        private static bool Teleport(float x, float y, float z, float yaw = 0f) =>
            Player.TeleportPlayer(new Vector3(x, y, z), Quaternion.Euler(0f, yaw, 0f));

        /// <summary>
        /// Null until the first change is recorded, and one test reads null as the player not
        /// having left the default actor.
        /// </summary>
        private string LastActor => actors.Count > 0 ? actors[actors.Count - 1] : null;

        /// <summary>From the menu into Mission0 (the tutorial passed) and its city; the actor changes are recorded from then on.</summary>
        private IEnumerator EnterMission()
        {
            yield return StartGame();
            Bean<IPreferenceManager>().SaveValue("TutorialIsPassedKey", true);
            // The scene view is opened through the canvas manager here rather than by a menu
            // button.
            Bean<ICanvasManager>().OpenSceneView();
            yield return Until(() => Bean<ILoadSceneManager>().IsLocationSceneLoaded("SkyscraperCity"));
            // Two more frames pass after the city loads before the list is cleared, so changes
            // made while the scene settles are not recorded.
            yield return Frames(2);
            actors.Clear();
            // Records GetType().Name, so LastActor is compared with class-name strings such as
            // RagdollPlayerActor.
            Scene<ICurrentActorProcessor>().AddListener<PlayerActorChangeEvent>(e => actors.Add(e.Actor.GetType().Name));
        }

        [UnityTest]
        public IEnumerator Actors_the_default_actor_runs_and_an_explosion_hands_over_to_the_ragdoll()
        {
            yield return EnterMission();
            var processor = Scene<ICurrentActorProcessor>();
            Assert.IsFalse(Scene<IDefaultPlayerActor>().IsStopped());
            // The processor's own teleport succeeds for the running default actor, and that actor
            // can regenerate stamina.
            Assert.IsTrue(processor.TeleportPlayer(new Vector3(3f, 0f, 3f), Quaternion.identity));
            Assert.IsTrue(processor.CurrentActorCanRegenStamina());

            // A force-100 explosion on the player switches straight to the ragdoll, the only
            // change recorded. The default actor is then stopped, and the ragdoll can't shoot and
            // has no vehicle.
            Player.Explode(Player.GetPlayerID(), Vector3.up, 10f, DamageType.Fire, 100f, ForceMode.Impulse);
            CollectionAssert.AreEqual(new[] { "RagdollPlayerActor" }, actors);
            Assert.IsTrue(Scene<IDefaultPlayerActor>().IsStopped());
            Assert.IsFalse(processor.CurrentActorCanShoot());
            Assert.IsFalse(processor.IsCurrentActorHasVehicle(out _));
        }

        [UnityTest]
        public IEnumerator On_foot_sprint_turns_the_player_to_the_view_and_spends_stamina_a_jump_rises_and_costs()
        {
            yield return EnterMission();
            // At the origin facing 90°, forward and sprint are held for one second.
            Teleport(0f, 0f, 0f, 90f);
            Raise(InputType.VerticalMove, 1f);
            Raise(InputType.Sprint, 1f);
            yield return Seconds(1f);
            var body = Player.GetCurrentPlayerPresenter().GetTransform();
            var view = Scene<ICameraManager>().GetGameCameraRotation().eulerAngles.y;
            // Sprinting must turn the body to the camera's yaw within 5°, whatever that yaw is.
            Assert.AreEqual(0f, Mathf.DeltaAngle(body.eulerAngles.y, view), 5f, "turned from 90° to the view's heading " + view);
            // 90 after 1 s at 0.2 a physics step means 10 spent over 50 steps, a 0.02 s fixed
            // step, starting from 100.
            Assert.AreEqual(90f, Player.GetPlayerStamina(), 1f, "0.2 a physics step for 1 s");

            // Sprint is released before the jump, so the change is the jump's own cost: 10 within
            // 0.5.
            Raise(InputType.Sprint, 0f);
            var stamina = Player.GetPlayerStamina();
            Raise(InputType.Jump, 1f);
            // The body must rise above 0.5 m, and because forward is still held it must also pass
            // z = 0.2.
            yield return Until(() => body.position.y > 0.5f, 50);
            Assert.Greater(body.position.z, 0.2f, "the jump carries the forward input");
            Assert.AreEqual(stamina - 10f, Player.GetPlayerStamina(), 0.5f);
        }

        [UnityTest]
        public IEnumerator Free_fall_from_40_m_lands_with_twice_the_fall_speed_as_damage_into_the_ragdoll_not_from_19_m()
        {
            yield return EnterMission();
            var hp = Player.GetPlayerHP();
            // From 19 m the player must land without entering free fall and lose no HP.
            Teleport(20f, 19f, 20f);
            yield return Seconds(3f);
            // A null LastActor is accepted here, meaning no switch was recorded at all.
            yield return Until(() => LastActor == null || LastActor == "DefaultPlayerActor");
            CollectionAssert.DoesNotContain(actors, "FreeFallPlayerActor");
            Assert.AreEqual(hp, Player.GetPlayerHP());

            // From 40 m the free-fall actor must take over before the speed is tracked.
            Teleport(20f, 40f, 20f);
            yield return Until(() => LastActor == "FreeFallPlayerActor");
            var body = Player.GetCurrentPlayerPresenter().GetRigidbody();
            var fallSpeed = 0f;
            // The largest downward speed is taken on every check until the free-fall actor ends.
            yield return Until(() => { fallSpeed = Mathf.Max(fallSpeed, -body.velocity.y); return LastActor != "FreeFallPlayerActor"; });
            Assert.AreEqual("RagdollPlayerActor", LastActor);
            // The landing must switch to the ragdoll and cost twice the peak speed, within 1.5: a
            // peak of 25 m/s costs 50 HP.
            Assert.AreEqual(hp - 2f * fallSpeed, Player.GetPlayerHP(), 1.5f);
        }

        [UnityTest]
        public IEnumerator Swim_in_the_pool_spends_stamina_then_hurts_5_HP_a_second_and_out_on_the_shore_gives_back_the_default_actor()
        {
            yield return EnterMission();
            // A point in the pool at y = -1; one second later the swimming actor is current.
            Teleport(60f, -1f, -9.5f);
            yield return Seconds(1f);
            Assert.AreEqual("SwimmingPlayerActor", LastActor);
            // 95 after 1 s at 0.1 a physics step means 5 spent over 50 steps.
            Assert.AreEqual(95f, Player.GetPlayerStamina(), 0.5f, "0.1 a physics step");

            // Sprinting while swimming drains stamina below 0.2, and from then on HP must fall 5
            // over the next second.
            Raise(InputType.Sprint, 1f);
            yield return Until(() => Player.GetPlayerStamina() < 0.2f);
            var hp = Player.GetPlayerHP();
            yield return Seconds(1f);
            Assert.AreEqual(hp - 5f, Player.GetPlayerHP(), 0.5f);

            // Holding forward swims out until the default actor returns. Half a second later the
            // feet must be past z = 10 and at LocationScene.Shore height within 5 cm.
            Raise(InputType.VerticalMove, 1f);
            yield return Until(() => LastActor == "DefaultPlayerActor", 500);
            yield return Seconds(0.5f);
            var feet = Player.GetCurrentPlayerPresenter().GetTransform().position;
            Assert.Greater(feet.z, 10f, "swum out north");
            Assert.AreEqual(global::Player.LocationScene.Shore, feet.y, 0.05f, "standing on the shore");
        }

        [UnityTest]
        public IEnumerator Ragdoll_a_box_at_12_m_s_knocks_the_player_down_and_lying_still_1_s_he_stands_up()
        {
            yield return EnterMission();
            var box = new GameObject("Box", typeof(BoxCollider), typeof(Rigidbody));
            // The box is placed 3 m in front of the player and 1 m up, without gravity, and moves
            // at 12 m/s toward him.
            box.transform.position = Player.GetPlayerPosition() + new Vector3(0f, 1f, 3f);
            var body = box.GetComponent<Rigidbody>();
            body.useGravity = false;
            body.velocity = new Vector3(0f, 0f, -12f);
            // The first recorded change must be to the ragdoll with its own presenter, and the
            // second back to the default actor with the complex presenter.
            yield return Until(() => actors.Count > 0);
            Assert.AreEqual("RagdollPlayerActor", LastActor);
            Assert.IsInstanceOf<RagdollPlayerPresenter>(Player.GetCurrentPlayerPresenter());

            yield return Until(() => actors.Count > 1);
            Assert.AreEqual("DefaultPlayerActor", LastActor);
            Assert.IsInstanceOf<ComplexPlayerPresenter>(Player.GetCurrentPlayerPresenter());
        }

        [UnityTest]
        public IEnumerator Damage_dialed_hit_of_100_takes_30_from_armour_at_a_third_and_an_overkill_kills_until_the_respawn()
        {
            yield return EnterMission();
            var id = Player.GetPlayerID();
            var max = Player.GetPlayerMaxHP();
            // With 100 armour, a 100-damage Simple hit must cost 70 HP and 10 armour: the armour
            // absorbs 30 and loses a third of that, 30 / 3 = 10.
            Player.AddArmor(100f);
            Scene<IUniversalDialer>().Dial<IHitReceiverManager>(id).Hit(id, -1, 100f, DamageType.Simple, Vector3.zero, Vector3.forward);
            // Measured from max HP, so the hit is taken from full health.
            Assert.AreEqual(max - 70f, Player.GetPlayerHP(), 0.01f);
            Assert.AreEqual(90f, Player.GetPlayerArmor(), 0.01f);

            Teleport(5f, 0f, 5f);
            // A 1000 hit after the teleport kills the player and empties the armour.
            Scene<IUniversalDialer>().Dial<IHitReceiverManager>(id).Hit(id, -1, 1000f, DamageType.Simple, Vector3.zero, Vector3.forward);
            Assert.IsFalse(Player.IsAlive());
            Assert.AreEqual(0f, Player.GetPlayerArmor());
            yield return Until(() => Player.IsAlive(), 5000);
            Assert.AreEqual(max, Player.GetPlayerHP());
            // After the respawn HP is back to max and the player stands within 0.1 m of
            // MissionScene.PlayerStart, not at the teleport point (5, 0, 5).
            Assert.AreEqual(0f, Vector3.Distance(global::Player.MissionScene.PlayerStart, Player.GetCurrentPlayerPresenter().GetTransform().position), 0.1f);
        }

        [UnityTest]
        public IEnumerator Regen_after_2_s_idle_stamina_and_HP_rise_but_stamina_not_while_sprint_is_held()
        {
            yield return EnterMission();
            // Three seconds of sprint, without forward input, must bring stamina under 80.
            Raise(InputType.Sprint, 1f);
            yield return Seconds(3f);
            var stamina = Player.GetPlayerStamina();
            Assert.Less(stamina, 80f);
            // A 50 HP hit through the manager directly rather than through the dialer.
            Player.Hit(Player.GetPlayerID(), -1, 50f, DamageType.Simple, Vector3.zero, Vector3.forward);
            var hp = Player.GetPlayerHP();

            Raise(InputType.Sprint, 0f);
            // At 1.9 s after the release neither value has moved; by 2.9 s both have risen, so
            // regeneration starts between those times.
            yield return Seconds(1.9f);
            Assert.AreEqual(stamina, Player.GetPlayerStamina(), 0.01f);
            Assert.AreEqual(hp, Player.GetPlayerHP(), 0.01f);
            yield return Seconds(1f);
            Assert.Greater(Player.GetPlayerStamina(), stamina);
            Assert.Greater(Player.GetPlayerHP(), hp);
        }

        [UnityTest]
        public IEnumerator Presenter_asking_for_the_ragdoll_presenter_swaps_in_the_ragdoll_model()
        {
            yield return EnterMission();
            // A weapon hidden before the presenter has its model stays hidden once the model is set.
            ((Component)Player).GetComponentInChildren<RagdollPlayerPresenter>(true).ShowWeapon(false);
            // Asking for the ragdoll presenter makes it current at once.
            var ragdoll = Player.GetPlayerPresenter<RagdollPlayerPresenter>();
            Assert.AreSame(ragdoll, Player.GetCurrentPlayerPresenter());
            // The muzzle is inactive in the hierarchy, carrying over the earlier hidden weapon.
            // The model must be a PlayerModelRagdoll object with 5 rigidbodies, standing at the
            // player's position.
            Assert.IsFalse(ragdoll.GetMuzzleTransform().gameObject.activeInHierarchy);
            var model = ragdoll.GetModelHelper();
            StringAssert.StartsWith("PlayerModelRagdoll", model.name);
            Assert.AreEqual(5, model.Rigidbodies.Length);
            Assert.AreEqual(model.transform.position, Player.GetPlayerPosition());
        }

        [UnityTest]
        public IEnumerator Clothes_a_jacket_shows_on_the_body_and_hides_the_arms_the_default_body_shows_them_again_and_a_crown_keeps_it()
        {
            yield return EnterMission();
            // The item is equipped through the slots manager, and a frame is given for the model
            // to update.
            Bean<ISlotsManager>().EquipItem("Cloth/Jacket");
            yield return null;
            var jacket = Bean<IDatabaseManager>().GetInfo<ClothesInfo>("Cloth/Jacket");
            var body = Player.GetCurrentPlayerPresenter().GetModelHelper().GetRenderer(ClothesSlot.Body);
            var arms = Player.GetCurrentPlayerPresenter().GetModelHelper().GetRenderer(ClothesSlot.Arms);
            // AreSame demands the prefab's own mesh object on the body renderer, not a copy, and
            // the jacket hides the arms.
            Assert.AreSame(jacket.RiggedModelPrefab.GetComponent<SkinnedMeshRenderer>().sharedMesh, body.sharedMesh);
            Assert.IsFalse(arms.gameObject.activeSelf);

            // The default body shows the arms again a frame later.
            Bean<ISlotsManager>().EquipItem("Cloth/DefaultBody");
            yield return null;
            Assert.IsTrue(arms.gameObject.activeSelf);
            Bean<ISlotsManager>().EquipItem("Cloth/Crown");
            yield return null;
            // A crown equipped after it must leave the body mesh named Cloth/DefaultBody.
            Assert.AreEqual("Cloth/DefaultBody", body.sharedMesh.name);
        }

        [UnityTest]
        public IEnumerator Teleport_moves_the_player_and_his_map_icon()
        {
            yield return EnterMission();
            // The teleport to (40, 0, -30) at 180° must be accepted, and half a second later the
            // position must be exact and the yaw within 0.1°.
            Assert.IsTrue(Teleport(40f, 0f, -30f, 180f));
            yield return Seconds(0.5f);
            Assert.AreEqual(new Vector3(40f, 0f, -30f), Player.GetPlayerPosition());
            Assert.AreEqual(180f, Player.GetCurrentPlayerPresenter().GetTransform().eulerAngles.y, 0.1f);
            var map = (Component)Scene<IMapManager>();
            // Single throws unless exactly one map icon has the PlayerIcon sprite; its x and z
            // must equal the player's.
            var icon = map.GetComponentsInChildren<MapIcon>().Single(i => i.SpriteRenderer.sprite.name == "PlayerIcon").transform.position;
            Assert.AreEqual(new Vector2(40f, -30f), new Vector2(icon.x, icon.z));
        }

        [UnityTest]
        public IEnumerator Exp_a_killed_NPC_past_a_level_raises_the_level_gives_5_skill_points_and_full_HP()
        {
            yield return EnterMission();
            var exp = Scene<IExpManager>();
            var level = exp.GetCurrentLevel();
            var points = Bean<IStorageManager>().SkillPoints;
            var raised = new List<int>();
            exp.AddListener<PlayerLevelUpEvent>(e => raised.Add(e.LevelParametrs.NewLevel));
            // Half HP is lost first, so the full heal at the level-up shows.
            Player.Hit(Player.GetPlayerID(), -1, 50f, DamageType.Simple, Vector3.zero, Vector3.forward);
            // 95 experience must not raise a level.
            exp.AddExperience(95f);
            CollectionAssert.IsEmpty(raised);

            // A KillNpc gain must raise exactly one level, to level + 1, add 5 skill points and
            // restore HP to max.
            exp.AddExperience(ExperienceGainEventType.KillNpc);
            CollectionAssert.AreEqual(new[] { level + 1 }, raised);
            Assert.AreEqual(points + 5, Bean<IStorageManager>().SkillPoints);
            Assert.AreEqual(Player.GetPlayerMaxHP(), Player.GetPlayerHP());
        }

        [UnityTest]
        public IEnumerator Camera_third_person_follows_behind_the_player_and_stops_before_a_wall_between()
        {
            yield return EnterMission();
            var camera = Scene<ICameraManager>();
            Assert.AreEqual(CameraBehaviourNames.ThirdPersonCameraName, camera.GetCurrentMode().GetName());
            Teleport(0f, 0f, -10f);
            yield return Frames(2);
            // At z = -10 the camera must sit about 4 m behind, near z = -14, within 1 m.
            Assert.AreEqual(4f, -10f - camera.GetGameCameraPosition().z, 1f, "behind, at its distance");

            Teleport(0f, 0f, 33f);
            yield return Frames(2);
            // At z = 33 the camera must stay between 30.5 and 33, in front of the wall's near
            // face.
            Assert.That(camera.GetGameCameraPosition().z, Is.InRange(30.5f, 33f), "the wall's near face at 30.5");
        }

        [UnityTest]
        public IEnumerator Effects_a_hit_effect_narrows_the_view_for_half_a_second()
        {
            yield return EnterMission();
            var camera = (CameraManager)Scene<ICameraManager>();
            // The hit effect lowers the field of view below 60 within two frames and brings it
            // back to 60 after half a second more.
            camera.StartCameraEffect(CameraEffect.Hit);
            yield return Frames(2);
            Assert.Less(camera.UnityCamera.fieldOfView, 60f);
            yield return Seconds(0.5f);
            // UnityCamera is read through the concrete CameraManager, which the cast at the start
            // requires.
            Assert.AreEqual(60f, camera.UnityCamera.fieldOfView, 0.01f);
        }

        [UnityTest]
        public IEnumerator Settings_the_sensitivity_stepped_down_in_the_pause_menu_scales_the_camera_turn_and_a_tap_on_an_NPC_turns_to_it()
        {
            yield return EnterMission();
            var camera = Scene<ICameraManager>();
            // The turn at the default sensitivity must exceed 5°, so halving it is measurable.
            yield return Turn(camera);
            var full = turned;
            Assert.Greater(Mathf.Abs(full), 5f);
            Bean<ICanvasManager>().OpenGlobalView(GlobalView.Menu);
            Bean<MainUIView>().SettingsButtonClick();
            // The search includes inactive objects. Five clicks on the Decrease button under
            // cameraSensitivity must bring the sensitivity to 0.5 by the time the scene view is
            // back.
            var decrease = Bean<OptionsUIView>().GetComponentsInChildren<Button>(true).First(button => button.name == "Decrease" && button.transform.parent.name == "cameraSensitivity");
            for (int i = 0; i < 5; i++)
            {
                decrease.onClick.Invoke();
            }
            Bean<ICanvasManager>().OpenSceneView();
            // At 0.5 the same stick input must turn half as far, within 0.5°.
            Assert.AreEqual(0.5f, camera.GetCameraSensitivity(), 1e-5f);
            yield return Turn(camera);
            Assert.AreEqual(full / 2f, turned, 0.5f);

            // Placed in camera space 6 m right, 0.6 m down and 15 m ahead, so the NPC starts off
            // the centre of the view.
            var npc = Scene<INPCManager>().SpawnSmartNPC("NPC/SimpleMan1", camera.GetGameCameraPosition() + camera.GetGameCameraRotation() * new Vector3(6f, -0.6f, 15f), Quaternion.identity);
            yield return Frames(2);
            var target = Scene<INPCManager>().GetTargetTransform(npc).position;
            var start = Vector3.Angle(camera.GetGameCameraForward(), target - camera.GetGameCameraPosition());
            var touchPad = ((Component)Scene<IDefaultView>()).GetComponentsInChildren<EventTrigger>(true).Single(trigger => trigger.name == "TouchPad");
            // The tap lands at the screen point 1 m above the NPC's root and is pressed and
            // released on the TouchPad in the same frame.
            var tap = new PointerEventData { position = camera.WorldToScreenPoint(target + Vector3.up) };
            touchPad.OnPointerDown(tap);
            touchPad.OnPointerUp(tap);
            yield return Seconds(0.5f);
            // Half a second later the angle to the NPC must be under half the starting angle.
            Assert.Less(Vector3.Angle(camera.GetGameCameraForward(), target - camera.GetGameCameraPosition()), start / 2f, "the aim assist turns to the tapped NPC");
        }

        /// <summary>
        /// Written by Turn and read right after each yield on it.
        /// </summary>
        private float turned;

        /// <summary>The camera's yaw turned by a full stick to the right for 10 frames.</summary>
        private IEnumerator Turn(ICameraManager camera)
        {
            // The starting yaw is taken before the stick is pushed, and the stick is released
            // after 10 frames.
            var start = camera.GetGameCameraRotation().eulerAngles.y;
            Raise(InputType.Horizontal, 1f);
            yield return Frames(10);
            Raise(InputType.Horizontal, 0f);
            // DeltaAngle gives the signed shortest difference, so wrapping past 360 reads as a
            // small turn: from 350 to 10 gives 20.
            turned = Mathf.DeltaAngle(start, camera.GetGameCameraRotation().eulerAngles.y);
        }

        [UnityTest]
        public IEnumerator Underwater_deep_in_the_pool_shows_the_underwater_objects_colour_and_overlay_and_back_up_hides_them()
        {
            yield return EnterMission();
            var camera = (CameraManager)Scene<ICameraManager>();
            var overlay = camera.UnityCamera.transform.Find("UnderwaterOverlay").gameObject;
            var water = Object.FindObjectOfType<WaterHelper>().GetWaterObjects();
            // At y = -2 in the pool, after three frames, the overlay is on and the low city camera
            // clears to the solid colour (0, 0.2, 0.3). The first water object is hidden and the
            // second shown.
            Teleport(60f, -2f, 0f);
            yield return Frames(3);
            Assert.IsTrue(overlay.activeSelf);
            // The low city camera is checked, not the main one.
            Assert.AreEqual(CameraClearFlags.Color, camera.UnityLowCityCamera.clearFlags);
            Assert.AreEqual(new Color(0f, 0.2f, 0.3f, 1f), camera.UnityLowCityCamera.backgroundColor);
            Assert.AreEqual(new[] { false, true }, new[] { water[0].GameObject.activeSelf, water[1].GameObject.activeSelf });

            // At y = -1 each of these is reversed and the skybox returns.
            Teleport(60f, -1f, 0f);
            yield return Frames(2);
            Assert.IsFalse(overlay.activeSelf);
            Assert.AreEqual(CameraClearFlags.Skybox, camera.UnityLowCityCamera.clearFlags);
            Assert.AreEqual(new[] { true, false }, new[] { water[0].GameObject.activeSelf, water[1].GameObject.activeSelf });
        }

        [UnityTest]
        public IEnumerator Vehicle_interact_inside_a_car_s_source_hands_the_player_to_the_go_to_car_actor()
        {
            yield return EnterMission();
            // An empty car 2 m east of the origin, given three frames before the interact.
            var car = Scene<ISmartCarManager>().SpawnSmartCarEmpty("Vehicle/Car/Sedan", new Vector3(2f, 0f, 0f), Quaternion.identity);
            yield return Frames(3);
            // The switch to GoToCarPlayerActor must happen within the Raise call, with no frame in
            // between.
            Raise(InputType.Interact, 1f);
            Assert.AreEqual("GoToCarPlayerActor", LastActor);
            Assert.IsTrue(Scene<ICurrentActorProcessor>().IsCurrentActorHasVehicle(out var vehicle));
            Assert.IsTrue(vehicle.IsVehicleInited(), "the car's status taken from its manager");
            // The actor holds an inited vehicle, and the car's id has left the smart car manager.
            Assert.IsFalse(Scene<ISmartCarManager>().IsContainsID(car));
        }

        [UnityTest]
        public IEnumerator Melee_aiming_with_the_bat_hits_the_NPC_in_range_and_an_unknown_target_is_infinitely_far()
        {
            yield return EnterMission();
            var npc = Scene<INPCManager>().SpawnSmartNPC("NPC/SimpleMan1", new Vector3(0f, 0f, 1.2f), Quaternion.Euler(0f, 180f, 0f));
            // The NPC at z = 1.2 is 1.2 m from the origin; an unknown id -7 gives positive
            // infinity rather than an error.
            Assert.AreEqual(1.2f, Scene<IMeleeTargetManager>().GetDistanceToTarget(npc, Vector3.zero), 0.01f);
            Assert.AreEqual(float.PositiveInfinity, Scene<IMeleeTargetManager>().GetDistanceToTarget(-7, Vector3.zero));

            var police = Scene<IPoliceManager>();
            // Holding Aim must land a melee hit on the NPC, which the police count as exactly 10
            // points.
            Raise(InputType.Aim, 1f);
            yield return Until(() => police.CurrentCriminalPoints() > 0, 150);
            Assert.AreEqual(10, police.CurrentCriminalPoints(), "a melee hit on an NPC, as the police count it");
        }

        [UnityTest]
        public IEnumerator Focus_an_NPC_in_the_crosshair_within_30_m_is_the_camera_s_focus_not_at_31_m()
        {
            yield return EnterMission();
            var camera = Scene<ICameraManager>();
            var eye = camera.GetGameCameraPosition();
            var npcs = Scene<INPCManager>();
            // Placed straight ahead along z from the camera's own position, 31.4 m away; the test
            // expects it not to be the focus.
            npcs.SpawnSmartNPC("NPC/SimpleMan1", new Vector3(eye.x, 0f, eye.z + 31.4f), Quaternion.identity);
            yield return Frames(2);
            Assert.IsFalse(camera.GetCameraFocus().GotObject, "its front 31 m away");

            // The nearer NPC at 29.9 m must become the focus, by id, while the first one is still
            // spawned.
            var near = npcs.SpawnSmartNPC("NPC/SimpleMan1", new Vector3(eye.x, 0f, eye.z + 29.9f), Quaternion.identity);
            yield return Frames(2);
            Assert.AreEqual(near, camera.GetCameraFocus().HittedId);
        }

        [UnityTest]
        public IEnumerator Stamina_an_exhausted_player_cannot_jump_until_a_fifth_of_it_is_back()
        {
            yield return EnterMission();
            Raise(InputType.Sprint, 1f);
            // Stamina is drained below 0.2 and sprint released before the jump is tried.
            yield return Until(() => Player.GetPlayerStamina() < 0.2f);
            Raise(InputType.Sprint, 0f);
            Assert.IsFalse(Player.IsEnoughStaminaForAction(StaminaActionType.Jump));

            Raise(InputType.Jump, 1f);
            yield return Seconds(0.5f);
            Assert.AreEqual(0f, Player.GetPlayerPosition().y, 0.01f);
            Raise(InputType.Jump, 0f);
            // A jump stays refused above 10 and is allowed only past 20, a fifth of the pool.
            yield return Until(() => Player.GetPlayerStamina() > 10f);
            Assert.IsFalse(Player.IsEnoughStaminaForAction(StaminaActionType.Jump), "10 is enough, but not past 20");
            yield return Until(() => Player.GetPlayerStamina() > 20f);
            Assert.IsTrue(Player.IsEnoughStaminaForAction(StaminaActionType.Jump));
        }

        [UnityTest]
        public IEnumerator Damage_hits_by_the_player_himself_or_on_another_id_change_nothing()
        {
            yield return EnterMission();
            var id = Player.GetPlayerID();
            var hp = Player.GetPlayerHP();
            // Four calls that must change nothing: a self-hit, a hit on id + 100, a melee self-hit
            // and an explosion for id + 100.
            Player.Hit(id, id, 50f, DamageType.Simple, Vector3.zero, Vector3.forward);
            Player.Hit(id + 100, -1, 50f, DamageType.Simple, Vector3.zero, Vector3.forward);
            Player.HitMelee(id, id, 50f, Vector3.zero, Vector3.forward, DamageType.Blunt);
            Player.Explode(id + 100, Vector3.up, 50f, DamageType.Fire, 10f, ForceMode.Impulse);
            Assert.AreEqual(hp, Player.GetPlayerHP());
            yield return null;
            // A frame later the actors list must also still be empty.
            CollectionAssert.IsEmpty(actors);
        }

        [UnityTest]
        public IEnumerator Ragdoll_with_no_room_above_the_body_to_stand_up_the_player_dies()
        {
            yield return EnterMission();
            // A zero-force explosion, only to switch to the ragdoll.
            Player.Explode(Player.GetPlayerID(), Vector3.up, 1f, DamageType.Fire, 0f, ForceMode.Impulse);
            var hips = Player.GetCurrentPlayerPresenter().GetModelHelper().GetBoneTransform(HumanBodyBones.Hips);
            var lid = new GameObject("Lid", typeof(BoxCollider));
            // A 3 × 0.2 × 3 collider is placed 1 m above the hips, and the player must then die
            // with the ragdoll as the only recorded actor.
            lid.GetComponent<BoxCollider>().size = new Vector3(3f, 0.2f, 3f);
            lid.transform.position = hips.position + Vector3.up;
            yield return Until(() => !Player.IsAlive(), 200);
            CollectionAssert.AreEqual(new[] { "RagdollPlayerActor" }, actors);
        }

        [UnityTest]
        public IEnumerator Free_fall_refuses_a_teleport_and_an_explosion_throws_the_faller_into_the_ragdoll()
        {
            yield return EnterMission();
            // From 60 m free fall must refuse a teleport, keeping the player above 50 m.
            Teleport(20f, 60f, 20f);
            yield return Until(() => LastActor == "FreeFallPlayerActor");
            Assert.IsFalse(Teleport(0f, 0f, 0f));
            Assert.Greater(Player.GetPlayerPosition().y, 50f);

            // An explosion must then switch the faller straight to the ragdoll, with no frame in
            // between.
            Player.Explode(Player.GetPlayerID(), Vector3.up, 1f, DamageType.Fire, 0f, ForceMode.Impulse);
            Assert.AreEqual("RagdollPlayerActor", LastActor);
        }
    }
}
