/*
 * Checks the global services from a running game: the reward-ad sand watch timing, the banner
 * after a load failure, preference saving and typed loading, untyped JSON, wallet clamping,
 * equipment slots, skill upgrades, remote config delivery, and the options screen's language and
 * volume controls. Many checks read non-public serialized fields by reflection through Field, and
 * timed steps wait in real seconds through RealSeconds so a changed time scale does not shorten
 * them. Restart is used after a change to check which values each service keeps on a new start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Global.Ads;
using Brarorix.Top.Global.JSON;
using Brarorix.Top.Global.Localization;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.MenuUI.Options.OptionsUIPanel;
using Brarorix.Top.Global.MenuUIToolbar;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.RemoteConfig;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Stats;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Mission.SkillUIPanel;
using Brarorix.Top.UI.IAP;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;
using UnityEngine.UI;

namespace Brarorix.Tests.Global
{
    public class ServiceJobTests : GameTest
    {
        /// <summary>Every text the screens show has its translation.</summary>
        protected override string[] Unwanted => Untranslated;

        /// <summary>A serialized field of a scene object, as the scene asset set it.</summary>
        private static T Field<T>(object owner, string name)
        {
            // GetField returns null for a name the runtime type does not declare or inherit as a
            // visible field; private fields of a base class are not found, so a wrong name ends in
            // a NullReferenceException and a wrong T in an InvalidCastException.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return (T)owner.GetType().GetField(name, flags).GetValue(owner);
        }

        private static IEnumerator RealSeconds(float seconds)
        {
            // WaitForSecondsRealtime ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(seconds);
        }

        /// <summary>The source playing the toolbar's menu music.</summary>
        public static AudioSource MenuMusic()
        {
            // First, unlike Single, accepts more than one playing source with the menu music clip.
            return Bean<SoundManager>().GetComponentsInChildren<AudioSource>().First(s => s.isPlaying && s.clip.name == SoundType.MenuMusic);
        }

        private static string Label(string name)
        {
            // GameObject.Find sees only active objects and returns null when none has the name.
            return GameObject.Find(name).GetComponent<Text>().text;
        }

        [UnityTest]
        public IEnumerator Credits_tab_sets_the_ads_sand_watch_next_frame_then_every_ten_seconds()
        {
            yield return StartGame();
            // The watch is reached through the private adsViewItem field and hidden first, so the
            // test sees the view turn it on.
            var sandWatch = Field<GameObject>(Field<object>(Bean<IAPView>(), "adsViewItem"), "SandWatch");
            sandWatch.SetActive(false);

            // Still hidden in the frame of the click and shown one frame later; hidden again, it
            // stays off through 9.8 seconds and is back by 10.2, bracketing a ten-second recheck.
            Bean<MenuToolbarView>().AddMoneyButtonClick();
            Assert.IsFalse(sandWatch.activeSelf);
            yield return null;
            Assert.IsTrue(sandWatch.activeSelf, "no reward ad is ready");

            sandWatch.SetActive(false);
            yield return RealSeconds(9.8f);
            Assert.IsFalse(sandWatch.activeSelf);
            yield return RealSeconds(0.4f);
            Assert.IsTrue(sandWatch.activeSelf);
        }

        [UnityTest]
        public IEnumerator A_banner_that_failed_to_load_stays_away_once_hidden_or_ads_are_bought()
        {
            yield return StartGame();
            var ads = Bean<IAdsManager>();
            // The local function reads the field chain again on each call, so it sees a banner
            // that was replaced or cleared.
            object Banner() => Field<object>(Field<object>(Field<object>(ads, "adMob"), "adMobBanner"), "bannerView");
            ads.ToggleBanner(true);
            Assert.IsNotNull(Banner());
            // After the banner is hidden, 30.5 real seconds let the fail check run, and the banner
            // must still be null.
            ads.ToggleBanner(false);
            yield return RealSeconds(30.5f);
            Assert.IsNull(Banner(), "the fail check loads a hidden banner again");

            ads.ToggleBanner(true);
            // MakeAdsFree clears a shown banner at once, and it stays null through the next fail
            // check.
            ads.MakeAdsFree();
            Assert.IsNull(Banner());
            yield return RealSeconds(30.5f);
            Assert.IsNull(Banner());
        }

        [UnityTest]
        public IEnumerator Preferences_reach_player_prefs_within_a_second_and_load_typed_after_a_restart()
        {
            yield return StartGame();
            var prefs = Bean<IPreferenceManager>();
            // The key builder gives the PlayerPrefs key; within a second of saving, that key must
            // exist.
            string key = Bean<ISerializationKeyBuilder>().BuildKey("TestWhen");
            var when = new DateTime(2021, 3, 4, 5, 6, 7);
            prefs.SaveValue("TestWhen", when);
            prefs.SaveValue("TestLanguage", LanguageType.Fr);
            prefs.SaveValue("TestNames", new HashSet<string> { "a", "b" });
            yield return RealSeconds(1f);
            Assert.IsTrue(PlayerPrefs.HasKey(key));

            yield return Restart();
            prefs = Bean<IPreferenceManager>();
            // After a restart the DateTime, enum and HashSet values load back with their types.
            Assert.AreEqual(when, prefs.LoadValue("TestWhen", DateTime.MinValue));
            Assert.AreEqual(LanguageType.Fr, prefs.LoadValue("TestLanguage", LanguageType.En));
            CollectionAssert.AreEquivalent(new[] { "a", "b" }, prefs.LoadValue("TestNames", new HashSet<string>()));
        }

        [UnityTest]
        public IEnumerator Untyped_json_gives_back_the_saved_item_counts_and_a_boxed_int()
        {
            yield return StartGame();
            // The one-second wait lets the saved counts reach PlayerPrefs before they are read.
            yield return RealSeconds(1f);
            var json = Bean<IJSONSerializer>();

            object counts = json.Deserialize(PlayerPrefs.GetString(Bean<ISerializationKeyBuilder>().BuildKey("BoughtItems")));
            Assert.IsInstanceOf<Dictionary<string, int>>(counts);
            Assert.AreEqual(500, ((Dictionary<string, int>)counts)["Currency/Money"]);
            // Unboxing with (int) throws if the value comes back boxed as another numeric type
            // such as long.
            Assert.AreEqual(256, (int)json.Deserialize(json.Serialize(256)));
        }

        [UnityTest]
        public IEnumerator Wallet_grants_default_equips_once_and_clamps_a_change_at_zero()
        {
            yield return StartGame();
            var storage = Bean<IStorageManager>();
            // A fresh game starts with 500 money and the bat equipped.
            Assert.AreEqual(500, storage.Money);
            Assert.IsTrue(Bean<ISlotsManager>().IsItemEquipped("Weapon/Bat"));
            var changes = new List<string>();
            storage.AddListener<StorageChangeCountEvent>(e => changes.Add(e.ItemId + " " + e.OldValue + ">" + e.NewValue), EventContextType.Global);

            // A change of -600 from 500 clamps at 0 and raises a single event reading 500>0; the 0
            // is still there after a restart.
            storage.ChangeItemCount("Currency/Money", -600);
            Assert.AreEqual(0, storage.Money);
            CollectionAssert.AreEqual(new[] { "Currency/Money 500>0" }, changes);

            yield return Restart();
            Assert.AreEqual(0, Bean<IStorageManager>().Money);
        }

        [UnityTest]
        public IEnumerator Slots_swap_clothes_on_shared_slots_and_weapons_per_slot_and_keep_them()
        {
            yield return StartGame();
            var slots = Bean<ISlotsManager>();

            // Jacket and DefaultBody replace each other, and Knife replaces Bat; both choices
            // survive the restart, where DefaultBody again displaces Jacket.
            slots.EquipItem("Cloth/Jacket");
            slots.EquipItem("Cloth/DefaultBody");
            slots.EquipItem("Cloth/Jacket");
            slots.EquipItem("Weapon/Knife");
            Assert.IsFalse(slots.IsItemEquipped("Cloth/DefaultBody"));
            Assert.IsFalse(slots.IsItemEquipped("Weapon/Bat"));

            yield return Restart();
            slots = Bean<ISlotsManager>();
            Assert.IsTrue(slots.IsItemEquipped("Cloth/Jacket") && slots.IsItemEquipped("Weapon/Knife"));
            slots.EquipItem("Cloth/DefaultBody");
            Assert.IsFalse(slots.IsItemEquipped("Cloth/Jacket"));
        }

        [UnityTest]
        public IEnumerator A_skill_upgrade_pays_skill_points_and_raises_the_stat_along_its_curve()
        {
            yield return StartGame();
            var stats = Bean<IStatsManager>();
            Assert.AreEqual(110f, stats.GetStatValue(StatTypes.MaxHP), 1e-3f, "DefaultBody adds 0.1");
            Bean<IStorageManager>().SkillPoints = 3;

            Bean<MainUIView>().SkillsButtonClick();
            // The first button of the info panel, counted even when inactive, buys the upgrade:
            // skill points go from 3 to 2 and MaxHP from 110 to 160.
            Bean<SkillView>().GetComponentInChildren<SkillInfoPanel>().GetComponentInChildren<Button>(true).onClick.Invoke();

            Assert.AreEqual(2, Bean<IStorageManager>().SkillPoints);
            Assert.AreEqual(160f, stats.GetStatValue(StatTypes.MaxHP), 1e-3f);
            Assert.Throws<Exception>(() => stats.GetStatValue("Stat/Unknown"));
        }

        [UnityTest]
        public IEnumerator Remote_config_is_announced_on_the_main_thread_with_defaults()
        {
            int thread = 0;
            // Subscribing when the global scene loads, before StartGame completes, means an event
            // fired during start is not missed.
            Action<Scene, LoadSceneMode> listen = (scene, mode) =>
            {
                if (scene.name == Player.Scenes.GlobalScene)
                {
                    Bean<IRemoteConfigManager>().AddListener<OnLoadRemoteConfigEvent>(e => thread = Environment.CurrentManagedThreadId, EventContextType.Global);
                }
            };
            SceneManager.sceneLoaded += listen;
            yield return StartGame();
            SceneManager.sceneLoaded -= listen;
            int mainThread = Environment.CurrentManagedThreadId;

            // Each poll sleeps a millisecond until the event has recorded a thread id, which must
            // equal the main thread's; the defaults are then 180 and 1.
            yield return Until(() => { System.Threading.Thread.Sleep(1); return thread != 0; });
            Assert.AreEqual(mainThread, thread);
            var config = Bean<IRemoteConfigManager>();
            Assert.AreEqual(180L, config.GetLongValue(RemoteConfigParameterName.GameplayStatusUpdateTime));
            Assert.AreEqual(1L, config.GetLongValue(RemoteConfigParameterName.MobHealth));
        }

        [UnityTest]
        public IEnumerator Options_language_retranslates_the_menu_labels_and_is_kept()
        {
            yield return StartGame();
            Assert.AreEqual("PLAY", Label("PlayLabel"));
            Bean<MainUIView>().SettingsButtonClick();
            var options = Bean<OptionsUIView>();
            var dropdown = Field<Dropdown>(options, "languageDropdown");

            // The option is picked by its shown text; setting value fires onValueChanged, so the
            // label is retranslated at once and kept after a restart.
            dropdown.value = dropdown.options.FindIndex(o => o.text == "Русский");
            Assert.AreEqual("ИГРАТЬ", Label("PlayLabel"));

            yield return Restart();
            Assert.AreEqual("ИГРАТЬ", Label("PlayLabel"));
        }

        [UnityTest]
        public IEnumerator Options_sliders_set_channel_volumes_that_are_kept()
        {
            yield return StartGame();
            Assert.AreEqual(1f, MenuMusic().volume);
            Bean<MainUIView>().SettingsButtonClick();
            var options = Bean<OptionsUIView>();
            // Setting Slider.value fires onValueChanged, so music plays at 0.4 and the click at
            // 0.3 right away; after a restart both are loaded back and the radio volume stays at
            // 1.
            Field<Slider>(options, "musicVolume").value = 0.4f;
            Field<Slider>(options, "effectsVolume").value = 0.3f;
            Assert.AreEqual(0.4f, MenuMusic().volume, 1e-6f);
            Bean<MenuToolbarView>().transform.Find("GoToMenuButtonClick").GetComponent<Button>().onClick.Invoke();
            Assert.AreEqual(0.3f, Bean<SoundManager>().GetComponentsInChildren<AudioSource>().Single(s => s.isPlaying && s.clip.name == SoundType.ButtonClick).volume, 1e-6f);

            yield return Restart();
            Assert.AreEqual(0.4f, Bean<ISoundManager>().GetMusicVolume());
            Assert.AreEqual(0.3f, Bean<ISoundManager>().GetEffectVolume());
            Assert.AreEqual(1f, Bean<ISoundManager>().GetRadioVolume());
        }
    }
}
