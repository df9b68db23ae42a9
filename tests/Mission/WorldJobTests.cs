/*
 * Play-mode tests of the city around the player: the minimap and world map, ambient sound, props
 * and sector sleep, mesh batching, the player's combined mesh, the tutorial and the quest lines.
 * Each test enters through the menu with EnterMission, which seeds preferences, restarts and
 * continues into Mission0 or the tutorial; ToTheChase adds a finished first quest to that entry.
 * Reading helpers gather state from scene objects, and acting helpers move the player, raise input
 * or hit NPCs. Quest places such as MainStart, TimerStart and MainCar come from the static import
 * of Player.QuestData.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Brarorix.Concept.Global.Tutorial;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Common.YesNo;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.Map;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.TimeScale;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.CommonGameUI.GameMessage;
using Brarorix.Top.Mission.CommonGameUI;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.Inventory;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.PDOManager;
using Brarorix.Top.Mission.Pathfinding;
using Brarorix.Top.Mission.Pickups;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.QuestManager.Tasks;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.RewardUI;
using Brarorix.Top.Mission.SmartCars;
using Brarorix.Top.Mission.Tutorial;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor;
using Brarorix.Top.Mission.Vehicle.Car;
using NUnit.Framework;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;
using UnityEngine.UI;
using UnityEngine;
using static Player.QuestData;

namespace Brarorix.Tests.Mission
{
    public class WorldJobTests : GameTest
    {
        /// <summary>From the menu, the privacy policy accepted on an earlier run (its no-ads offer declined),
        /// into Mission0 (the tutorial saved as passed) or the tutorial, with its city.</summary>
        private IEnumerator EnterMission(bool tutorialPassed = true, System.Action<IPreferenceManager> saved = null)
        {
            yield return StartGame();
            // Seeded preferences go in before the restart, so the game that starts anew loads
            // them, a finished quest included.
            saved?.Invoke(Bean<IPreferenceManager>());
            Bean<IPreferenceManager>().SaveValue("PrivacyPolicyAcceptedKey", true);
            Bean<IPreferenceManager>().SaveValue("TutorialIsPassedKey", tutorialPassed);
            // The fps metric, which the tutorial's end stops, measured on that run too.
            Bean<IPreferenceManager>().SaveValue("FPSMetricPerformed", true);
            // The restart reopens the menu with the keys above already saved.
            yield return Restart();
            // The second button declines the no-ads offer.
            Bean<YesNoView>().SecondButtonClick();
            Bean<MainUIView>().ContinueGameButtonClick();
            yield return Until(() => Bean<ILoadSceneManager>().IsLocationSceneLoaded("SkyscraperCity"));
            // One more frame after the city loads before the test acts.
            yield return null;
        }

        private static T Scene<T>() where T : IBean
        {
            // Resolves from SceneContext.Instance on each call, so it always reads the current
            // scene's service.
            return SceneContext.Instance.GetBean<T>();
        }

        /// <summary>The kinds of the map's shown marks, an arrow named as such.</summary>
        private static List<string> Marks()
        {
            // Marks beyond range show as arrows, their sprite named with "Arrow", such as
            // PlayerHomeArrow.
            return Bean<MapManager>().GetComponentsInChildren<MapIcon>().Select(icon => icon.SpriteRenderer.sprite.name).ToList();
        }

        /// <summary>
        /// The first camera under the map manager draws the map, and its orthographic size is the
        /// zoom.
        /// </summary>
        private static Camera MapCamera => Bean<MapManager>().GetComponentInChildren<Camera>();

        private static IEnumerator Teleport(Vector3 position)
        {
            Scene<IPlayerManager>().TeleportPlayer(position, Quaternion.identity);
            // Tests read state two frames after the move.
            yield return Frames(2);
        }

        /// <summary>The quest that runs, if any.</summary>
        private static Quest Running()
        {
            // SingleOrDefault gives null when no quest has a current task and throws if two have
            // one.
            return Object.FindObjectsOfType<Quest>().SingleOrDefault(quest => quest.CurrentTask != null);
        }

        private static void Raise(InputType type, float value) => Bean<IInputManager>().RaiseInputEvent(type, value);

        /// <summary>A click on the button under the owner, named as the scene names it.</summary>
        private static void Click(Component owner, string name) => owner.GetComponentsInChildren<Button>(true).First(button => button.name == name).onClick.Invoke();

        /// <summary>A finger down and up on the object, to each of its handlers.</summary>
        private static void Press(Component target)
        {
            var data = new PointerEventData();
            // All down handlers run before any up handler, as a single tap would reach them.
            foreach (var handler in target.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(data);
            foreach (var handler in target.GetComponents<IPointerUpHandler>()) handler.OnPointerUp(data);
        }

        /// <summary>The stick held for the seconds: a finger on it moves a little every frame.</summary>
        private static IEnumerator Hold(InputType type, float seconds)
        {
            // Time.deltaTime is scaled time, so the hold counts game seconds.
            for (float held = 0f; held < seconds; held += Time.deltaTime)
            {
                // Alternating 1 and 0.9 makes every frame a change, since input passes on changes
                // only.
                Raise(type, Time.frameCount % 2 == 0 ? 1f : 0.9f);
                yield return null;
            }
            Raise(type, 0f);
        }

        private static bool Driving() => Scene<IPlayerManager>().IsPlayerCarDrive();

        /// <summary>The player stands by the car and presses Interact until seated, drives it north until the
        /// step is done, then brakes to a stop.</summary>
        private static IEnumerator GetInAndDrive(Vector3 car, System.Func<bool> arrived)
        {
            // The player stands 1.5 m east of the car, and Interact stays held until
            // IsPlayerCarDrive reports true, capped at 500.
            yield return Teleport(car + new Vector3(1.5f, 0f, 0f));
            Raise(InputType.Interact, 1f);
            yield return Until(Driving, 500);
            Raise(InputType.Interact, 0f);
            Raise(InputType.VerticalMove, 1f);
            yield return Until(arrived, 1000);
            // Full reverse acts as the brake.
            Raise(InputType.VerticalMove, -1f);
            // Braked until it rolls north no more.
            var last = float.MinValue;
            // The left side reads the old z before the assignment stores the new one. On the first
            // check MinValue loses; after that the wait ends once z rises by no more than 1 mm in
            // a frame, such as 10.5 to 10.5005.
            yield return Until(() => last >= (last = Scene<IPlayerManager>().GetPlayerPosition().z) - 0.001f);
            Raise(InputType.VerticalMove, 0f);
        }

        private static TutorialView Tutorial => Bean<TutorialView>();

        /// <summary>The pointer shown: its panel.</summary>
        private static RectTransform Pointer() => Tutorial.GetComponentsInChildren<RectTransform>().Single(panel => panel.name.EndsWith("Pointer"));

        private static string Pointed() => Pointer().name;

        private static IEnumerable<string> Playing()
        {
            // Names of the clips being played right now.
            return Bean<SoundManager>().GetComponentsInChildren<AudioSource>().Where(source => source.isPlaying).Select(source => source.clip.name);
        }

        [UnityTest]
        public IEnumerator Minimap_shows_the_player_the_quest_starts_and_the_city_icons_in_the_HUD_texture()
        {
            yield return EnterMission();
            Assert.IsTrue(Bean<IMapManager>().IsHaveMap());
            // The HUD's map canvas is the one in Mission0, and its raw image shows the map
            // camera's render texture.
            var hudMap = Object.FindObjectsOfType<MapCanvas>().Single(canvas => canvas.gameObject.scene.name == "Mission0");
            Assert.AreSame(MapCamera.targetTexture, hudMap.GetComponentInChildren<RawImage>(true).texture);
            // "Arrow" is stripped, so a mark shown as an arrow counts as the mark itself; there
            // are four quest starts.
            CollectionAssert.AreEquivalent(new[] { "PlayerIcon", "QuestLine1", "StartQuestPoint", "StartQuestPoint", "StartQuestPoint", "StartQuestPoint",
                "PlayerHome", "HelicopterPlace", "TankPlace" }, Marks().Select(mark => mark.Replace("Arrow", "")));
            // Fails the test if any unexpected message was logged.
            LogAssert.NoUnexpectedReceived();
        }

        [UnityTest]
        public IEnumerator A_mark_left_unrefreshed_goes_back_to_the_pool_and_one_past_the_range_shows_an_arrow()
        {
            yield return EnterMission();
            // At the start the home is out of range, shown as an arrow.
            CollectionAssert.Contains(Marks(), "PlayerHomeArrow");
            CollectionAssert.Contains(Marks(), "QuestLine1");

            // The quest started there stops showing its start; the home is now in range.
            yield return Teleport(MainStart);
            // After 0.6 s the started quest's mark, no longer refreshed, has gone back to the
            // pool.
            yield return Seconds(0.6f);
            CollectionAssert.DoesNotContain(Marks(), "QuestLine1");
            CollectionAssert.Contains(Marks(), "PlayerHome");
        }

        [UnityTest]
        public IEnumerator The_world_map_zooms_between_50_and_350_its_play_button_resumes_and_a_city_unload_clears_its_static_icons()
        {
            yield return EnterMission();
            Click(Object.FindObjectOfType<CommonGameView>(), "MapClick");
            Raise(InputType.MapZoom, 1f);
            yield return Frames(60);
            // Sixty frames of zoom in either direction reach the bounds and hold there: 350 out,
            // 50 in.
            Assert.AreEqual(350f, MapCamera.orthographicSize);
            Raise(InputType.MapZoom, -1f);
            yield return Frames(60);
            Assert.AreEqual(50f, MapCamera.orthographicSize);
            Click(Bean<MapView>(), "PlayButtonClick");
            // The play button closes the map and lifts the pause.
            Assert.IsFalse(Bean<MapView>().gameObject.activeSelf || Bean<ITimeScaleManager>().IsPause());
            Assert.IsTrue(Object.FindObjectOfType<CommonGameView>().gameObject.activeInHierarchy);

            Bean<ILoadSceneManager>().UnloadScene("SkyscraperCity");
            yield return Until(() => !Bean<ILoadSceneManager>().IsLocationSceneLoaded("SkyscraperCity"));
            // Once the city scene unloads, the static icons for the home and the tank place are
            // gone.
            CollectionAssert.IsEmpty(Marks().Where(mark => mark.StartsWith("PlayerHome") || mark.StartsWith("TankPlace")));
        }

        [UnityTest]
        public IEnumerator World_map_click_on_the_main_line_shows_its_quest_and_start_runs_it()
        {
            yield return EnterMission();
            // Pause first; the world map opens from the main panel's map button.
            Click(Object.FindObjectOfType<CommonGameView>(), "OnPause");
            Click(Bean<MainUIView>(), "mapButton");
            yield return null;

            // A click where the main line's mark is drawn: its place in the map's rect.
            var view = Bean<MapView>();
            var rect = (RectTransform)view.transform.Find("mapRectTransform");
            // The viewport point is recentred on (0.5, 0.5) and scaled by the rect's size, then
            // added to the rect's position. Viewport (0.75, 0.5) on an 800 × 600 rect lands 200 px
            // right of its position.
            var onMap = (Vector2)MapCamera.WorldToViewportPoint(MainStart) - new Vector2(0.5f, 0.5f);
            var screen = (Vector2)rect.position + Vector2.Scale(onMap, rect.rect.size);
            rect.GetComponent<EventTrigger>().OnPointerClick(new PointerEventData { position = screen, pressPosition = screen });
            // The quest card shows the main line's name, "The ride".
            CollectionAssert.Contains(view.GetComponentsInChildren<Text>().Where(text => text.name == "nameText").Select(text => text.text), "The ride");

            Click(view, "StartMissionButonClick");
            yield return null;
            // Starting from the card runs the main line's first quest.
            Assert.AreEqual("MainLine0/Quest0", Running().GetQuestId());
            LogAssert.NoUnexpectedReceived();
        }

        [UnityTest]
        public IEnumerator Ambient_plays_the_city_then_crossfades_to_the_park_in_its_box_and_the_beach_nearest_it()
        {
            yield return EnterMission();
            yield return Seconds(0.5f);
            // At the start only the city ambient plays.
            CollectionAssert.AreEqual(new[] { "Ambient/City" }, Playing().Where(name => name.StartsWith("Ambient")));

            yield return Teleport(new Vector3(-70f, 0f, -45f));
            // 6.5 s allows the crossfade to finish before the check: the park's box at (-70, -45)
            // plays its own track, and the beach point at (60, -90) plays the nearest, the beach.
            yield return Seconds(6.5f);
            CollectionAssert.AreEqual(new[] { "Ambient/CityPark1" }, Playing().Where(name => name.StartsWith("Ambient")));
            yield return Teleport(new Vector3(60f, 0f, -90f));
            yield return Seconds(6.5f);
            CollectionAssert.AreEqual(new[] { "Ambient/Beach" }, Playing().Where(name => name.StartsWith("Ambient")));
            LogAssert.NoUnexpectedReceived();
        }

        [UnityTest]
        public IEnumerator Props_near_the_player_stand_far_ones_wait_and_an_explosion_looses_one_once_until_its_sector_sleeps()
        {
            yield return EnterMission();
            // Sorted by name and including inactive ones, so the two near props stand and the two
            // far ones wait inactive.
            var crates = Object.FindObjectsOfType<PseudoDynamicObject>(true).OrderBy(crate => crate.name).ToArray();
            CollectionAssert.AreEqual(new[] { true, true, false, false }, crates.Select(crate => crate.gameObject.activeSelf));

            var crate = crates[0];
            var place = crate.transform.position;
            // A grenade 2 m from the first prop looses it: the next frame it has a rigidbody, one
            // effect at its place and one plastic hit.
            Scene<IExplosionManager>().InitExplosion(ExplosionType.Grenade, place + new Vector3(0f, 0f, 2f));
            yield return null;
            Assert.IsNotNull(crate.GetComponent<Rigidbody>());
            Assert.AreEqual(1, Object.FindObjectsOfType<SimplePSController>().Count(vfx => vfx.transform.position == place));
            Assert.AreEqual(1, Playing().Count(name => name == "Environment/PlasticHit"));

            // Its sector sleeps while the player is away, and wakes with the prop static in its place.
            yield return Teleport(new Vector3(200f, 0f, 200f));
            yield return Seconds(1.5f);
            // 1.5 s after moving 200 m off, the prop's sector sleeps and the prop is inactive.
            Assert.IsFalse(crate.gameObject.activeSelf);
            yield return Teleport(Vector3.zero);
            yield return Seconds(1.5f);
            Assert.IsTrue(crate.gameObject.activeSelf);
            // On wake it stands again without a rigidbody, in the exact place it had before the
            // blast.
            Assert.IsNull(crate.GetComponent<Rigidbody>());
            Assert.AreEqual(place, crate.transform.position);
        }

        [UnityTest]
        public IEnumerator Batching_gives_globals_one_mesh_per_material_and_sector_objects_one_per_sector_and_material()
        {
            yield return EnterMission();
            Mesh MeshOf(string name) => GameObject.Find(name).GetComponent<MeshFilter>().sharedMesh;
            // Same-material globals share one mesh; the bridge has its own, with 3 vertices.
            Assert.AreSame(MeshOf("Tower1"), MeshOf("Tower2"));
            Assert.AreNotSame(MeshOf("Tower1"), MeshOf("Bridge"));
            Assert.AreEqual(3, MeshOf("Bridge").vertices.Length);
            // Benches share a mesh and kiosks share one, while bench, kiosk and tower each keep
            // separate meshes.
            Assert.AreSame(MeshOf("Bench1"), MeshOf("Bench2"));
            Assert.AreSame(MeshOf("Kiosk1"), MeshOf("Kiosk2"));
            Assert.AreNotSame(MeshOf("Bench1"), MeshOf("Kiosk1"));
            Assert.AreNotSame(MeshOf("Bench1"), MeshOf("Tower1"));
        }

        [UnityTest]
        public IEnumerator A_frame_after_dressing_the_player_has_one_skinned_mesh_per_material_and_a_new_cloth_redoes_it()
        {
            yield return EnterMission();
            yield return Frames(2);
            var model = Object.FindObjectOfType<ComplexPlayerPresenter>().GetComponentInChildren<PlayerModelHelper>();
            SkinnedMeshRenderer[] Shown() => model.GetComponentsInChildren<SkinnedMeshRenderer>().Where(part => part.enabled).ToArray();
            // Two frames after entry the only enabled skinned mesh is PlayerSkin; every other one
            // is disabled.
            Assert.AreEqual(new[] { "PlayerSkin" }, Shown().Select(part => part.name));
            var combined = Shown()[0];
            Assert.AreEqual(model.GetComponentsInChildren<SkinnedMeshRenderer>().Length - 1, model.GetComponentsInChildren<SkinnedMeshRenderer>().Count(part => !part.enabled));

            Bean<IStorageManager>().SetItemCount("Cloth/Jacket", 1);
            Bean<ISlotsManager>().EquipItem("Cloth/Jacket");
            yield return Frames(2);
            Assert.AreEqual(new[] { "PlayerSkin" }, Shown().Select(part => part.name));
            // Unity's == reports a destroyed object as null, so the old combined mesh was
            // destroyed and a new PlayerSkin built for the jacket.
            Assert.IsTrue(combined == null);
        }

        [UnityTest]
        public IEnumerator Tutorial_points_at_each_step_follows_its_quest_and_its_end_leads_to_the_game()
        {
            yield return EnterMission(false);
            int ends = 0;
            // Counts tutorial ends heard in the global event context.
            Bean<ITutorialManager>().AddListener<TutorialScenarioEndEvent>(_ => ends++, EventContextType.Global);
            yield return Seconds(0.3f);
            var stick = Object.FindObjectOfType<InputTutorialAgent>();
            Assert.AreEqual("ForMovePointer", Pointed());
            // The move pointer's image sits where the stick is.
            Assert.AreEqual(stick.transform.localPosition, Pointer().GetComponentInChildren<Image>().transform.localPosition);
            yield return Hold(InputType.HorizontalMove, 1.1f);

            // The walk done, the quest's car waits; its button's press hides the text until the quest moves on.
            yield return Teleport(Running().CurrentTask.transform.position);
            yield return Teleport(TutorialCar + new Vector3(1.5f, 0f, 0f));
            Assert.AreEqual("ForDrivingPointer", Pointed());
            Press(Object.FindObjectsOfType<ClickTutorialAgent>().Single(agent => agent.GetAgentKey() == "Tutorial/GetInCar"));
            // Pressing the get-in agent hides the description until the drive reaches
            // GetOutToPointTask.
            Assert.IsFalse(Tutorial.transform.Find("descriptionPanel").gameObject.activeSelf);
            yield return GetInAndDrive(TutorialCar, () => Running().CurrentTask is GetOutToPointTask);
            Assert.IsTrue(Tutorial.transform.Find("descriptionPanel").gameObject.activeSelf);

            Press(Object.FindObjectsOfType<ClickTutorialAgent>().Single(agent => agent.GetAgentKey() == "Tutorial/GetOutFromCar"));
            // The get-out press ends the scenario exactly once; Interact then leads on to
            // Mission0.
            Assert.AreEqual(1, ends);
            Raise(InputType.Interact, 1f);
            yield return Until(() => SceneManager.GetSceneByName("Mission0").isLoaded);
            LogAssert.NoUnexpectedReceived();
        }

        [UnityTest]
        public IEnumerator Tutorial_ignores_a_stray_agent_offers_its_skip_after_15_idle_seconds_and_skipping_leads_to_the_game()
        {
            yield return EnterMission(false);
            yield return Seconds(0.3f);
            // An agent reported out of turn leaves the tutorial on its move step.
            Bean<ITutorialManager>().TutorialAgentProcessed(Object.FindObjectsOfType<ClickTutorialAgent>(true).Single(agent => agent.GetAgentKey() == "Tutorial/GetOutFromCar"));
            Assert.AreEqual("ForMovePointer", Pointed());

            var skip = Tutorial.transform.Find("gameTutorialSkipButton").gameObject;
            yield return Seconds(14f);
            // The skip stays hidden at 14 s and shows by 15.5 s, around the 15 idle seconds in the
            // test's name.
            Assert.IsFalse(skip.activeSelf);
            yield return Seconds(1.5f);
            Assert.IsTrue(skip.activeSelf);
            skip.GetComponent<Button>().onClick.Invoke();
            yield return Until(() => SceneManager.GetSceneByName("Mission0").isLoaded);
            LogAssert.NoUnexpectedReceived();
        }

        /// <summary>The texts of the messages the HUD shows.</summary>
        private static IEnumerable<string> Messages()
        {
            // The texts of every in-game message found in the scene.
            return Object.FindObjectsOfType<InGameMessage>().SelectMany(message => message.GetComponentsInChildren<Text>()).Select(text => text.text);
        }

        [UnityTest]
        public IEnumerator Quest_timer_runs_through_a_wait_restarts_shorter_and_failing_it_shows_the_fail_message()
        {
            yield return EnterMission();
            var quests = Scene<IQuestManager>();
            yield return Teleport(TimerStart);
            Assert.IsInstanceOf<EmptyWaitTask>(Running().CurrentTask);
            Assert.IsTrue(quests.GetQuestTimer(out var left));
            // The quest opens on a wait with 10 s on its timer.
            Assert.AreEqual(10f, left, 0.1f);
            // Off the start, so the failed quest is not taken again at once.
            yield return Teleport(TimerStart + new Vector3(0f, 0f, 5f));
            yield return Seconds(1.85f);
            Assert.IsInstanceOf<EmptyWaitTask>(Running().CurrentTask);

            // Past the wait the timer was stopped and set again, to 5 s, which run out on the way.
            yield return Seconds(0.2f);
            Assert.IsInstanceOf<MoveToTask>(Running().CurrentTask);
            Assert.IsTrue(quests.GetQuestTimer(out left));
            Assert.That(left, Is.InRange(4.5f, 5f));
            yield return Seconds(5f);
            // Once the 5 s run out, no quest runs, no timer is left and "Quest failed" shows.
            Assert.IsNull(Running());
            Assert.IsFalse(quests.GetQuestTimer(out _));
            CollectionAssert.Contains(Messages(), "Quest failed");
        }

        [UnityTest]
        public IEnumerator State_quest_arms_the_player_keeps_his_hp_clears_the_stars_and_plays_its_scene_paused_without_ui()
        {
            yield return EnterMission();
            var player = Scene<IPlayerManager>();
            // 100 criminal points give at least one star.
            Scene<IPoliceManager>().ChangeCriminalPoints(100);
            Assert.Greater(Scene<IPoliceManager>().CurrentCriminalStars(), 0);
            yield return Teleport(StateStart);
            yield return Until(() => Running() != null);
            Assert.AreEqual("Weapon/QuestPistol", Scene<IInventoryManager>().GetCurrentWeaponInfo().GetName());
            Scene<IUniversalDialer>().Dial<IHitReceiverManager>(player.GetPlayerID()).Hit(player.GetPlayerID(), -1, 30f, DamageType.Bullet, StateStart, Vector3.forward);
            // During the state quest a 30-point hit leaves HP at max, and the stars are cleared.
            Assert.AreEqual(player.GetPlayerMaxHP(), player.GetPlayerHP());
            Assert.AreEqual(0, Scene<IPoliceManager>().CurrentCriminalStars());
            // Its scene plays with time scale 0 and the HUD hidden.
            Assert.AreEqual(0f, Time.timeScale);
            Assert.IsFalse(Object.FindObjectOfType<CommonGameView>(true).gameObject.activeSelf);

            // Scaled waits would not end at time scale 0, so the wait uses real time.
            yield return new WaitForSecondsRealtime(1.1f);
            Assert.AreEqual(1f, Time.timeScale);
            Assert.IsTrue(Object.FindObjectOfType<CommonGameView>(true).gameObject.activeSelf);
            // After the scene the quest pistol is taken back and the quest counts as finished.
            Assert.AreNotEqual("Weapon/QuestPistol", Scene<IInventoryManager>().GetCurrentWeaponInfo().GetName());
            Assert.IsTrue(Scene<IQuestManager>().IsQuestFinished("IncidentalLine2/Quest0"));
            LogAssert.NoUnexpectedReceived();
        }

        /// <summary>The pooled start markers standing, by place.</summary>
        private static IEnumerable<Vector3> Markers()
        {
            // FindObjectsOfType skips inactive objects, so markers back in the pool are not
            // returned.
            return Object.FindObjectsOfType<Transform>().Where(t => t.name == "startPointPrefab(Clone)").Select(t => t.position);
        }

        [UnityTest]
        public IEnumerator A_quest_line_starts_its_quest_at_its_marker_and_its_end_pays_saves_and_offers_the_next()
        {
            yield return EnterMission();
            var money = Bean<IStorageManager>().GetItemCount("Currency/Money");
            CollectionAssert.Contains(Markers(), MainStart);
            yield return Teleport(MainStart);
            Assert.AreEqual("MainLine0/Quest0", Running().GetQuestId());
            // While a quest runs, no start marker stands.
            CollectionAssert.IsEmpty(Markers());

            Scene<IQuestManager>().CompleteCurrentQuest();
            yield return null;
            // Completing it saves the quest as finished, 10 experience and 100 money, shows the
            // reward, and offers the chase in its place.
            CollectionAssert.Contains(Bean<IPreferenceManager>().LoadValue("FinishedQuests", new HashSet<string>()), "MainLine0/Quest0");
            Assert.AreEqual(10f, Bean<IPreferenceManager>().LoadValue("PlayerExperience", 0f));
            Assert.AreEqual(money + 100, Bean<IStorageManager>().GetItemCount("Currency/Money"));
            Assert.IsTrue(Object.FindObjectOfType<RewardView>(true).gameObject.activeSelf);
            CollectionAssert.Contains(Markers(), ChaseStart);
            CollectionAssert.DoesNotContain(Markers(), MainStart);
        }

        [UnityTest]
        public IEnumerator Death_fails_a_quest_that_forbids_it_freeing_its_car_and_showing_its_start_again()
        {
            yield return EnterMission();
            var quests = Scene<IQuestManager>();
            yield return Teleport(MainStart);
            yield return Teleport(Running().CurrentTask.transform.position);
            Assert.IsInstanceOf<GetIntoSpawnedCarTask>(Running().CurrentTask);
            var car = quests.GetIDSpawnedQuestCar();
            // The quest's spawned car is known to the smart car manager by its id.
            Assert.IsTrue(Scene<ISmartCarManager>().IsContainsID(car));

            Scene<IPlayerManager>().CallDie();
            yield return null;
            Assert.IsNull(Running());
            // Death ends the quest, resets the car id to -1 and shows the start again.
            Assert.AreEqual(-1, quests.GetIDSpawnedQuestCar());
            CollectionAssert.Contains(Markers(), MainStart);
        }

        [UnityTest]
        public IEnumerator A_saved_quest_is_not_offered_and_a_repeatable_one_stays_offered_counting_its_runs()
        {
            yield return EnterMission(saved: prefs => prefs.SaveValue("FinishedQuests", new HashSet<string> { "MainLine0/Quest0" }));
            // A quest saved as finished gets no marker; the next one in the line does.
            CollectionAssert.DoesNotContain(Markers(), MainStart);
            CollectionAssert.Contains(Markers(), ChaseStart);

            yield return Teleport(MassacreStart);
            yield return Until(() => Running() != null);
            Scene<IQuestManager>().CompleteCurrentQuest();
            // Stepping 5 m off keeps the repeatable quest from being taken again at once; its
            // marker returns and its run count is 1.
            yield return Teleport(MassacreStart + new Vector3(0f, 0f, 5f));
            CollectionAssert.Contains(Markers(), MassacreStart);
            Assert.AreEqual(1, Bean<IPreferenceManager>().LoadValue("Repeatable/ParkMassacre", 0));
        }

        [UnityTest]
        public IEnumerator A_quest_actor_appears_only_once_the_player_is_over_20_m_off()
        {
            yield return EnterMission();
            var quests = Scene<IQuestManager>();
            yield return Frames(5);
            // The actor is not ready while the player is near; 21 m from its spawn, over the 20 m,
            // it is.
            Assert.IsFalse(quests.IsQuestActorAllRight(0));
            yield return Teleport(ActorSpawn + new Vector3(0f, 0f, 21f));
            Assert.IsTrue(quests.IsQuestActorAllRight(0));
        }

        /// <summary>The main line's first quest up to its car: the start, then the walk's end.</summary>
        private static IEnumerator ToTheMainCar()
        {
            yield return Teleport(MainStart);
            // The first task's place is the walk's end, next to the main car.
            yield return Teleport(Running().CurrentTask.transform.position);
        }

        [UnityTest]
        public IEnumerator The_ride_quest_walks_gets_in_drives_gets_out_at_its_point_and_gets_back_in()
        {
            yield return EnterMission();
            yield return ToTheMainCar();
            Assert.IsInstanceOf<GetIntoSpawnedCarTask>(Running().CurrentTask);
            yield return GetInAndDrive(MainCar, () => Running().CurrentTask is GetOutToPointTask);

            Raise(InputType.Interact, 1f);
            // Interact at the point leaves the car and moves the quest to GetIntoCarTask, and
            // getting back in finishes it.
            yield return Until(() => !Driving() && Running().CurrentTask is GetIntoCarTask, 200);
            Raise(InputType.Interact, 0f);
            yield return Frames(2);
            Raise(InputType.Interact, 1f);
            yield return Until(() => Scene<IQuestManager>().IsQuestFinished("MainLine0/Quest0"), 500);
            Assert.IsTrue(Driving());
            LogAssert.NoUnexpectedReceived();
        }

        [UnityTest]
        public IEnumerator Leaving_the_car_on_the_way_or_past_the_point_or_wearing_it_to_1_percent_fails_the_ride()
        {
            yield return EnterMission();
            yield return ToTheMainCar();
            // The arrival check is true at once, so the player leaves before reaching the point,
            // which fails the ride.
            yield return GetInAndDrive(MainCar, () => true);
            Raise(InputType.Interact, 1f);
            yield return Until(() => Running() == null, 200);
            Raise(InputType.Interact, 0f);

            yield return ToTheMainCar();
            yield return GetInAndDrive(MainCar, () => Running().CurrentTask is GetOutToPointTask);
            // Two more seconds of throttle take the car past the point, and leaving there fails
            // the ride too.
            Raise(InputType.VerticalMove, 1f);
            yield return Seconds(2f);
            Raise(InputType.Interact, 1f);
            yield return Until(() => Running() == null, 200);
            Raise(InputType.Interact, 0f);

            yield return ToTheMainCar();
            yield return GetInAndDrive(MainCar, () => true);
            var car = Scene<IQuestManager>().GetIDSpawnedQuestCar();
            // A hit of 99.5% of max HP leaves the car under 1%, which fails the quest while the
            // player still drives.
            Scene<IUniversalDialer>().Dial<IHitReceiverManager>(car).Hit(car, -1, Scene<ICarPlayerActor>().GetVehicleMaxHP() * 0.995f, DamageType.Simple, MainCar, Vector3.down);
            Assert.IsNull(Running());
            Assert.IsTrue(Driving());
        }

        /// <summary>The quest's NPCs standing, by id.</summary>
        private static int[] QuestNPCs()
        {
            // Ids of presenters the quest manager counts as quest NPCs, each listed once.
            return Object.FindObjectsOfType<BaseNPCPresenter>().Select(npc => npc.ID).Where(Scene<IQuestManager>().IsIDQuestNPC).Distinct().ToArray();
        }

        /// <summary>A lethal hit on the NPC, from the attacker.</summary>
        private static void Kill(int npc, int attacker)
        {
            // A 1000-point bullet hit taken as lethal.
            Scene<IUniversalDialer>().Dial<IHitReceiverManager>(npc).Hit(npc, attacker, 1000f, DamageType.Bullet, Vector3.up, Vector3.forward);
        }

        /// <summary>The player walks onto the dropped notebook.</summary>
        private static IEnumerator PickNotebook()
        {
            // Single needs exactly one notebook pickup standing.
            yield return Teleport(Object.FindObjectsOfType<PickupObject>().Single(pickup => pickup.name.StartsWith(Notebook)).transform.position);
        }

        [UnityTest]
        public IEnumerator Fight_quest_spawns_gangsters_the_player_kills_the_last_drops_the_notebook_and_its_pick_ends_it()
        {
            yield return EnterMission();
            var player = Scene<IPlayerManager>().GetPlayerID();
            yield return Teleport(FightStart);
            var pair = QuestNPCs();
            // The fight spawns a pair, and the first kill keeps the kill task; after the second
            // the quest moves on to collecting.
            Assert.AreEqual(2, pair.Length);
            Kill(pair[0], player);
            Assert.IsInstanceOf<KillQuestNPCTask>(Running().CurrentTask);
            Kill(pair[1], player);
            Assert.IsInstanceOf<CollectItemFromCustomNPCTask>(Running().CurrentTask);

            // One quest NPC remains, the carrier; killing him drops the notebook, and picking it
            // up ends the quest with its crate put away and no quest NPCs left.
            Kill(QuestNPCs().Single(), player);
            yield return PickNotebook();
            Assert.IsTrue(Scene<IQuestManager>().IsQuestFinished("IncidentalLine0/Quest0"));
            Assert.IsFalse(Object.FindObjectsOfType<Transform>(true).Single(t => t.name == "QuestCrate(Clone)").gameObject.activeSelf);
            CollectionAssert.IsEmpty(QuestNPCs());
        }

        [UnityTest]
        public IEnumerator Park_massacre_counts_only_the_players_kills()
        {
            yield return EnterMission();
            var npcs = Scene<INPCManager>();
            yield return Teleport(MassacreStart);
            yield return Until(() => Running() != null);
            // A kill with attacker -1 does not count; a kill by the player moves the quest on.
            Kill(npcs.SpawnSmartNPC(Gangster, MassacreStart + new Vector3(0f, 0f, 10f), Quaternion.identity), -1);
            Assert.IsInstanceOf<KillNPCFactionTask>(Running().CurrentTask);
            Kill(npcs.SpawnSmartNPC(Gangster, MassacreStart + new Vector3(3f, 0f, 10f), Quaternion.identity), Scene<IPlayerManager>().GetPlayerID());
            Assert.IsInstanceOf<CollectItemFromNPCFactionTask>(Running().CurrentTask);
        }

        /// <summary>Mission0 past the ride, at the chase's start with its crewed car.</summary>
        private IEnumerator ToTheChase()
        {
            yield return EnterMission(saved: prefs => prefs.SaveValue("FinishedQuests", new HashSet<string> { "MainLine0/Quest0" }));
            yield return Teleport(ChaseStart);
        }

        /// <summary>
        /// Single finds the car whose id matches the quest's enemy car, and throws once that id has
        /// been reset to -1.
        /// </summary>
        private static Transform EnemyCar() => Object.FindObjectsOfType<ComplexCarPresenter>().Single(car => car.ID == Scene<IQuestManager>().GetIDSpawnedEnemyCar()).transform;

        [UnityTest]
        public IEnumerator Chase_quest_marks_the_crewed_car_which_drives_its_way_and_ends_it_at_the_last_waypoint_then_the_player_gets_away_from_another()
        {
            yield return ToTheChase();
            var quests = Scene<IQuestManager>();
            Assert.IsTrue(Scene<ISmartCarManager>().GetNPCInVehicle(quests.GetIDSpawnedEnemyCar(), out var crew));
            // The enemy car carries one NPC, and the red arrow stands on it.
            Assert.AreEqual(1, crew.Count);
            var arrow = ((Component)quests).transform.Find("redArrow");
            Assert.IsTrue(arrow.gameObject.activeSelf);
            Assert.AreEqual(EnemyCar().position, arrow.position);

            // The player follows 5 m behind the car until it reaches its last waypoint.
            for (int i = 0; i < 500 && !(Running().CurrentTask is AvoidingChaseCarTask); i++)
            {
                Scene<IPlayerManager>().TeleportPlayer(EnemyCar().position + new Vector3(0f, 0f, -5f), Quaternion.identity);
                yield return null;
            }
            Assert.IsInstanceOf<AvoidingChaseCarTask>(Running().CurrentTask);
            yield return Seconds(1f);
            Assert.IsInstanceOf<AvoidingChaseCarTask>(Running().CurrentTask);
            // 31 m back from the car ends the quest as finished.
            yield return Teleport(EnemyCar().position + new Vector3(0f, 0f, -31f));
            Assert.IsTrue(quests.IsQuestFinished("MainLine0/Quest1"));
        }

        [UnityTest]
        public IEnumerator Chase_fails_when_the_player_is_60_m_off_or_gets_in_the_car_which_then_flees()
        {
            yield return ToTheChase();
            var arrow = ((Component)Scene<IQuestManager>()).transform.Find("redArrow").gameObject;
            var fled = Scene<IQuestManager>().GetIDSpawnedEnemyCar();
            // 60 m back fails the chase: the arrow hides and the enemy car id resets.
            yield return Teleport(EnemyCar().position + new Vector3(0f, 0f, -60f));
            Assert.IsNull(Running());
            Assert.IsFalse(arrow.activeSelf);
            Assert.AreEqual(-1, Scene<IQuestManager>().GetIDSpawnedEnemyCar());
            // Released, it drives off to a sector asleep.
            var way = new List<Vector3>();
            // The released car's path request is polled until it answers, capped at 200; its last
            // point lies in a sleeping sector.
            yield return Until(() => Scene<IPathfindManager>().GetPointsFromPathRequest(fled, ref way), 200);
            Assert.IsFalse(Scene<ISectorManager>().IsInActiveSector(way.Last()));

            yield return Teleport(ChaseStart);
            var car = EnemyCar();
            // Getting into the crewed car at a new start fails the chase too.
            yield return GetInAndDrive(car.position, () => true);
            Assert.IsNull(Running());
        }
    }
}
