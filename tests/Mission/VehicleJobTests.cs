/*
 * Play-mode tests for the mission's vehicles: parked and crewed smart cars, traffic and police,
 * pathfinding, the car road map, tanks and helicopters, wrecks and the balloon attacher. Each test
 * first enters Mission0 through EnterMission, then spawns vehicles through the scene-context
 * managers, drives the player by raising input events on the global input manager, and checks the
 * vehicle presenters found in the scene by their IDs. Scene<T> and the properties built on it look
 * the bean up again on each call, and every test calls them only after EnterMission has loaded the
 * mission. Vehicle IDs returned by the spawn helpers are the keys that tie managers, presenters
 * and hits together.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MenuUI.Options.Common;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Aerostat;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.CarUI;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Pathfinding;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.RoadMapMaker;
using Brarorix.Top.Mission.RoadSystem;
using Brarorix.Top.Mission.SmartCars;
using Brarorix.Top.Mission.SpecialVehicle;
using Brarorix.Top.Mission.TrafficManager;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.AerostatAttacher;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.Vehicle.Car;
using Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor;
using Brarorix.Top.Mission.Vehicle.Car.Actor.GoToCarPlayerActor;
using Brarorix.Top.Mission.Vehicle.Helicopter;
using Brarorix.Top.Mission.Vehicle.Tank;
using Brarorix.Top.Mission.Vehicle.Tank.TankPlayerActor;
using Brarorix.Top.Mission.VehicleControl;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
using Data = Player.VehicleData;
using Location = Player.LocationScene;
using Regex = System.Text.RegularExpressions.Regex;

namespace Brarorix.Tests.Mission
{
    /// <summary>
    /// Tests share the Lot parking spot and the helpers below; each test builds its own vehicles
    /// after entering the mission.
    /// </summary>
    public class VehicleJobTests : GameTest
    {
        /// <summary>Every sound and effect the vehicles set off has its entry.</summary>
        protected override string[] Unwanted => NoEntry;

        /// <summary>Where the tests park their vehicles: west of the spawn, facing north.</summary>
        private static readonly Vector3 Lot = new Vector3(-20f, 0f, 0f);

        /// <summary>
        /// Resolves a bean from the current scene context, unlike Bean&lt;T&gt;, which the tests
        /// use for global services such as preferences, input and scene loading.
        /// </summary>
        private static T Scene<T>() where T : IBean => SceneContext.Instance.GetBean<T>();

        /// <summary>
        /// Resolved anew on every access, so the property follows whatever scene context is
        /// current, including after Restart.
        /// </summary>
        private static ISmartCarManager SmartCars => Scene<ISmartCarManager>();

        private static IPlayerManager Player => Scene<IPlayerManager>();

        /// <summary>
        /// Feeds an input event straight into the input manager, standing in for the player's
        /// controls; a value of 1 presses, 0 releases.
        /// </summary>
        private static void Raise(InputType type, float value) => Bean<IInputManager>().RaiseInputEvent(type, value);

        /// <summary>The program's way into Mission0: the menu, past the tutorial, opens the scene view
        /// (settle: the mission runs two frames more).</summary>
        private static IEnumerator EnterMission(bool start = true, bool settle = true)
        {
            // The joystick test passes false because it has already started the game and restarted
            // it before entering the mission.
            if (start)
            {
                yield return StartGame();
            }
            // The flag is saved before OpenSceneView so that the scene view leads to Mission0, as
            // asserted below, rather than to the tutorial.
            Bean<IPreferenceManager>().SaveValue("TutorialIsPassedKey", true);
            Bean<ICanvasManager>().OpenSceneView();
            // Only the location is awaited; the mission scene is then asserted as already loaded
            // by that point.
            yield return Until(() => Bean<ILoadSceneManager>().IsLocationSceneLoaded("SkyscraperCity"));
            Assert.IsTrue(Bean<ILoadSceneManager>().IsMissionSceneLoaded("Mission0"));
            if (settle)
            {
                // The traffic test skips these frames so it can park cars on the spawners before
                // traffic starts to spawn.
                yield return Frames(2);
            }
        }

        /// <summary>
        /// Returns null when no active presenter of type T has the ID and throws if two do, so a
        /// stray duplicate fails the test.
        /// </summary>
        private static T Presenter<T>(int id) where T : Component, IVehiclePresenter
        {
            return Object.FindObjectsOfType<T>().SingleOrDefault(p => p.ID == id);
        }

        /// <summary>
        /// With no crew the car is spawned empty; each crew string is one NPC to seat. Identity
        /// rotation is what makes the cars face north.
        /// </summary>
        private static int ParkCar(Vector3 position, params string[] crew)
        {
            return SmartCars.SpawnSmartCar(Data.Sedan, crew, position, Quaternion.identity);
        }

        /// <summary>
        /// The spawn call hands no ID back, so the ID is recovered from the one presenter sitting
        /// exactly on the spawn position; Single throws if none or several are there.
        /// </summary>
        private static int SpawnSpecial(string name, Vector3 position)
        {
            var point = new GameObject("SpawnPoint").transform;
            point.position = position;
            Scene<ISpecialVehicleManager>().SpawnSpecialVehicle(name, point);
            return Object.FindObjectsOfType<MonoBehaviour>().OfType<IVehiclePresenter>().Single(p => p.GetPosition() == position).ID;
        }

        /// <summary>The player stands by the vehicle, in its source's trigger, and presses Interact.</summary>
        private static IEnumerator GetIn(Vector3 vehicle, System.Func<bool> seated)
        {
            // The player is placed 1.5 east of the vehicle's position, which is inside its trigger
            // for the cars and special vehicles used here.
            Player.TeleportPlayer(vehicle + new Vector3(1.5f, 0f, 0f), Quaternion.identity);
            // A few frames let the physics trigger notice the player before Interact is pressed.
            yield return Frames(3);
            // A release then a press, so a fresh press is raised even if Interact was left held by
            // an earlier step.
            Raise(InputType.Interact, 0f);
            Raise(InputType.Interact, 1f);
            yield return Until(seated, 500);
            // Released once seated, so the next Interact press, used to get out, registers as a
            // new press.
            Raise(InputType.Interact, 0f);
        }

        /// <summary>
        /// The player counts as driving while the car player actor runs; OnFoot below does the same
        /// for the default on-foot actor.
        /// </summary>
        private static bool Driving() => !Scene<ICarPlayerActor>().IsStopped();

        private static bool OnFoot() => !Scene<IDefaultPlayerActor>().IsStopped();

        private static void Hit(int id, Vector3 position, Vector3 direction, float damage)
        {
            // The dialer routes the ID to whichever hit receiver manager owns it, so one helper
            // hits smart cars, traffic, tanks and balloons alike.
            Scene<IUniversalDialer>().Dial<IHitReceiverManager>(id).Hit(id, -1, damage, DamageType.Bullet, position, direction);
        }

        /// <summary>
        /// FindObjectsOfType skips inactive objects, so traffic cars switched off after a hit drop
        /// out of this list.
        /// </summary>
        private static IEnumerable<SimpleCarPresenter> Traffic() => Object.FindObjectsOfType<SimpleCarPresenter>();

        [UnityTest]
        public IEnumerator Smart_car_seats_its_crew_and_a_hit_through_a_passenger_spares_the_car_but_one_beside_him_wrecks_it()
        {
            yield return EnterMission();
            var id = ParkCar(Lot, "NPC/SimpleMan1", "NPC/SimpleMan1");
            // One frame lets the crew be seated before the doors and NPCs are inspected.
            yield return null;
            var doors = Presenter<ComplexCarPresenter>(id).GetVehicleDoors();
            Assert.IsTrue(SmartCars.GetNPCInVehicle(id, out var crew));
            Assert.AreEqual(2, crew.Count);
            // Each door's sit position has an NPC presenter below it, so both crew members are
            // seated, one per door.
            Assert.IsTrue(doors.All(door => door.GetSitPosition().GetComponentInChildren<TransportNPCPresenter>() != null));

            // A 1000-damage shot straight down 3 above door 1's seat kills its passenger without
            // destroying the car.
            Hit(id, doors[1].GetSitPosition().position + Vector3.up * 3f, Vector3.down, 1000f);
            Assert.IsTrue(SmartCars.IsContainsID(id));
            SmartCars.GetNPCInVehicle(id, out var living);
            // Only crew[0] survives, so crew[1] was the one seated at door 1.
            CollectionAssert.AreEqual(new[] { crew[0] }, living);

            // The same damage 4 above the car and 2 ahead of it, where no passenger sits, wrecks
            // the car.
            Hit(id, Lot + new Vector3(0f, 4f, 2f), Vector3.down, 1000f);
            Assert.IsFalse(SmartCars.IsContainsID(id));
            // The destroyed-vehicles manager is cast to IHitReceiverManager to reach IsContainsID,
            // proving the wreck kept the car's ID.
            Assert.IsTrue(Scene<IDestroyedVehiclesManager>() is IHitReceiverManager wrecks && wrecks.IsContainsID(id));
        }

        [UnityTest]
        public IEnumerator Police_car_chases_the_wanted_player_and_hands_its_crew_to_the_npcs_near_him()
        {
            yield return EnterMission();
            var id = SmartCars.SpawnSmartCar(Data.PoliceCar, new[] { "NPC/Police1Normal", "NPC/Police1Normal" }, new Vector3(-35f, 0f, -15f), Quaternion.identity);
            SmartCars.GetNPCInVehicle(id, out var crew);
            yield return Seconds(1f);
            // Before any crime the police car stays within 0.1 of where it was spawned.
            Assert.AreEqual(0f, Vector3.Distance(new Vector3(-35f, 0f, -15f), Presenter<ComplexCarPresenter>(id).GetPosition()), 0.1f);

            Scene<IPoliceManager>().PlayerCreateCriminal(Criminal.RangeHitNPC, -1, Player.GetPlayerPosition());
            // The car must close to within 20 of the player before the Until limit of 500 runs
            // out.
            yield return Until(() => Vector3.Distance(Presenter<ComplexCarPresenter>(id).GetPosition(), Player.GetPlayerPosition()) < 20f, 500);
            // Each crew ID must turn up in the NPC manager, meaning the policemen left the car as
            // NPCs.
            yield return Until(() => crew.All(npc => Scene<INPCManager>().IsContainsID(npc)), 300);
        }

        [UnityTest]
        public IEnumerator Path_request_is_cancelled_by_the_same_id_and_a_new_one_gives_the_line_to_the_target()
        {
            yield return EnterMission();
            var paths = Scene<IPathfindManager>();
            var points = new List<Vector3>();
            // Request ID 500 is accepted the first time.
            Assert.IsTrue(paths.CreatePathRequest(500, Lot, Vector3.zero, RequestAgent.Car));
            // A second request with the same ID is refused and, as the next line shows, leaves no
            // points to read.
            Assert.IsFalse(paths.CreatePathRequest(500, Lot, Vector3.zero, RequestAgent.Car));
            Assert.IsFalse(paths.GetPointsFromPathRequest(500, ref points));

            // After that cancellation the same ID can be used again, here with a target 10 north
            // of the origin.
            Assert.IsTrue(paths.CreatePathRequest(500, Lot, Vector3.forward * 10f, RequestAgent.Car));
            // Points are not ready in the same frame the request is made; they arrive within the
            // Until limit below.
            Assert.IsFalse(paths.GetPointsFromPathRequest(500, ref points));
            yield return Until(() => paths.GetPointsFromPathRequest(500, ref points), 10);
            // On this route the path is just the start and the target, in that order.
            CollectionAssert.AreEqual(new[] { Lot, Vector3.forward * 10f }, points);
        }

        [UnityTest]
        public IEnumerator Traffic_drives_from_its_free_spawners_waits_at_the_closed_lane_and_brings_police_with_stars()
        {
            yield return EnterMission(settle: false);
            // A car parked on each spawner as soon as the city is in, before traffic spawns, then wrecked there:
            // none is used until the wrecks go back to the pool, 5 s on.
            var parked = Location.CarSpawners.Select(i => ParkCar(Location.CarRoad[i])).ToList();
            yield return Seconds(2f);
            Assert.IsFalse(Traffic().Any());
            for (int i = 0; i < parked.Count; i++)
            {
                // Each parked car is wrecked by a shot 4 above and 2 ahead of its spawner point,
                // the same offset that wrecks the smart car test's car.
                Hit(parked[i], Location.CarRoad[Location.CarSpawners[i]] + new Vector3(0f, 4f, 2f), Vector3.down, 1000f);
            }
            // 4.5 s after the hits, short of the 5 s before wrecks go back to the pool, traffic
            // must still be blocked.
            yield return Seconds(4.5f);
            Assert.IsFalse(Traffic().Any());
            yield return Until(() => Traffic().Any(), 300);
            var car = Traffic().First();
            // The first traffic car is matched to its spawner by lying within 0.01 of that
            // spawner's road point.
            var spawner = Location.CarSpawners.Single(i => Vector3.Distance(Location.CarRoad[i], car.GetPosition()) < 0.01f);
            // The next road point wraps with the modulo: with 10 points and spawner 9, the next is
            // point 0.
            var next = Location.CarRoad[(spawner + 1) % Location.CarRoad.Length];
            yield return Seconds(1f);
            // After a second the car must be at least 2 closer to the next point than its spawner
            // was, proving it drives along the road.
            Assert.Less(Vector3.Distance(car.GetPosition(), next), Vector3.Distance(Location.CarRoad[spawner], next) - 2f);

            // The loop's lane is closed for the first 35 s: a car stands before its blocker.
            System.Func<SimpleCarPresenter> waiting = () => Traffic().FirstOrDefault(c => c.GetPosition().x > 42f && c.GetPosition().x < 47f && Mathf.Abs(c.GetPosition().z - 50f) < 1f);
            // The Until limit of 1200 is the longest in the file, since a car has to drive round
            // to the blocker.
            yield return Until(() => waiting() != null, 1200);
            yield return Seconds(1f);
            // The position is read after a further second so the car has come to rest before the
            // 2-second check.
            var stop = waiting().GetPosition();
            yield return Seconds(2f);
            Assert.AreEqual(stop, waiting().GetPosition());

            var police = new List<Brarorix.Top.Mission.RuntimeID.IDPosition>();
            // A crime against a car makes the player wanted, which should bring police into the
            // traffic.
            Scene<IPoliceManager>().PlayerCreateCriminal(Criminal.RangeHitCar, -1, Player.GetPlayerPosition());
            // The list is cleared before each call so the count comes from one call only; the wait
            // ends at exactly two policemen.
            yield return Until(() => { police.Clear(); Scene<ITrafficManager>().GetAlivePolicemansPositions(ref police); return police.Count == 2; }, 1000);
        }

        [UnityTest]
        public IEnumerator Car_road_map_holds_the_scene_vehicle_points_with_their_links()
        {
            yield return EnterMission();
            var road = Scene<IRoadManager>();
            // Only road points marked IsVehical make up the car road map.
            var scene = Object.FindObjectsOfType<UnityRoadPoint>().Where(p => p.IsVehical).ToList();
            Assert.AreEqual(Location.CarRoad.Length, scene.Count);
            Assert.AreEqual(scene.Count, road.GetCountRoadPoints(RoadMapType.CAR));
            for (int i = 0; i < scene.Count; i++)
            {
                var point = road.GetRoadPoint(i, RoadMapType.CAR);
                // Each map point is matched to its scene object by exact position, so two scene
                // points on one spot would make Single throw.
                var source = scene.Single(p => p.transform.position == point.Point);
                Assert.AreEqual(source.Spawner, point.Spawner);
                // Links are compared by position and in order, turning the map's link indexes back
                // into points.
                CollectionAssert.AreEqual(source.LinkedPoint.Select(p => p.transform.position), point.LinkedPointIndexes.Select(j => road.GetRoadPoint(j, RoadMapType.CAR).Point));
            }
            // A random point picked from an inactive sector must not lie in the active sector.
            Assert.IsFalse(Scene<ISectorManager>().IsInActiveSector(Scene<ITrafficManager>().GetRandomRoadPointInactiveSector().Point));
        }

        [UnityTest]
        public IEnumerator Crossing_opens_the_cross_lane_on_load_and_the_loop_lane_35_seconds_later()
        {
            yield return EnterMission();
            var loop = GameObject.Find("LoopLaneCarBlocker").GetComponent<Collider>();
            var cross = GameObject.Find("CrossLaneCarBlocker").GetComponent<Collider>();
            // On load the loop lane's blocker is on and the cross lane's is off.
            Assert.IsTrue(loop.enabled);
            Assert.IsFalse(cross.enabled);
            // Still closed at 34 s and open by 35.5 s, which pins the switch to about 35 s; the
            // cross lane's blocker turns on at the same time.
            yield return Seconds(34f);
            Assert.IsTrue(loop.enabled);
            yield return Seconds(1.5f);
            Assert.IsFalse(loop.enabled);
            Assert.IsTrue(cross.enabled);
        }

        [UnityTest]
        public IEnumerator Special_vehicle_spawns_a_full_health_tank_on_the_point()
        {
            yield return EnterMission();
            var id = SpawnSpecial(Data.Tank, Lot);
            // The status object is cast to TankStatus to reach the tank's position and health.
            var status = (TankStatus)Scene<ISpecialVehicleManager>().GetSpecialVehicleStatus(id);
            Assert.AreEqual(Lot, Presenter<ComplexTankPresenter>(id).GetPosition());
            Assert.AreEqual(Lot, status.TankPosition);
            Assert.AreEqual(status.Info.DefaultHealth, status.CurrentHealth);
            // Together with the line above, a fresh tank starts at its default health of 1000.
            Assert.AreEqual(1000, status.Info.DefaultHealth);
        }

        [UnityTest]
        public IEnumerator Interact_by_a_car_walks_the_player_to_its_driver_door_and_seats_him()
        {
            yield return EnterMission();
            var id = ParkCar(Lot);
            yield return GetIn(Lot, Driving);
            var car = Presenter<ComplexCarPresenter>(id);
            var player = Player.GetCurrentPlayerPresenter().GetTransform();
            // Seated, the player's transform is parented to the car.
            Assert.AreEqual(car.transform, player.parent);
            // Seat 0 is the driver's seat the player ends up in, within 0.01.
            Assert.AreEqual(0f, Vector3.Distance(car.GetSitPosition(0).position, player.position), 0.01f);
            // While the player drives it, the car is no longer under smart car control.
            Assert.IsFalse(SmartCars.IsContainsID(id));
        }

        [UnityTest]
        public IEnumerator Throttle_drives_the_car_forward_and_reverse_while_rolling_lights_the_back_lights()
        {
            yield return EnterMission();
            var id = ParkCar(Lot);
            yield return GetIn(Lot, Driving);
            var car = Presenter<ComplexCarPresenter>(id);
            Raise(InputType.VerticalMove, 1f);
            yield return Seconds(1f);
            // Forward is north, +z, so full throttle for a second must move the car more than 2
            // along z.
            Assert.Greater(car.GetPosition().z, Lot.z + 2f);
            Assert.IsFalse(car.IsBackLightActive());
            // Reverse while still rolling forward must light the back lights within two frames.
            Raise(InputType.VerticalMove, -1f);
            yield return Frames(2);
            Assert.IsTrue(car.IsBackLightActive());
        }

        [UnityTest]
        public IEnumerator Interact_in_the_car_stands_the_player_at_its_door_and_leaves_the_car_to_the_smart_cars()
        {
            yield return EnterMission();
            var id = ParkCar(Lot);
            yield return GetIn(Lot, Driving);
            var pose = Presenter<ComplexCarPresenter>(id).GetPosition();
            // A bare press is enough here because GetIn ended with a release.
            Raise(InputType.Interact, 1f);
            yield return Until(OnFoot, 100);
            var car = Presenter<ComplexCarPresenter>(id);
            Assert.IsTrue(SmartCars.IsContainsID(id));
            // The car stays within 0.05 of where the player left it.
            Assert.AreEqual(0f, Vector3.Distance(pose, car.GetPosition()), 0.05f);
            // The player stands within 0.05 of door 0's open position, the driver's side.
            Assert.AreEqual(0f, Vector3.Distance(car.GetOpenPosition(0).position, Player.GetPlayerPosition()), 0.05f);
            Assert.IsNull(Player.GetCurrentPlayerPresenter().GetTransform().parent);
        }

        [UnityTest]
        public IEnumerator Tank_got_in_as_a_car_drives_on_throttle_and_keeps_its_pose_after_the_exit()
        {
            yield return EnterMission();
            var id = SpawnSpecial(Data.Tank, Lot);
            // Getting in uses the car helper, with the tank's player actor as the seated test.
            yield return GetIn(Lot, () => !Scene<ITankPlayerActor>().IsStopped());
            Raise(InputType.VerticalMove, 1f);
            yield return Seconds(1.5f);
            // Throttle is released before the pose is read, so the pose taken is the one the tank
            // ends on.
            Raise(InputType.VerticalMove, 0f);
            var tank = Presenter<ComplexTankPresenter>(id);
            Assert.Greater(Vector3.Distance(Lot, tank.GetPosition()), 1f);
            var pose = tank.GetPosition();

            Raise(InputType.Interact, 1f);
            yield return Until(OnFoot, 100);
            var status = (TankStatus)Scene<ISpecialVehicleManager>().GetSpecialVehicleStatus(id);
            // The status keeps the tank's pose within 0.5 after the exit, and the presenter is put
            // exactly at the status position.
            Assert.AreEqual(0f, Vector3.Distance(pose, status.TankPosition), 0.5f);
            Assert.AreEqual(status.TankPosition, Presenter<ComplexTankPresenter>(id).GetPosition());
        }

        [UnityTest]
        public IEnumerator Helicopter_spools_up_flies_pitched_forward_keeps_its_engine_force_after_the_exit_and_the_pilot_can_take_a_car()
        {
            yield return EnterMission();
            var id = SpawnSpecial(Data.Helicopter, Lot);
            yield return GetIn(Lot, () => !Scene<IHelicopterPlayerActor>().IsStopped());
            Raise(InputType.VerticalMove, 1f);
            yield return Seconds(4f);
            var helicopter = Presenter<ComplexHelicopterPresenter>(id);
            // Gravity is off on the rigidbody while the helicopter flies.
            Assert.IsFalse(helicopter.GetRigidBody().useGravity);
            // In Unity a positive x Euler angle tips the nose down, so 1 to 20 degrees means
            // pitched forward.
            Assert.That(helicopter.transform.eulerAngles.x, Is.InRange(1f, 20f));

            Raise(InputType.VerticalMove, 0f);
            Raise(InputType.Interact, 1f);
            yield return Until(OnFoot, 100);
            // After the exit the stored engine force stays at 10 or more.
            Assert.GreaterOrEqual(((HelicopterStatus)Scene<ISpecialVehicleManager>().GetSpecialVehicleStatus(id)).EngineForce, 10f);

            // On foot again, his colliders are back: the car's trigger finds him.
            Raise(InputType.Interact, 0f);
            // A car 10 south of Lot, clear of the helicopter, proves the player can get into a
            // vehicle again.
            var car = Lot + new Vector3(0f, 0f, -10f);
            ParkCar(car);
            yield return GetIn(car, Driving);
        }

        [UnityTest]
        public IEnumerator Handing_vehicles_over_keeps_their_pose_doors_and_turret()
        {
            yield return EnterMission();
            var id = ParkCar(Lot);
            // Door 1 is opened and given a second before the handover, so an open door can be told
            // apart from the closed door 0.
            Presenter<ComplexCarPresenter>(id).OpenDoor(1);
            yield return Seconds(1f);
            var pose = Presenter<ComplexCarPresenter>(id).GetPosition();
            // The control data taken out of the smart car manager is put straight back in; the car
            // must come back unchanged.
            SmartCars.AddVehicleControl(SmartCars.RemoveVehicleControl(id));
            // The presenter is looked up again by ID after the handover.
            var car = Presenter<ComplexCarPresenter>(id);
            Assert.AreEqual(pose, car.GetPosition());
            Assert.IsTrue(car.IsDoorOpen(1));
            Assert.IsFalse(car.IsDoorOpen(0));

            var special = Scene<ISpecialVehicleManager>();
            var tankId = SpawnSpecial(Data.Tank, Lot + Vector3.right * 10f);
            // A barrel pitch of -10 degrees about x, easy to tell from the default rotation.
            var aim = Quaternion.Euler(-10f, 0f, 0f);
            Presenter<ComplexTankPresenter>(tankId).GetMainGun().BarrelLocalRotation = aim;
            // The same remove-and-add round trip for the tank must keep the barrel's local
            // rotation.
            special.AddVehicleControl(special.RemoveVehicleControl(tankId));
            Assert.AreEqual(aim, Presenter<ComplexTankPresenter>(tankId).GetMainGun().BarrelLocalRotation);
        }

        [UnityTest]
        public IEnumerator Car_at_zero_health_leaves_an_exploding_wreck_at_its_pose_pooled_5_seconds_later()
        {
            yield return EnterMission();
            var id = ParkCar(Lot);
            // A second car 5 north of the first, close enough to be caught by the blast.
            var neighbour = ParkCar(Lot + Vector3.forward * 5f);
            // Five frames let both cars settle before the pose is read.
            yield return Frames(5);
            var pose = Presenter<ComplexCarPresenter>(id).GetPosition();
            Hit(id, Lot + new Vector3(0f, 4f, 0f), Vector3.down, 1000f);
            // The wreck carries the destroyed car's ID.
            var wreck = Object.FindObjectsOfType<DestroyedCarPresenter>().Single(w => w.ID == id);
            Assert.AreEqual(pose, wreck.GetPosition());
            // The neighbour's health, read from its control data as it is removed, must have
            // dropped below 300.
            Assert.Less(SmartCars.RemoveVehicleControl(neighbour).CurrentHealth, 300f);

            // Still active at 4.8 s and gone by 5.2 s, so the wreck is pooled about 5 s after the
            // hit.
            yield return Seconds(4.8f);
            Assert.IsTrue(wreck.gameObject.activeInHierarchy);
            yield return Seconds(0.4f);
            Assert.IsFalse(wreck.gameObject.activeInHierarchy);
        }

        [UnityTest]
        public IEnumerator Joystick_control_chosen_in_the_options_is_saved_and_the_car_view_of_a_new_mission_shows_it()
        {
            yield return StartGame();
            Bean<IVehicleGlobalControlManager>().SetVehicleControlType(UIVehicleControlType.Joystick);
            // LoadValue falls back to Buttons when nothing is saved, so reading Joystick proves
            // the choice was written.
            Assert.AreEqual(UIVehicleControlType.Joystick, Bean<IPreferenceManager>().LoadValue("VehicleControlType", UIVehicleControlType.Buttons));

            yield return Restart();
            // False because the game is not started a second time after Restart.
            yield return EnterMission(false);
            ParkCar(Lot);
            yield return GetIn(Lot, Driving);
            var view = Object.FindObjectOfType<CarView>();
            Assert.IsTrue(view.gameObject.activeInHierarchy);
            // The panel list is a private field, read by reflection.
            var panels = (IEnumerable)typeof(CarView).GetField("controllPanels", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view);
            foreach (CarView.CarControllPanel panel in panels)
            {
                // Exactly the panels of the Joystick type are active, every other panel is off.
                Assert.AreEqual(panel.controllType == UIVehicleControlType.Joystick, panel.panel.activeSelf);
            }
        }

        [UnityTest]
        public IEnumerator Balloon_lifts_a_car_is_bound_in_focus_tows_it_after_the_player_and_pops_at_a_hit_of_2()
        {
            yield return EnterMission();
            var ray = Scene<ICameraManager>().GetShootRay();
            // A point 12 along the camera's shoot ray; the car is parked on the ground below it.
            var spot = ray.origin + ray.direction * 12f;
            var id = ParkCar(new Vector3(spot.x, 0f, spot.z));
            // The player looks down at the car ahead.
            yield return Seconds(0.5f);
            var car = Presenter<ComplexCarPresenter>(id);
            // The balloon is attached 1.5 above the car's position.
            Scene<IUniversalDialer>().Dial<IAerostatAttacherManager>(id).AttachAerostat(id, car.GetPosition() + Vector3.up * 1.5f);
            // Vertical input turns the camera until its focus hits the car, and is released once
            // it does.
            Raise(InputType.Vertical, 1f);
            yield return Until(() => Scene<ICameraManager>().GetCameraFocus().HittedId == id, 20);
            Raise(InputType.Vertical, 0f);
            // A press then a release of AerostatBind binds the focused balloon.
            Raise(InputType.AerostatBind, 1f);
            Raise(InputType.AerostatBind, 0f);
            var start = car.GetPosition();
            // The player is moved 8 south, so a towed car must follow south while the balloon
            // lifts it.
            Player.TeleportPlayer(Player.GetPlayerPosition() + Vector3.back * 8f, Quaternion.identity);
            yield return Seconds(3f);
            Assert.Greater(car.GetPosition().y, start.y + 2f);
            // Within 3 s the car must rise more than 2 and move more than 2 south.
            Assert.Less(car.GetPosition().z, start.z - 2f);

            // Wrecked in the air, the car leaves its balloon to the wreck, which it keeps holding up.
            var ballon = Object.FindObjectOfType<Ballon>();
            Hit(id, car.GetPosition(), Vector3.down, 1000f);
            Assert.IsFalse(SmartCars.IsContainsID(id));
            yield return Seconds(1f);
            Assert.IsTrue(Scene<IAerostatManager>().IsContainsID(ballon.ID));
            var wreck = Object.FindObjectsOfType<DestroyedCarPresenter>().Single(w => w.ID == id);
            Assert.Greater(wreck.GetPosition().y, start.y + 2f);
            // A hit of 1 leaves the balloon in place.
            Hit(ballon.ID, ballon.transform.position, Vector3.down, 1f);
            Assert.IsTrue(Scene<IAerostatManager>().IsContainsID(ballon.ID));
            // A following hit of 2 removes the balloon.
            Hit(ballon.ID, ballon.transform.position, Vector3.down, 2f);
            Assert.IsFalse(Scene<IAerostatManager>().IsContainsID(ballon.ID));
        }

        [UnityTest]
        public IEnumerator Smart_car_graphs_start_only_with_a_living_driver()
        {
            yield return EnterMission();
            var empty = ParkCar(Lot);
            var driven = ParkCar(Lot + Vector3.right * 6f, "NPC/SimpleMan1");
            yield return Seconds(3f);
            // The empty car stays within 0.05 of Lot after 3 s.
            Assert.AreEqual(0f, Vector3.Distance(Lot, Presenter<ComplexCarPresenter>(empty).GetPosition()), 0.05f);
            // The car with a driver moves more than 3 in the same time.
            Assert.Greater(Vector3.Distance(Lot + Vector3.right * 6f, Presenter<ComplexCarPresenter>(driven).GetPosition()), 3f);
        }

        [UnityTest]
        public IEnumerator Hit_turns_a_traffic_car_into_a_physics_body_at_its_pose()
        {
            yield return EnterMission();
            yield return Until(() => Traffic().Any(), 300);
            var car = Traffic().First();
            var id = car.ID;
            var pose = car.GetPosition();
            // Only 10 damage, enough to turn the car into a physics body without wrecking it.
            Hit(id, pose + Vector3.up * 4f, Vector3.down, 10f);
            // The simple presenter is switched off and a physics presenter with the same ID takes
            // its pose.
            Assert.IsFalse(car.gameObject.activeInHierarchy);
            Assert.AreEqual(pose, Presenter<PhysicsCarPresenter>(id).GetPosition());
            // The car stays in the traffic manager under the same ID.
            Assert.IsTrue(Scene<ITrafficManager>().IsContainsID(id));
        }

        [UnityTest]
        public IEnumerator Woken_traffic_policeman_hands_his_car_to_the_smart_cars()
        {
            yield return EnterMission();
            var police = new List<Brarorix.Top.Mission.RuntimeID.IDPosition>();
            Scene<IPoliceManager>().PlayerCreateCriminal(Criminal.RangeHitCar, -1, Player.GetPlayerPosition());
            // The wait ends as soon as any policeman is reported.
            yield return Until(() => { Scene<ITrafficManager>().GetAlivePolicemansPositions(ref police); return police.Any(); }, 1000);
            Assert.IsTrue(Scene<ITrafficManager>().MakePolicemanActive(police[0].ID));
            // Woken, the policeman leaves the traffic manager and is now the smart car manager's.
            Assert.IsFalse(Scene<ITrafficManager>().IsIDPoliceman(police[0].ID));
            Assert.IsTrue(SmartCars.IsIDPoliceman(police[0].ID));
        }

        [UnityTest]
        public IEnumerator Special_vehicle_manager_refuses_a_car_and_getting_in_an_unknown_vehicle_leaves_the_player_on_foot()
        {
            yield return EnterMission();
            // The expected error is declared before the call so that LogAssert matches it.
            LogAssert.Expect(LogType.Error, new Regex("neither a tank nor a helicopter"));
            Scene<ISpecialVehicleManager>().SpawnSpecialVehicle(Data.Sedan, new GameObject("SpawnPoint").transform);
            // No tank or helicopter presenter appears, so the sedan was refused.
            Assert.IsEmpty(Object.FindObjectsOfType<ComplexTankPresenter>().Concat<Component>(Object.FindObjectsOfType<ComplexHelicopterPresenter>()));

            // The test uses 12345 as an unknown vehicle ID.
            Scene<IGoToCarPlayerActor>().Play(12345);
            Assert.IsTrue(OnFoot());
            // The go-to-car actor stops at once and the player stays on foot.
            Assert.IsTrue(Scene<IGoToCarPlayerActor>().IsStopped());
        }

        [UnityTest]
        public IEnumerator Driven_car_at_zero_health_becomes_a_wreck_with_the_dead_player_in_it()
        {
            yield return EnterMission();
            var id = ParkCar(Lot);
            yield return GetIn(Lot, Driving);
            // 1000 damage 4 above the driven car wrecks it with the player inside.
            Hit(id, Lot + Vector3.up * 4f, Vector3.down, 1000f);
            var wreck = Object.FindObjectsOfType<DestroyedCarPresenter>().Single(w => w.ID == id);
            Assert.IsFalse(Player.IsAlive());
            // The dead player's transform stays parented to the wreck.
            Assert.AreEqual(wreck.transform, Player.GetCurrentPlayerPresenter().GetTransform().parent);
        }
    }
}
