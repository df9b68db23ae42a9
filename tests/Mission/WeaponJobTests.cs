/*
 * Play-mode tests that drive the mission through its services and check the results in ammo,
 * health, storage counts, scene objects and events. Each test first enters the city with chosen
 * stored items, then raises input events, teleports the player or calls a manager directly. Every
 * mission helper resolves its service from SceneContext.Instance, so it is used only after
 * EnterMission has finished. Press and Tap return each input to zero, because input passes on
 * changes only. The actors list is filled by the listener that EnterMission adds last, and only
 * the collision test reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Battlefield;
using Brarorix.Top.Mission.CommonGameUI;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.Inventory;
using Brarorix.Top.Mission.PDOManager;
using Brarorix.Top.Mission.Pickups;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.PlayerShoot;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.TargetMark;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.WaterManager;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
using Object = UnityEngine.Object;

namespace Brarorix.Tests.Mission
{
    /// <summary>The player's weapons and items and the mission's services.</summary>
    public class WeaponJobTests : GameTest
    {
        /// <summary>Every sound and effect the weapons set off has its entry.</summary>
        protected override string[] Unwanted => NoEntry;

        /// <summary>
        /// Holds the type names of the PlayerActorChangeEvents that reach the listener EnterMission
        /// adds, in arrival order; the collision test expects it to hold exactly one name.
        /// </summary>
        private readonly List<string> actors = new List<string>();

        /// <summary>
        /// Each property below calls GetBean again on every read, so a test never keeps a service
        /// reference across a scene change.
        /// </summary>
        private static T Mission<T>() where T : IBean => SceneContext.Instance.GetBean<T>();

        private static IPlayerManager Player => Mission<IPlayerManager>();

        private static IInventoryManager Inventory => Mission<IInventoryManager>();

        /// <summary>
        /// Storage is where ammo and med kits are drawn from, so this count shows what a reload, a
        /// kit or a pickup took or added.
        /// </summary>
        private static int Stored(string item) => Bean<IStorageManager>().GetItemCount(item);

        /// <summary>
        /// Every simulated input is a value on one input type; 0 is the released state that the
        /// helpers return to.
        /// </summary>
        private static void Raise(InputType type, float value) => Bean<IInputManager>().RaiseInputEvent(type, value);

        /// <summary>A button's press and release (the input passes on changes only).</summary>
        private static void Press(InputType type, float value = 1f)
        {
            Raise(type, value);
            // Without this release, a second Press with the same value would be no change and the
            // input would not pass it on; ChangeWeapon with -1 steps backwards instead.
            Raise(type, 0f);
        }

        /// <summary>Shoot held for one frame: the shot, or the reload an empty clip starts.</summary>
        private static IEnumerator Tap()
        {
            Raise(InputType.Shoot, 1f);
            // One frame passes between press and release, so a frame runs with Shoot held; on an
            // empty clip that frame starts the reload instead of a shot.
            yield return null;
            Raise(InputType.Shoot, 0f);
        }

        /// <summary>
        /// Returns TeleportPlayer's answer, and the tests assert that it is true before they wait
        /// for the move to take effect.
        /// </summary>
        private static bool Teleport(float x, float y, float z) => Player.TeleportPlayer(new Vector3(x, y, z), Quaternion.identity);

        /// <summary>
        /// The player's hit receiver is reached through the dialer by the player's id, with -1 as
        /// the attacker id and Simple damage pushed downward.
        /// </summary>
        private static void Hit(float damage) =>
            Mission<IUniversalDialer>().Dial<IHitReceiverManager>(Player.GetPlayerID()).Hit(Player.GetPlayerID(), -1, damage, DamageType.Simple, Vector3.zero, Vector3.down);

        /// <summary>The way into the mission with the items given in storage (weapons equipped): the menu
        /// (tutorial passed), into the scene view, frames till the city; actor changes recorded.</summary>
        private IEnumerator EnterMission(params (string Item, int Count)[] items)
        {
            yield return StartGame();
            // The tutorial flag is saved before the scene view opens, so the flow goes into the
            // mission and not the tutorial.
            Bean<IPreferenceManager>().SaveValue("TutorialIsPassedKey", true);
            foreach (var (item, count) in items)
            {
                // ChangeItemCount adds to the stored count; everything is given before the scene
                // opens, so the mission starts with it.
                Bean<IStorageManager>().ChangeItemCount(item, count);
                // Only weapons are equipped into slots; ammo and items stay in storage, where the
                // inventory and med-kit use draw from them.
                if (item.StartsWith("Weapon/"))
                {
                    Bean<ISlotsManager>().EquipItem(item);
                }
            }
            Bean<ICanvasManager>().OpenSceneView();
            yield return Until(() => Bean<ILoadSceneManager>().IsLocationSceneLoaded("SkyscraperCity"));
            yield return Seconds(1f);
            // The listener is added only after loading, so actor changes made while the scene
            // starts are not recorded and the list holds only what the test causes.
            Mission<ICurrentActorProcessor>().AddListener<PlayerActorChangeEvent>(e => actors.Add(e.Actor.GetType().Name));
        }

        [UnityTest]
        public IEnumerator Weapon_ChangeWeapon_steps_to_the_next_weapon_wrapping_and_places_its_model()
        {
            // Only the Glock is stored; the bat is current without being stored, so the cycle here
            // is Bat, Glock, Bat.
            yield return EnterMission(("Weapon/Glock", 1));
            var presenter = Player.GetCurrentPlayerPresenter();
            Assert.AreEqual("Weapon/Bat", Inventory.GetCurrentWeaponInfo().GetName());

            Press(InputType.ChangeWeapon);
            Assert.AreEqual("Weapon/Glock", Inventory.GetCurrentWeaponInfo().GetName());
            // The muzzle sits under the weapon model instance, so its parent is the instantiated
            // prefab, named with "(Clone)", and the model hangs under WeaponPlaceholder.
            var model = presenter.GetMuzzleTransform().parent;
            Assert.AreEqual("Weapon/Glock(Clone)", model.name);
            Assert.AreEqual("WeaponPlaceholder", model.parent.name);
            // The animator's HasWeapon flag is true for the pistol and false again for the bat.
            Assert.IsTrue(presenter.GetAnimator().GetBool("HasWeapon"));

            Press(InputType.ChangeWeapon);
            Assert.AreEqual("Weapon/Bat", Inventory.GetCurrentWeaponInfo().GetName());
            Assert.IsFalse(presenter.GetAnimator().GetBool("HasWeapon"));
            // Stepping back from the bat wraps around to the Glock, the only other weapon.
            Press(InputType.ChangeWeapon, -1f);
            Assert.AreEqual("Weapon/Glock", Inventory.GetCurrentWeaponInfo().GetName());
        }

        [UnityTest]
        public IEnumerator Reload_an_empty_clip_fills_from_storage_one_over_the_reload_speed_later()
        {
            yield return EnterMission(("Weapon/Glock", 1), ("Ammo/9mm", 20));
            Press(InputType.ChangeWeapon);
            // A freshly equipped pistol starts with an empty clip even though 20 rounds are
            // stored.
            Assert.AreEqual(0, Inventory.GetLoadedAmmo());

            // A switch to the bat drops the reload begun: back on the pistol its clip is still empty.
            yield return Tap();
            Press(InputType.ChangeWeapon);
            // 1.1 s is longer than the reload measured below, so the clip would be full by now if
            // the switch had not dropped the reload.
            yield return Seconds(1.1f);
            Press(InputType.ChangeWeapon, -1f);
            yield return null;
            Assert.AreEqual(0, Inventory.GetLoadedAmmo());

            yield return Tap();
            // The second reload ends between 0.9 s and 1.1 s after the tap: at 0.9 s the clip is
            // still 0 of 20, and by 1.1 s it holds 12.
            yield return Seconds(0.9f);
            Assert.AreEqual(0, Inventory.GetLoadedAmmo());
            Assert.AreEqual(20, Inventory.GetTotalAmmo());
            yield return Seconds(0.2f);
            // The clip fills to 12 and leaves 20 - 12 = 8 in total; storage also drops to 8, so
            // loaded rounds are taken out of storage.
            Assert.AreEqual(12, Inventory.GetLoadedAmmo());
            Assert.AreEqual(8, Inventory.GetTotalAmmo());
            Assert.AreEqual(8, Stored("Ammo/9mm"));
        }

        [UnityTest]
        public IEnumerator Quest_weapon_has_endless_ammo_and_locks_switching_a_vehicle_gun_fires_from_each_muzzle()
        {
            yield return EnterMission(("Weapon/Glock", 1));
            // A weapon from storage cannot become the quest weapon and makes EquipQuestWeapon
            // throw.
            Assert.Throws<Exception>(() => Inventory.EquipQuestWeapon("Weapon/Glock"));
            Inventory.EquipQuestWeapon("Weapon/QuestPistol");
            Press(InputType.ChangeWeapon);
            Assert.AreEqual("Weapon/QuestPistol", Inventory.GetCurrentWeaponInfo().GetName());
            // The quest pistol reads 999 both loaded and in total, the endless ammo named in the
            // test.
            Assert.AreEqual(999, Inventory.GetLoadedAmmo());
            Assert.AreEqual(999, Inventory.GetTotalAmmo());
            // Unequipping the quest weapon puts the bat back as the current weapon.
            Inventory.UnequipQuestWeapon();
            Assert.AreEqual("Weapon/Bat", Inventory.GetCurrentWeaponInfo().GetName());
            Press(InputType.ChangeWeapon);

            // The source values only set the count of muzzles; their places are set next, 2 m to
            // either side, 1.5 m up and 2 m ahead.
            var muzzles = new[] { -2f, 2f }.Select(x => new GameObject("Muzzle").transform).ToArray();
            muzzles[0].position = new Vector3(-2f, 1.5f, 2f);
            muzzles[1].position = new Vector3(2f, 1.5f, 2f);
            Inventory.EquipVehicleWeapon("Weapon/VehicleGun", muzzles);
            Raise(InputType.Shoot, 1f);
            yield return Seconds(0.6f);
            Raise(InputType.Shoot, 0f);
            // Rockets are sorted by x so the first can be matched to the left muzzle and the
            // second to the right.
            var rockets = Object.FindObjectsOfType<Rocket>().OrderBy(r => r.transform.position.x).ToArray();
            // Shoot held 0.6 s gives exactly two rockets, one beyond x -1 and one beyond x 1, so
            // each muzzle fired once.
            Assert.AreEqual(2, rockets.Length);
            Assert.Less(rockets[0].transform.position.x, -1f);
            Assert.Greater(rockets[1].transform.position.x, 1f);
        }

        [UnityTest]
        public IEnumerator Shoot_held_1_s_spends_fire_rate_rounds_on_alarmed_shots_and_none_in_free_fall()
        {
            // 24 stored rounds: the first reload fills the clip with 12 and leaves 12 in storage.
            yield return EnterMission(("Weapon/Glock", 1), ("Ammo/9mm", 24));
            Press(InputType.ChangeWeapon);
            yield return Tap();
            yield return Seconds(1.1f);
            // No battlefield exists until shots are fired.
            Assert.AreEqual(0, Mission<IBattlefieldManager>().GetBattlefieldsCount());

            Raise(InputType.Shoot, 1f);
            // Fifty frames of Shoot held spend four rounds, so the clip goes from 12 to 12 - 4 =
            // 8.
            yield return Frames(50);
            Raise(InputType.Shoot, 0f);
            Assert.AreEqual(12 - 4, Inventory.GetLoadedAmmo());
            // The shots open one battlefield, the alarm named in the test.
            Assert.AreEqual(1, Mission<IBattlefieldManager>().GetBattlefieldsCount());

            // At 40 m up the player is falling 0.2 s later, and half a second of Shoot held spends
            // nothing: the clip stays at 8.
            Assert.IsTrue(Teleport(0f, 40f, 0f));
            yield return Seconds(0.2f);
            Raise(InputType.Shoot, 1f);
            yield return Seconds(0.5f);
            Assert.AreEqual(8, Inventory.GetLoadedAmmo());
        }

        [UnityTest]
        public IEnumerator Consumables_a_med_kit_used_heals_half_the_max_HP_and_one_is_used_by_itself_at_a_fifth()
        {
            yield return EnterMission(("Item/SmallMedkit", 1));
            var max = Player.GetPlayerMaxHP();
            // With max HP 100, a 60-point hit on full health leaves 40 HP.
            Hit(max * 0.6f);
            var hp = Player.GetPlayerHP();
            Press(InputType.UseMedKit);
            // The kit adds half the max at once: 40 + 50 = 90 of 100.
            Assert.AreEqual(hp + max * 0.5f, Player.GetPlayerHP(), 0.01f);
            yield return null;
            // The kit leaves storage a frame after use.
            Assert.AreEqual(0, Stored("Item/SmallMedkit"));

            Bean<IStorageManager>().ChangeItemCount("Item/SmallMedkit", 1);
            // The hit leaves 0.15 of the max, below the fifth named in the test, so the single
            // stored kit is used on its own: 15 + 50 = 65 of 100.
            Hit(Player.GetPlayerHP() - max * 0.15f);
            yield return Frames(2);
            Assert.AreEqual(max * 0.65f, Player.GetPlayerHP(), 0.01f);
            Assert.AreEqual(0, Stored("Item/SmallMedkit"));
        }

        [UnityTest]
        public IEnumerator Pickups_standing_on_the_money_spawner_adds_its_amount_and_again_once_it_respawns()
        {
            yield return EnterMission();
            var money = Stored("Currency/Money");
            Assert.IsTrue(Teleport(10f, 0f, 10f));
            yield return Seconds(0.5f);
            // Standing on the spawner at (10, 0, 10) adds its 50 within half a second.
            Assert.AreEqual(money + 50, Stored("Currency/Money"));
            yield return Seconds(29f);
            // At 29.5 s the spawner has not come back; by 31 s it has paid again, so it respawns
            // in between.
            Assert.AreEqual(money + 50, Stored("Currency/Money"));
            yield return Seconds(1.5f);
            Assert.AreEqual(money + 100, Stored("Currency/Money"));
        }

        [UnityTest]
        public IEnumerator Explosion_hurts_by_distance_pushes_a_crate_and_spares_the_player_behind_a_wall()
        {
            yield return EnterMission();
            var explosions = Mission<IExplosionManager>();
            var hp = Player.GetPlayerHP();
            Assert.IsTrue(Teleport(0f, 0f, 27f));
            yield return Seconds(0.2f);
            // The blast is 6 m from the player at z 27, yet HP stays the same, because the wall
            // named in the test stands between them.
            explosions.InitExplosion(ExplosionType.Car, new Vector3(0f, 1f, 33f));
            Assert.AreEqual(hp, Player.GetPlayerHP());

            Assert.IsTrue(Teleport(0f, 0f, 0f));
            yield return Seconds(0.2f);
            // The crate is found by its exact place; First throws if no crate stands there.
            var crate = Object.FindObjectsOfType<PseudoDynamicObject>().First(c => c.transform.position == new Vector3(5f, 0.5f, 5f));
            explosions.InitExplosion(ExplosionType.Car, new Vector3(2f, 1f, 2f));
            // The player is taken as standing at (0.3, 1, 0.3), so distance = √(1.7² + 1.7²) ≈
            // 2.404 and damage = 100 × (1 - 2.404 / 8) ≈ 69.95.
            var distance = Vector3.Distance(new Vector3(2f, 1f, 2f), new Vector3(0.3f, 1f, 0.3f));
            Assert.AreEqual(hp - 100f * (1f - distance / 8f), Player.GetPlayerHP(), 0.01f);
            yield return Frames(2);
            // Two frames on, the crate within the blast has turned dynamic and is moving.
            Assert.IsTrue(crate.IsAlreadyDynamic);
            Assert.Greater(crate.RigidbodyInstance.velocity.magnitude, 0f);
        }

        [UnityTest]
        public IEnumerator Projectile_a_thrown_grenade_lands_explodes_with_its_sound_and_goes_back_to_the_pool()
        {
            yield return EnterMission(("Weapon/Grenade", 1), ("Ammo/Grenade", 3));
            Press(InputType.ChangeWeapon);
            // The first tap reloads from the 3 stored grenades and, 1.1 s later, the second tap
            // throws one.
            yield return Tap();
            yield return Seconds(1.1f);
            yield return Tap();
            var grenade = Object.FindObjectsOfType<Grenade>().Single();
            // The grenade's object is deactivated once it explodes, which is its return to the
            // pool; the wait is capped at 200.
            yield return Until(() => !grenade.gameObject.activeSelf, 200);
            // It lands ahead of the player (z over 3) and near the ground (y under 0.5).
            Assert.Less(grenade.transform.position.y, 0.5f);
            Assert.Greater(grenade.transform.position.z, 3f);
            Assert.IsTrue(Bean<SoundManager>().GetComponentsInChildren<AudioSource>().Any(source => source.isPlaying && source.clip.name == SoundType.FireExplosion));
            Assert.IsTrue(Object.FindObjectsOfType<PseudoDynamicObject>().Any(c => c.IsAlreadyDynamic));
            // One grenade left storage, 3 → 2.
            Assert.AreEqual(2, Stored("Ammo/Grenade"));
        }

        [UnityTest]
        public IEnumerator Dialer_finds_the_player_by_id_answers_nothing_for_an_unknown_id_and_throws_for_an_unsupported_type()
        {
            yield return EnterMission();
            var dialer = Mission<IUniversalDialer>();
            // Dialing the player's own id returns the player manager itself.
            Assert.AreSame(Player, dialer.Dial<IHitReceiverManager>(Player.GetPlayerID()));

            var hp = Player.GetPlayerHP();
            // An id the mission has not issued still gets a receiver, whose Hit leaves the
            // player's HP unchanged and which reports its target as not alive.
            var nobody = dialer.Dial<IHitReceiverManager>(int.MaxValue - 2);
            nobody.Hit(int.MaxValue - 2, Player.GetPlayerID(), 50f, DamageType.Bullet, Vector3.zero, Vector3.forward);
            Assert.IsFalse(nobody.IsHitTargetLivelyAndNotDead(int.MaxValue - 2, Vector3.zero, Vector3.forward));
            Assert.AreEqual(hp, Player.GetPlayerHP());
            // Asking for a type the dialer does not serve for that id throws InvalidCastException.
            Assert.Throws<InvalidCastException>(() => dialer.Dial<IPlayerManager>(int.MaxValue - 2));
        }

        [UnityTest]
        public IEnumerator Collisions_a_box_of_two_colliders_reaches_the_player_once()
        {
            yield return EnterMission();
            // A single rigidbody carries two box colliders 0.4 m apart, so both can touch the
            // player in the same hit.
            var box = new GameObject("Box", typeof(Rigidbody));
            foreach (var x in new[] { -0.2f, 0.2f })
            {
                var part = new GameObject("Part", typeof(BoxCollider));
                part.transform.SetParent(box.transform, false);
                part.transform.localPosition = new Vector3(x, 0f, 0f);
            }
            box.transform.position = Player.GetPlayerPosition() + new Vector3(0f, 1f, 3f);
            box.GetComponent<Rigidbody>().useGravity = false;
            // With gravity off, it flies at 12 m/s straight at the player from 3 m ahead and 1 m
            // up.
            box.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, -12f);
            yield return Until(() => actors.Count > 0, 100);
            yield return Frames(5);
            // The five extra frames give a second collider time to report; only one ragdoll change
            // must show.
            CollectionAssert.AreEqual(new[] { "RagdollPlayerActor" }, actors);
        }

        [UnityTest]
        public IEnumerator IDs_the_player_a_pickup_and_the_target_mark_each_have_their_own()
        {
            yield return EnterMission();
            var pickup = Mission<IPickupManager>().CreatePickupNonConsumable("Pickup/Money", 1, new Vector3(-50f, 0f, -50f), Quaternion.identity);
            var next = Mission<IRuntimeGeneratorID>().GetUniqueID();
            // Player id, pickup id and the next generated id are all different.
            CollectionAssert.AllItemsAreUnique(new[] { Player.GetPlayerID(), pickup, next });
            Assert.IsTrue(Mission<IPickupManager>().IsContainsID(pickup));
            // The pickup manager knows its own pickup's id and not the player's.
            Assert.IsFalse(Mission<IPickupManager>().IsContainsID(Player.GetPlayerID()));

            Mission<ITargetMarkManager>().SetTaget(new GameObject("Target").transform);
            yield return Frames(2);
            var icons = Object.FindObjectsOfType<MapIcon>().Select(i => i.SpriteRenderer.sprite.name).ToList();
            // Setting a target adds a QuestTarget icon next to the player's icon on the map.
            Assert.IsTrue(icons.Contains("PlayerIcon") && icons.Any(name => name.StartsWith("QuestTarget")));
        }

        [UnityTest]
        public IEnumerator Water_bands_below_the_pool_top_are_walking_swimming_and_underwater()
        {
            yield return EnterMission();
            var water = Mission<IWaterManager>();
            // At x 60 the pool's top is at 0.5: 0.3 is above the band, -0.3 is walking, -1
            // swimming and -2 underwater.
            var bands = new[] { 0.3f, -0.3f, -1f, -2f }.Select(y => water.GetWaterInteractionType(new Vector3(60f, y, 0f), out _));
            CollectionAssert.AreEqual(new[] { WaterInteractionType.None, WaterInteractionType.Walking, WaterInteractionType.Swiming, WaterInteractionType.Underwater }, bands);
            water.GetWaterInteractionType(new Vector3(60f, -1f, 0f), out var top);
            Assert.AreEqual(0.5f, top, 0.001f);
            // At x 0 there is no pool, so any depth gives None.
            Assert.AreEqual(WaterInteractionType.None, water.GetWaterInteractionType(new Vector3(0f, -1f, 0f)));
        }

        [UnityTest]
        public IEnumerator Mark_a_target_off_screen_right_pins_the_mark_45_px_inside_the_edge_with_its_distance()
        {
            yield return EnterMission();
            var target = new GameObject("Target").transform;
            // The target is 100 m to the right and 10 m ahead, off the screen's right side.
            target.position = Player.GetPlayerPosition() + new Vector3(100f, 0f, 10f);
            Mission<ITargetMarkManager>().SetTaget(target);
            yield return Frames(2);

            var view = (Component)Mission<ICommonGameView>();
            // Reads the view's markObject part by name.
            var mark = (GameObject)global::Player.SceneParts.Get(view, "markObject");
            Assert.IsTrue(mark.activeSelf);
            Assert.AreEqual(Screen.width - 45f, mark.transform.position.x, 0.5f);
            // The offset is (100, 1, 10) with the one-metre lift, so √10101 ≈ 100.50 rounds to 101
            // and the text reads "101 M".
            var distance = Mathf.RoundToInt(Vector3.Distance(target.position + Vector3.up, Player.GetPlayerPosition()));
            Assert.AreEqual(distance + " M", ((UnityEngine.UI.Text)global::Player.SceneParts.Get(view, "markDistanceText")).text);
            Assert.IsTrue(Object.FindObjectsOfType<MapIcon>().Any(i => i.SpriteRenderer.sprite.name.StartsWith("QuestTarget")));
        }

        [UnityTest]
        public IEnumerator Sectors_a_teleport_100_m_east_activates_two_columns_further_and_drops_two_behind()
        {
            yield return EnterMission();
            var activated = new List<int>();
            var deactivated = new List<int>();
            Mission<ISectorManager>().AddListener<SectorActivateEvent>(e => activated.AddRange(e.ReadOnlySectors));
            Mission<ISectorManager>().AddListener<SectorDeactivateEvent>(e => deactivated.AddRange(e.ReadOnlySectors));

            // Sector ids are row × 10 + column, as the sector-id test checks with 90 and 9, so
            // columns 7 and 8 of rows 4 to 6 wake and columns 4 and 5 sleep.
            Assert.IsTrue(Teleport(100f, 0f, 0f));
            yield return Seconds(2f);
            CollectionAssert.AreEquivalent(new[] { 47, 48, 57, 58, 67, 68 }, activated);
            CollectionAssert.AreEquivalent(new[] { 44, 45, 54, 55, 64, 65 }, deactivated);
            // x 140 falls in one of the newly active columns.
            Assert.IsTrue(Mission<ISectorManager>().IsInActiveSector(new Vector3(140f, 0f, 0f)));
        }

        [UnityTest]
        public IEnumerator Ammo_a_melee_weapon_never_shoots_and_an_empty_clip_with_nothing_carried_stays_empty()
        {
            yield return EnterMission(("Weapon/Glock", 1));
            // The bat is melee and never able to shoot.
            Assert.IsFalse(Inventory.IsAvailableToShoot());
            Press(InputType.ChangeWeapon);
            // The pistol with nothing stored cannot shoot either, and 1.1 s later its clip is
            // still empty.
            Assert.IsFalse(Inventory.IsAvailableToShoot());
            yield return Seconds(1.1f);
            Assert.AreEqual(0, Inventory.GetLoadedAmmo());
            // Ammo is read by slot: slot 1, the pistol, answers with total 0; slot 0, the bat, and
            // slot 2, past the last weapon, return false.
            Assert.IsTrue(Inventory.GetWeaponAmmo(1, out var ammo));
            Assert.AreEqual(0, ammo.TotalAmmo);
            Assert.IsFalse(Inventory.GetWeaponAmmo(0, out _));
            Assert.IsFalse(Inventory.GetWeaponAmmo(2, out _));
        }

        [UnityTest]
        public IEnumerator Vehicle_weapons_need_a_vehicle_gun_a_ranged_weapon_and_a_slot_with_a_trigger()
        {
            yield return EnterMission();
            var muzzles = new[] { new GameObject("Muzzle").transform };
            // Each bad call throws its own exception: a null name, a weapon that is not a vehicle
            // gun, slot 2 with only one muzzle, and a melee weapon given to the shoot manager.
            Assert.Throws<ArgumentNullException>(() => Inventory.EquipVehicleWeapon(null, muzzles));
            Assert.Throws<Exception>(() => Inventory.EquipVehicleWeapon("Weapon/Glock", muzzles));
            Assert.Throws<ArgumentOutOfRangeException>(() => Inventory.EquipVehicleWeapon("Weapon/VehicleGun", muzzles, 2));
            Assert.Throws<ArgumentException>(() => Mission<IPlayerShootManager>().EquipSlotWeapon(Inventory.GetCurrentWeapon(), muzzles));

            // Unequipping with no vehicle weapon still leaves switching allowed.
            Inventory.UnequipVehicleWeapon();
            Assert.IsTrue(Inventory.CanChangeWeapon());
        }

        [UnityTest]
        public IEnumerator Med_kit_is_not_spent_at_full_health_nor_used_when_none_is_left()
        {
            yield return EnterMission(("Item/SmallMedkit", 1));
            // At full health the kit is not used and the stored count stays 1.
            Press(InputType.UseMedKit);
            yield return null;
            Assert.AreEqual(1, Stored("Item/SmallMedkit"));

            Bean<IStorageManager>().ChangeItemCount("Item/SmallMedkit", -1);
            // With no kit left, a hit down to 10% of max, below the fifth that would trigger it,
            // leaves HP where it is.
            Hit(Player.GetPlayerMaxHP() * 0.9f);
            var hp = Player.GetPlayerHP();
            Press(InputType.UseMedKit);
            yield return Frames(2);
            Assert.AreEqual(hp, Player.GetPlayerHP());
        }

        [UnityTest]
        public IEnumerator Explosion_leaves_out_the_colliders_it_is_told_to_ignore_and_gives_them_their_layer_back()
        {
            yield return EnterMission();
            var colliders = new List<Collider>();
            Player.GetCurrentPlayerPresenter().GetPlayerColliders(ref colliders);
            var layers = colliders.Select(c => c.gameObject.layer).ToList();
            var hp = Player.GetPlayerHP();

            // The player's own colliders are passed as ignored: a grenade 1 m ahead takes no HP,
            // and every collider's layer matches its value from before.
            Mission<IExplosionManager>().InitExplosion(ExplosionType.Grenade, Player.GetPlayerPosition() + Vector3.forward, colliders.ToArray());
            Assert.AreEqual(hp, Player.GetPlayerHP());
            CollectionAssert.AreEqual(layers, colliders.Select(c => c.gameObject.layer));
        }

        [UnityTest]
        public IEnumerator Sector_ids_count_columns_along_x_and_rows_along_z_and_a_point_off_the_net_throws()
        {
            yield return EnterMission();
            var sectors = Mission<ISectorManager>();
            // 90 is column 0 of row 9 at (-240, 240); 9 is column 9 of row 0 at (240, -240).
            Assert.AreEqual(90, sectors.GetSector(new Vector3(-240f, 0f, 240f)));
            Assert.AreEqual(9, sectors.GetSector(new Vector3(240f, 0f, -240f)));
            var around = new List<int>();
            sectors.GetAroundSectors(0, ref around);
            // The corner sector 0 has only itself and three neighbours: 1, 10 and 11.
            CollectionAssert.AreEquivalent(new[] { 0, 1, 10, 11 }, around);
            // Distance is in sector units: 0 to 11 is one column and one row, √2.
            Assert.AreEqual(Mathf.Sqrt(2f), sectors.DistanceBetweenSectors(0, 11), 1e-5f);
            // x 251 lies past the net's edge and throws with a message starting "Out of sector
            // net".
            var error = Assert.Throws<ArgumentException>(() => sectors.GetSector(new Vector3(251f, 0f, 0f)));
            StringAssert.StartsWith("Out of sector net", error.Message);
        }

        [UnityTest]
        public IEnumerator Water_offsets_out_of_order_stop_the_water_manager()
        {
            yield return EnterMission();
            var water = (WaterManager)Mission<IWaterManager>();
            // A swim offset of 3 puts the offsets out of order, so rechecking them in PostResolved
            // throws.
            global::Player.SceneParts.Set(water, "swimOffset", 3f);
            var error = Assert.Throws<Exception>(() => water.PostResolved());
            StringAssert.Contains("incorrect offset parameters", error.Message);
        }
    }
}
