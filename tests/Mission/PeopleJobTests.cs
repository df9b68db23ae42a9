/*
 * Play-mode tests that drive the mission's people systems by entering Mission0 from the menu,
 * calling mission beans and checking their state over frames and seconds. These systems are
 * pedestrians, smart NPCs, NPC shots, police stars, fractions, battlefields, danger areas and
 * districts. Mission-scope services are resolved from SceneContext.Instance through the Mission
 * helper, while menu-side services come from the base class's Bean. People, Walkers and OnLoop
 * turn the pedestrian list into snapshots filtered by horizontal position against LocationScene's
 * loop and guard posts. Hit routes damage through the universal dialer to whichever manager holds
 * the id. The walker field is filled by NewWalker, so a test must yield on NewWalker before
 * reading it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Mission.Battlefield;
using Brarorix.Top.Mission.Common;
using Brarorix.Top.Mission.DangerArea;
using Brarorix.Top.Mission.District;
using Brarorix.Top.Mission.Fraction;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.NPC.NPCShoot;
using Brarorix.Top.Mission.Pedestrian;
using Brarorix.Top.Mission.Pickups;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Player.ExpManager;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.RoadSystem;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.TestTools;
using LocationScene = Player.LocationScene;

namespace Brarorix.Tests.Mission
{
    /// <summary>Pedestrians, smart NPCs, their shots, police, fractions, battlefields, danger areas
    /// and districts, each from the menu into Mission0.</summary>
    public class PeopleJobTests : GameTest
    {
        /// <summary>
        /// Resolves the bean anew on every call rather than caching it, so each property below
        /// reads whatever the current SceneContext holds once the mission scene is up.
        /// </summary>
        private static T Mission<T>() where T : IBean => SceneContext.Instance.GetBean<T>();

        private static IPedestrianManager Pedestrians => Mission<IPedestrianManager>();

        private static INPCManager NPCs => Mission<INPCManager>();

        /// <summary>
        /// Read fresh on each access; passing this id as the attacker credits the player with a
        /// hit, while tests use -1 when no player should be credited.
        /// </summary>
        private static int PlayerID => Mission<IPlayerManager>().GetPlayerID();

        private static Vector3 PlayerPosition => Mission<IPlayerManager>().GetPlayerPosition();

        /// <summary>The tutorial passed (and any values given saved), Continue runs the global game: Mission0 and its city.</summary>
        private static IEnumerator EnterMission(params (string Key, float Value)[] saved)
        {
            yield return StartGame();
            // The pairs are saved in order before the tutorial flag and the Continue click, so
            // they are stored before the mission starts loading; with no pairs the loop does
            // nothing.
            foreach (var (key, value) in saved)
            {
                Bean<IPreferenceManager>().SaveValue(key, value);
            }
            Bean<IPreferenceManager>().SaveValue("TutorialIsPassedKey", true);
            Bean<MainUIView>().ContinueGameButtonClick();
            // The location scene is awaited first and the mission scene is then asserted as
            // already loaded, so both must be present by the time the city is.
            yield return Until(() => Bean<ILoadSceneManager>().IsLocationSceneLoaded("SkyscraperCity"));
            Assert.IsTrue(Bean<ILoadSceneManager>().IsMissionSceneLoaded("Mission0"));
            // One more frame passes after loading before the test body starts using mission beans.
            yield return null;
        }

        /// <summary>
        /// A new list is handed by ref to the pedestrian manager and returned as it is afterwards,
        /// so each call is a snapshot that does not follow later spawns or despawns.
        /// </summary>
        private static List<NPCTarget> People()
        {
            var people = new List<NPCTarget>();
            Pedestrians.FillNPCTargetsList(ref people);
            return people;
        }

        /// <summary>
        /// Compares in the horizontal plane only, because Flat drops y, so a person standing on a
        /// post at a different height still counts; 0.5 m is the tolerance.
        /// </summary>
        private static bool AtGuardPost(NPCTarget person)
        {
            return LocationScene.GuardPosts.Any(post => Vector3.Distance(Flat(post), Flat(person.Transform.position)) < 0.5f);
        }

        /// <summary>Pedestrians on the walkers' loop (guards, quest actors among them, stand elsewhere).</summary>
        private static List<NPCTarget> Walkers() => People().Where(person => OnLoop(person.Transform.position)).ToList();

        /// <summary>
        /// Treats LoopCorners as a closed polygon: side i runs from corner i to corner (i + 1) mod
        /// Length, so the last side closes back to corner 0. The position's distance to each side's
        /// nearest point is taken and the smallest is compared with 1.5 m. Example: corners
        /// (0,0,0), (10,0,0), (10,0,10), (0,0,10) and a position (5,3,1): the first side's nearest
        /// point is (5,0,0), distance 1, so it is on the loop. An empty corner array makes Min
        /// throw.
        /// </summary>
        private static bool OnLoop(Vector3 position)
        {
            var corners = LocationScene.LoopCorners;
            return corners.Select((corner, i) => Vector3.Distance(Flat(position), ClosestOnSide(corner, corners[(i + 1) % corners.Length], Flat(position)))).Min() < 1.5f;
        }

        /// <summary>
        /// Projects the point onto the segment: the dot product with the unit direction is the
        /// distance along the side, clamped to [0, length], so points past an end snap to that
        /// corner. Example: from (0,0,0), to (10,0,0), point (12,0,3) gives 12, clamped to 10, so
        /// (10,0,0). When from equals to, the direction is zero and the result is from.
        /// </summary>
        private static Vector3 ClosestOnSide(Vector3 from, Vector3 to, Vector3 point)
        {
            var side = (to - from).normalized;
            return from + side * Mathf.Clamp(Vector3.Dot(point - from, side), 0f, Vector3.Distance(from, to));
        }

        /// <summary>
        /// Zeroing y makes every distance taken through it horizontal.
        /// </summary>
        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        /// <summary>A hit as the shoot managers deal it: through the dialer to whoever holds the id.</summary>
        private static void Hit(int target, int attacker, float damage)
        {
            // The dialer is asked for the IHitReceiverManager that holds the target id, and the
            // same id is passed again to Hit; the damage type is always Bullet, with a fixed point
            // and direction.
            Mission<IUniversalDialer>().Dial<IHitReceiverManager>(target).Hit(target, attacker, damage, DamageType.Bullet, Vector3.up, Vector3.forward);
        }

        /// <summary>
        /// Returns the new smart NPC's id, the key that IsContainsID, Presenter and Hit take.
        /// </summary>
        private static int Spawn(string npc, Vector3 position) => NPCs.SpawnSmartNPC(npc, position, Quaternion.identity);

        /// <summary>
        /// Guards are spawned through the pedestrian manager, so the returned id starts in
        /// Pedestrians and not in NPCs; several tests check when it moves over.
        /// </summary>
        private static int Guard(string npc, Vector3 position) => Pedestrians.SpawnGuardNPCOnPoint(npc, position, Quaternion.identity);

        /// <summary>
        /// Looks the presenter up on the NPC manager's transform for the id; tests use it only for
        /// ids held by the NPC manager and check its concrete type: Smart, Dummy or Ragdoll.
        /// </summary>
        private static Component Presenter(int npc) => NPCs.GetTargetTransform(npc).GetComponent<BaseNPCPresenter>();

        /// <summary>
        /// Set only by NewWalker; it keeps the NPCTarget as taken from the pedestrian list, so its
        /// ID stays valid after the person is handed to the NPC manager.
        /// </summary>
        private NPCTarget walker;

        /// <summary>Waits for a new civilian walker west of x = 30 (far from the gangsters' district)
        /// and keeps it, as it stands on its spawn point.</summary>
        private IEnumerator NewWalker()
        {
            // Ids present before the wait are excluded, so only a pedestrian spawned afterwards
            // qualifies, and it must also be Civilian and stand west of x = 30. Walkers() is
            // queried again after the wait because Until keeps no result.
            var known = People().Select(p => p.ID).ToList();
            bool Fresh(NPCTarget p) => !known.Contains(p.ID) && p.Fraction == FractionType.Civilian && p.Transform.position.x < 30f;
            yield return Until(() => Walkers().Any(Fresh));
            walker = Walkers().First(Fresh);
        }

        /// <summary>
        /// A fresh config on each call, so a test can read the counts back from this object after
        /// shooting. CartridgeAmmo is the loaded clip and ExistingAmmo the reserve: the reload test
        /// goes from 1 and 6 to 0 and 6 after a shot, then to 6 and 0 after the reload.
        /// </summary>
        private static NPCWeaponConfig Glock(int clip, int reserve)
        {
            return new NPCWeaponConfig { Weapon = Bean<IDatabaseManager>().GetInfo<NPCWeaponInfo>("NPCWeapon/Glock"), CartridgeAmmo = clip, ExistingAmmo = reserve };
        }

        [UnityTest]
        public IEnumerator Walkers_and_guards_spawn_around_the_player_and_go_when_he_leaves()
        {
            yield return EnterMission();
            // Five seconds are given for pedestrians to appear around the player before they are
            // counted.
            yield return Seconds(5f);
            var walkers = Walkers();
            // Between 1 and 25 walkers; each must be 30 to 150 m from the player and at least 14.5
            // m from every other walker, skipping itself by id.
            Assert.That(walkers.Count, Is.InRange(1, 25));
            foreach (var one in walkers)
            {
                Assert.That(Vector3.Distance(PlayerPosition, one.Transform.position), Is.InRange(30f, 150f));
                Assert.IsTrue(walkers.All(other => other.ID == one.ID || Vector3.Distance(other.Transform.position, one.Transform.position) >= 14.5f));
            }
            // Guards are told apart by standing within 0.5 m of a guard post rather than by
            // fraction, and their fraction is then asserted to be Police.
            var guards = People().Where(AtGuardPost).ToList();
            Assert.That(guards.Count, Is.InRange(1, 2));
            Assert.IsTrue(guards.All(guard => guard.Fraction == FractionType.Police));

            var count = People().Count;
            // After a teleport to (200, 0, -200) and 3 s, only a drop in the pedestrian count is
            // required, not an empty list.
            Mission<IPlayerManager>().TeleportPlayer(new Vector3(200f, 0f, -200f), Quaternion.identity);
            yield return Seconds(3f);
            Assert.Less(People().Count, count);
        }

        [UnityTest]
        public IEnumerator A_guard_spawned_on_a_point_is_held_there()
        {
            yield return EnterMission();
            var post = new Vector3(20f, 0f, 20f);
            // Spawned through the pedestrian manager, the guard must still belong to it after 3 s
            // and stand within 1 cm of its post.
            int guard = Guard("NPC/Police1Weak", post);
            yield return Seconds(3f);
            Assert.IsTrue(Pedestrians.IsContainsID(guard));
            Assert.AreEqual(0f, Vector3.Distance(post, Pedestrians.GetTargetTransform(guard).position), 0.01f);
        }

        [UnityTest]
        public IEnumerator A_walker_reaches_its_point_then_the_linked_ones()
        {
            yield return EnterMission();
            yield return NewWalker();
            var roads = Mission<IRoadManager>();
            // Every pedestrian road point is listed in index order, so the LinkedPointIndexes
            // values can index straight into this list.
            var points = Enumerable.Range(0, roads.GetCountRoadPoints(RoadMapType.Pedestrian)).Select(i => roads.GetRoadPoint(i, RoadMapType.Pedestrian)).ToList();
            // The walk starts from the point nearest the walker and follows the first link twice.
            // Each leg waits until the walker is inside that point's ReachRadius. Example: if the
            // nearest point is 4, point 4 links first to 9 and point 9 to 2, the walker must reach
            // 9 and then 2.
            var point = points.OrderBy(p => Vector3.Distance(p.Point, walker.Transform.position)).First();
            for (int leg = 0; leg < 2; leg++)
            {
                point = points[point.LinkedPointIndexes[0]];
                yield return Until(() => Vector3.Distance(point.Point, walker.Transform.position) < point.ReachRadius, 1000);
            }
        }

        [UnityTest]
        public IEnumerator A_walker_hit_by_the_player_becomes_a_smart_NPC_with_the_damage_taken()
        {
            yield return EnterMission();
            yield return NewWalker();
            // No yield separates the hit from the checks, so the handover happens inside the Hit
            // call: the id leaves the pedestrian manager and the NPC manager holds it with a smart
            // presenter.
            Hit(walker.ID, PlayerID, 10f);
            Assert.IsFalse(Pedestrians.IsContainsID(walker.ID));
            Assert.IsTrue(NPCs.IsContainsID(walker.ID));
            Assert.IsInstanceOf<SmartNPCPresenter>(Presenter(walker.ID));

            // The hits total 10, then 90, then 100: the NPC is still alive at 90 and dead at 100,
            // so the first 10 counts toward the total after the handover.
            Hit(walker.ID, PlayerID, 80f);
            Assert.IsTrue(NPCs.IsHitTargetLivelyAndNotDead(walker.ID, Vector3.zero, Vector3.zero));
            Hit(walker.ID, PlayerID, 10f);
            Assert.IsFalse(NPCs.IsHitTargetLivelyAndNotDead(walker.ID, Vector3.zero, Vector3.zero));
        }

        /// <summary>A civilian, then ten gangsters (priority 5 over 1), far from the player.</summary>
        private static IEnumerator SpawnCrowd(List<int> crowd)
        {
            // crowd[0] is the civilian; crowd[1] to crowd[10] are gangsters at x = 80, spaced 3 m
            // apart along z from 50 to 77.
            crowd.Add(Spawn("NPC/SimpleMan1", new Vector3(-30f, 0f, -20f)));
            for (int i = 0; i < 10; i++)
            {
                crowd.Add(Spawn("NPC/BlackGangster1", new Vector3(80f, 0f, 50f + 3f * i)));
            }
            // One frame passes before callers inspect the presenters.
            yield return null;
        }

        [UnityTest]
        public IEnumerator Of_eleven_NPCs_the_ten_of_highest_priority_are_smart_and_the_last_waits()
        {
            yield return EnterMission();
            var crowd = new List<int>();
            yield return SpawnCrowd(crowd);
            // The ten gangsters are smart, so the lower-priority civilian is left with a Dummy
            // presenter.
            Assert.IsInstanceOf<DummyNPCPresenter>(Presenter(crowd[0]));
            Assert.IsTrue(crowd.Skip(1).All(id => Presenter(id) is SmartNPCPresenter));
        }

        [UnityTest]
        public IEnumerator A_fallen_NPC_ranks_last_so_the_waiting_one_takes_its_place()
        {
            yield return EnterMission();
            var crowd = new List<int>();
            yield return SpawnCrowd(crowd);
            // A lethal hit with attacker -1, so no player is credited, makes crowd[5] a ragdoll at
            // once. In the same frame the civilian is still Dummy, and it is Smart only after 1.1
            // s, so the freed slot is not handed over immediately.
            Hit(crowd[5], -1, 100f);
            Assert.IsInstanceOf<RagdollNPCPresenter>(Presenter(crowd[5]));
            Assert.IsInstanceOf<DummyNPCPresenter>(Presenter(crowd[0]));
            yield return Seconds(1.1f);
            Assert.IsInstanceOf<SmartNPCPresenter>(Presenter(crowd[0]));
        }

        [UnityTest]
        public IEnumerator A_gangster_near_the_player_shoots_him()
        {
            yield return EnterMission();
            var hp = Mission<IPlayerManager>().GetPlayerHP();
            // Spawned 10 m north of the player; the test passes once the player's HP falls below
            // its value from before the spawn.
            Spawn("NPC/BlackGangster1", PlayerPosition + new Vector3(0f, 0f, 10f));
            yield return Until(() => Mission<IPlayerManager>().GetPlayerHP() < hp, 150);
        }

        [UnityTest]
        public IEnumerator Police_target_a_gangster_and_the_player_once_he_is_wanted()
        {
            yield return EnterMission();
            int police = Spawn("NPC/Police1Weak", new Vector3(0f, 0f, -20f));
            int gangster = Spawn("NPC/BlackGangster1", new Vector3(10f, 0f, -40f));
            // Targets are compared by Transform reference: the police NPC's best target must
            // become the gangster's own transform.
            yield return Until(() => NPCs.GetBestTargetForNPC(police) == NPCs.GetTargetTransform(gangster), 100);

            // A KillNPC crime with no NPC id is expected to raise at least two stars, after which
            // the same police NPC turns to the player's transform.
            Mission<IPoliceManager>().PlayerCreateCriminal(Criminal.KillNPC, -1, PlayerPosition);
            Assert.That(Mission<IPoliceManager>().CurrentCriminalStars(), Is.GreaterThanOrEqualTo(2));
            var player = Mission<IPlayerManager>().GetCurrentPlayerPresenter().GetTransform();
            yield return Until(() => NPCs.GetBestTargetForNPC(police) == player, 100);
        }

        [UnityTest]
        public IEnumerator A_found_target_is_kept_a_second_and_none_is_not_kept()
        {
            yield return EnterMission();
            int police = Spawn("NPC/Police1Weak", new Vector3(-30f, 0f, -20f));
            // Alone for 2 s, the police NPC has no target, and null is how "none" reads.
            yield return Seconds(2f);
            Assert.IsNull(NPCs.GetBestTargetForNPC(police));

            int gangster = Spawn("NPC/BlackGangster1", new Vector3(-30f, 0f, -30f));
            var transform = NPCs.GetTargetTransform(gangster);
            yield return Until(() => NPCs.GetBestTargetForNPC(police) == transform, 100);
            // After the gangster is killed, its transform is still returned 0.9 s later and null
            // 2.6 s after the kill, so a target stays for a while rather than dropping at once.
            Hit(gangster, -1, 100f);
            yield return Seconds(0.9f);
            Assert.AreEqual(transform, NPCs.GetBestTargetForNPC(police));
            yield return Seconds(1.7f);
            Assert.IsNull(NPCs.GetBestTargetForNPC(police));
        }

        [UnityTest]
        public IEnumerator A_lethal_hit_drops_a_ragdoll_and_loot_gives_experience_and_stars_and_the_body_goes()
        {
            yield return EnterMission();
            var place = new Vector3(-30f, 0f, -20f);
            // In the same frame as the player's lethal hit, the test expects a ragdoll, a pickup
            // within 0.5 m of the spawn horizontally, more level progress and exactly two stars.
            int gangster = Spawn("NPC/BlackGangster1", place);
            var progress = Mission<IExpManager>().GetLevelProgress();
            Hit(gangster, PlayerID, 100f);
            Assert.IsInstanceOf<RagdollNPCPresenter>(Presenter(gangster));
            Assert.IsTrue(Object.FindObjectsOfType<PickupObject>().Any(pickup => Vector3.Distance(Flat(pickup.transform.position), Flat(place)) < 0.5f));
            Assert.Greater(Mission<IExpManager>().GetLevelProgress(), progress);
            Assert.AreEqual(2, Mission<IPoliceManager>().CurrentCriminalStars());
            // The body is still held 4.9 s after the kill and gone at 5.1 s, which brackets a
            // removal at five seconds.
            yield return Seconds(4.9f);
            Assert.IsTrue(NPCs.IsContainsID(gangster));
            yield return Seconds(0.2f);
            Assert.IsFalse(NPCs.IsContainsID(gangster));
        }

        [UnityTest]
        public IEnumerator A_hit_on_a_body_keeps_it_five_seconds_more()
        {
            yield return EnterMission();
            int gangster = Spawn("NPC/BlackGangster1", new Vector3(-30f, 0f, -20f));
            Hit(gangster, -1, 100f);
            yield return Seconds(3f);
            // A further hit at 3 s restarts the countdown: the body is still there 7.9 s after the
            // kill and gone at 8.1 s, five seconds after the last hit.
            Hit(gangster, -1, 10f);
            yield return Seconds(4.9f);
            Assert.IsTrue(NPCs.IsContainsID(gangster));
            yield return Seconds(0.2f);
            Assert.IsFalse(NPCs.IsContainsID(gangster));
        }

        [UnityTest]
        public IEnumerator An_NPC_chasing_the_player_gets_a_straight_path_and_frees_the_agent()
        {
            yield return EnterMission();
            // Off the origin: a chase toward (0, 0, 0) reads as no movement point.
            Mission<IPlayerManager>().TeleportPlayer(new Vector3(2f, 0f, -2f), Quaternion.identity);
            // Spawned 15 m north of the origin, with the player just off it.
            int gangster = Spawn("NPC/BlackGangster1", new Vector3(0f, 0f, 15f));
            // Agents are collected from the NPC manager's hierarchy, inactive ones included, so an
            // agent that is enabled later is already in the array.
            var agents = ((Component)NPCs).GetComponentsInChildren<NavMeshAgent>(true);
            yield return Until(() => agents.Any(agent => agent.enabled), 200);
            var used = agents.First(agent => agent.enabled);
            var player = Mission<IPlayerManager>().GetCurrentPlayerPresenter().GetTransform().position;
            // Exactly two corners, the gangster's position and the player's, each within 1 cm,
            // which makes the path a straight line.
            Assert.AreEqual(2, used.path.corners.Length);
            Assert.AreEqual(0f, Vector3.Distance(NPCs.GetTargetTransform(gangster).position, used.path.corners[0]), 0.01f);
            Assert.AreEqual(0f, Vector3.Distance(player, used.path.corners[1]), 0.01f);
            // One frame later the same agent is expected to be disabled again.
            yield return null;
            Assert.IsFalse(used.enabled);
        }

        [UnityTest]
        public IEnumerator An_NPC_shot_hits_a_walker_at_once_spends_a_round_and_the_empty_clip_reloads()
        {
            yield return EnterMission();
            yield return NewWalker();
            var shots = Mission<INPCShootManager>();
            var glock = Glock(1, 6);
            // The shot is fired from 3 m east, straight at a point 1 m above the walker's feet.
            // The walker must be with the NPC manager within the NPCShoot call itself, the clip
            // must drop from 1 to 0 and one battlefield must exist.
            var target = walker.Transform.position + Vector3.up;
            var from = target + new Vector3(3f, 0f, 0f);
            shots.NPCShoot(-1, glock, null, from, target - from);
            Assert.IsTrue(NPCs.IsContainsID(walker.ID));
            Assert.AreEqual(0, glock.CartridgeAmmo);
            Assert.AreEqual(1, Mission<IBattlefieldManager>().GetBattlefieldsCount());

            // The empty clip blocks shooting at once and still at 0.9 s, allows it by 1.1 s, and
            // the reload moves the whole reserve of 6 into the clip.
            Assert.IsFalse(shots.IsAvailableToShoot(glock));
            yield return Seconds(0.9f);
            Assert.IsFalse(shots.IsAvailableToShoot(glock));
            yield return Seconds(0.2f);
            Assert.IsTrue(shots.IsAvailableToShoot(glock));
            Assert.AreEqual(6, glock.CartridgeAmmo);
            Assert.AreEqual(0, glock.ExistingAmmo);
        }

        [UnityTest]
        public IEnumerator Shots_keep_the_fire_rate_stay_within_the_scatter_and_need_ammo()
        {
            yield return EnterMission();
            var shots = Mission<INPCShootManager>();
            // Six rounds and no reserve, so once the six are fired nothing is left to reload.
            var glock = Glock(6, 0);
            var target = new Vector3(20f, 0f, -20f);
            int guard = Guard("NPC/Police1Weak", target);
            // The muzzle is 15 m south of the guard and 1 m up.
            var from = target + new Vector3(0f, 1f, -15f);
            // Five shots 0.5 s apart, each turned 5° about y from straight ahead; each must be
            // allowed after the wait and blocked right after firing. At 15 m, 5° is about 15 × tan
            // 5° ≈ 1.3 m to the side, and the guard must still be a pedestrian afterwards, so none
            // of these shots hit it.
            for (int i = 0; i < 5; i++)
            {
                yield return Seconds(0.5f);
                Assert.IsTrue(shots.IsAvailableToShoot(glock));
                shots.NPCShoot(-1, glock, null, from, Quaternion.Euler(0f, 5f, 0f) * Vector3.forward);
                Assert.IsFalse(shots.IsAvailableToShoot(glock));
            }
            Assert.IsTrue(Pedestrians.IsContainsID(guard));

            // The sixth shot, straight ahead, hits and hands the guard to the NPC manager; with
            // the clip at 0 and no reserve, shooting stays blocked 2 s later.
            shots.NPCShoot(-1, glock, null, from, Vector3.forward);
            Assert.IsTrue(NPCs.IsContainsID(guard));
            Assert.IsFalse(shots.IsAvailableToShoot(glock));
            yield return Seconds(2f);
            Assert.IsFalse(shots.IsAvailableToShoot(glock));
            Assert.AreEqual(0, glock.CartridgeAmmo);
        }

        [UnityTest]
        public IEnumerator Killing_a_civilian_brings_stars_icons_police_and_requests_until_the_quest_resets_them()
        {
            yield return EnterMission();
            // The guard is placed about 14 m from the civilian the player kills; the kill gives
            // two stars and the guard must then be held by the NPC manager.
            int policeman = Guard("NPC/Police1Weak", new Vector3(10f, 0f, -10f));
            int civilian = Spawn("NPC/SimpleMan1", new Vector3(-5f, 0f, -5f));
            Hit(civilian, PlayerID, 100f);
            var police = Mission<IPoliceManager>();
            Assert.AreEqual(2, police.CurrentCriminalStars());
            Assert.IsTrue(NPCs.IsContainsID(policeman));
            // Each pass expects one pedestrian request for NPC/Police1Weak and one car request; a
            // third pedestrian request is refused at two stars.
            for (int star = 0; star < 2; star++)
            {
                Assert.IsTrue(police.NeedSpawnPolicePedestrian(out var npc));
                Assert.AreEqual("NPC/Police1Weak", npc);
                Assert.IsTrue(police.NeedSpawnPoliceCar(out _));
            }
            Assert.IsFalse(police.NeedSpawnPolicePedestrian(out _));
            // At two stars the aggro display shows Star2 but not Star3.
            var icons = Object.FindObjectOfType<PlayerPoliceAggroDisplay>().transform;
            Assert.IsTrue(icons.Find("Star2").gameObject.activeSelf && !icons.Find("Star3").gameObject.activeSelf);

            // Resetting through the quest manager drops the stars to 0 and hides Star1 as well.
            Mission<IQuestManager>().ResetCriminal();
            Assert.AreEqual(0, police.CurrentCriminalStars());
            Assert.IsFalse(icons.Find("Star1").gameObject.activeSelf);
        }

        [UnityTest]
        public IEnumerator Stars_follow_the_points_and_a_policeman_near_finds_the_player()
        {
            yield return EnterMission();
            // The player is moved far to the southwest and given 1.1 s before the listener is
            // added, so only the changes below are recorded.
            Mission<IPlayerManager>().TeleportPlayer(new Vector3(-150f, 0f, -150f), Quaternion.identity);
            yield return Seconds(1.1f);
            var police = Mission<IPoliceManager>();
            var changes = new List<int>();
            police.AddListener<PoliceStarsChangeEvent>(e => changes.Add(e.CurrentStars));
            var crime = PlayerPosition + new Vector3(0f, 0f, 5f);
            // The two crimes and the 5000-point gain produce exactly two star events, 1 and then
            // 5. The points end at their maximum, and the search position is the crime's place,
            // not the player's.
            police.PlayerCreateCriminal(Criminal.RangeHitNPC, -1, crime);
            police.PlayerCreateCriminal(Criminal.RangeHitNPC, -1, crime);
            police.ChangeCriminalPoints(5000);
            CollectionAssert.AreEqual(new[] { 1, 5 }, changes);
            Assert.AreEqual(police.MaxCriminalPoints(), police.CurrentCriminalPoints());
            Assert.AreEqual(crime, police.SearchCriminalPosition());

            Assert.IsFalse(police.PlayerInSearchRadius());
            // A police NPC spawned about 28 m away (√(20² + 20²)) brings the player into the
            // search radius, and the search position then becomes the player's own.
            Spawn("NPC/Police1Weak", PlayerPosition + new Vector3(20f, 0f, 20f));
            yield return Until(police.PlayerInSearchRadius, 60);
            Assert.AreEqual(PlayerPosition, police.SearchCriminalPosition());
        }

        [UnityTest]
        public IEnumerator A_saved_change_shifts_the_player_relation_and_NPC_pairs_hold_either_way()
        {
            // -1 is saved under CivilianChangedPlayerRelation before the mission loads. The test
            // expects Player and Civilian to be Neutral both ways, while the Gangster, Police and
            // Civilian pairs keep the relations asserted below.
            yield return EnterMission(("CivilianChangedPlayerRelation", -1f));
            var fractions = Mission<IFractionManager>();
            Assert.AreEqual(Relation.Neutral, fractions.GetRelation(FractionType.Player, FractionType.Civilian));
            Assert.AreEqual(Relation.Neutral, fractions.GetRelation(FractionType.Civilian, FractionType.Player));
            Assert.AreEqual(Relation.Hostile, fractions.GetRelation(FractionType.Gangster, FractionType.Player));
            Assert.AreEqual(Relation.Hostile, fractions.GetRelation(FractionType.Police, FractionType.Gangster));
            Assert.AreEqual(Relation.Hostile, fractions.GetRelation(FractionType.Gangster, FractionType.Police));
            Assert.AreEqual(Relation.Neutral, fractions.GetRelation(FractionType.Civilian, FractionType.Gangster));
        }

        [UnityTest]
        public IEnumerator An_explosion_by_a_walker_hands_it_over_and_its_battlefield_expires()
        {
            yield return EnterMission();
            yield return NewWalker();
            var battlefields = Mission<IBattlefieldManager>();
            // An explosion of radius 15 at the walker's own position must hand the walker to the
            // NPC manager, and its battlefield must be gone 1.5 s later.
            battlefields.RegisterSource(-1, BfSourceType.Explosion, walker.Transform.position, 15f);
            yield return Until(() => NPCs.IsContainsID(walker.ID), 25);
            yield return Seconds(1.5f);
            Assert.AreEqual(0, battlefields.GetBattlefieldsCount());
        }

        [UnityTest]
        public IEnumerator Sources_that_overlap_share_a_battlefield_and_a_bridge_merges_two()
        {
            yield return EnterMission();
            var battlefields = Mission<IBattlefieldManager>();
            var p = new Vector3(-100f, 0f, -100f);
            // Each source has radius 5. Sources 8 m apart share one battlefield, and one at +24 m,
            // 16 m from its nearest neighbour, makes a second. One at +16 m is 8 m from both of
            // them and joins them into one.
            battlefields.RegisterSource(-1, BfSourceType.Explosion, p, 5f);
            battlefields.RegisterSource(-1, BfSourceType.Explosion, p + new Vector3(8f, 0f, 0f), 5f);
            Assert.AreEqual(1, battlefields.GetBattlefieldsCount());
            battlefields.RegisterSource(-1, BfSourceType.Explosion, p + new Vector3(24f, 0f, 0f), 5f);
            Assert.AreEqual(2, battlefields.GetBattlefieldsCount());
            battlefields.RegisterSource(-1, BfSourceType.Explosion, p + new Vector3(16f, 0f, 0f), 5f);
            Assert.AreEqual(1, battlefields.GetBattlefieldsCount());
            var members = new List<BattlefieldMemberInfo>();
            // An unknown battlefield id -5 must throw, and NUnit's Assert.Throws accepts only
            // System.Exception itself, not a subclass.
            Assert.Throws<System.Exception>(() => battlefields.GetBattlefieldMembers(-5, ref members));
            yield return null;
        }

        [UnityTest]
        public IEnumerator In_a_danger_area_its_fraction_is_handed_over_and_outside_the_player_is_again()
        {
            yield return EnterMission();
            var area = Mission<IDangerAreaManager>();
            var inside = new Vector3(-100f, 0f, 100f);
            // At (-100, 0, 100) Gangster must become the active danger-area fraction. A second
            // later a gangster guard is handed to the NPC manager, while a civilian guard stays a
            // pedestrian.
            Mission<IPlayerManager>().TeleportPlayer(inside, Quaternion.identity);
            yield return Until(() => area.GetActiveDangerAreaFraction() == FractionType.Gangster, 100);
            yield return Seconds(1f);
            int gangster = Guard("NPC/BlackGangster1", inside + new Vector3(5f, 0f, 0f));
            int civilian = Guard("NPC/SimpleMan1", inside + new Vector3(-5f, 0f, 0f));
            yield return Until(() => NPCs.IsContainsID(gangster), 100);
            Assert.IsTrue(Pedestrians.IsContainsID(civilian));

            // Back at the origin, the active fraction returns to Player.
            Mission<IPlayerManager>().TeleportPlayer(Vector3.zero, Quaternion.identity);
            yield return Until(() => area.GetActiveDangerAreaFraction() == FractionType.Player, 100);
        }

        [UnityTest]
        public IEnumerator Walkers_are_of_the_district_of_the_sector_they_spawn_in()
        {
            yield return EnterMission();
            var districts = Bean<IDatabaseManager>().GetInfo<LocationDistricts>("DistrictSkyscraperCity");
            var seen = new HashSet<FractionType>();
            var checkedIds = new HashSet<int>();
            // The loop runs at most 1500 frames and stops early once two fractions are seen.
            for (int frame = 0; frame < 1500 && seen.Count < 2; frame++)
            {
                // checkedIds.Add inside Where both filters and marks the ids, so each walker is
                // checked only once, in the first frame it is seen.
                foreach (var one in Walkers().Where(p => checkedIds.Add(p.ID)))
                {
                    // The walker's sector keys SpawnDistributionBySector. Its fraction must be
                    // among the fractions of that sector's NPC ids, each looked up as NPCInfo.
                    var sector = Mission<ISectorManager>().GetSector(one.Transform.position);
                    var names = districts.SpawnDistributionBySector[sector].NPCDistribution.Select(n => n.NpcId);
                    Assert.Contains(one.Fraction, names.Select(n => Bean<IDatabaseManager>().GetInfo<NPCInfo>(n).Fraction).ToList());
                    seen.Add(one.Fraction);
                }
                yield return null;
            }
            // AreEquivalent ignores order but needs exactly Civilian and Gangster, so a third
            // fraction seen would also fail.
            CollectionAssert.AreEquivalent(new[] { FractionType.Civilian, FractionType.Gangster }, seen);
        }

        /// <summary>A model with the bones given, each at (1, 1, 1) under it.</summary>
        private static ModelHelper Model(params HumanBodyBones[] bones)
        {
            var model = new GameObject("Model").AddComponent<ModelHelper>();
            foreach (var bone in bones)
            {
                var transform = new GameObject(bone.ToString()).transform;
                transform.SetParent(model.transform);
                // Each bone starts at local (1,1,1) with identity rotation and unit scale, the
                // values the copy test expects an untouched bone to keep.
                transform.localPosition = Vector3.one;
                // The bone is registered in BodyBones by type as well as parented under the model.
                model.BodyBones.Add(new BodyBone { BoneType = bone, Transform = transform });
            }
            return model;
        }

        [Test]
        public void A_pose_copied_from_a_fresh_cache_leaves_a_bone_the_source_does_not_map_as_it_is()
        {
            var source = Model(HumanBodyBones.Hips);
            // The source hips are moved to local (0,1,0) before the cache is saved, and the copy
            // must carry that value to the target's hips.
            source.GetBoneTransform(HumanBodyBones.Hips).localPosition = Vector3.up;
            var target = Model(HumanBodyBones.Hips, HumanBodyBones.Head);
            // Only the source's cache is saved. The target's head has no counterpart in the source
            // and must keep (1,1,1), unit scale and identity rotation.
            source.SaveBonesCache();

            ModelUtils.CopyModelTransforms(source, target);

            Assert.AreEqual(Vector3.up, target.GetBoneTransform(HumanBodyBones.Hips).localPosition);
            var head = target.GetBoneTransform(HumanBodyBones.Head);
            Assert.AreEqual(Vector3.one, head.localPosition);
            Assert.AreEqual(Vector3.one, head.localScale);
            Assert.AreEqual(Quaternion.identity, head.localRotation);
        }
    }
}
