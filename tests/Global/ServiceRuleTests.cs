/*
 * Checks how global services handle input that should change nothing or fall back to a default,
 * across storage, slots, skills and stats, preferences, remote config, translation and sound.
 * Manager events are counted through global-context listeners, so a call that changes no value
 * must raise none. ServiceJobTests.MenuMusic supplies the music source for the sound checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Global.Localization;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.RemoteConfig;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Stats;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Mission.SkillUIPanel;
using NUnit.Framework;
using UnityEngine.TestTools;
using UnityEngine.UI;

namespace Brarorix.Tests.Global
{
    public class ServiceRuleTests : GameTest
    {
        [UnityTest]
        public IEnumerator Storage_raises_and_saves_only_real_changes_and_lists_owned_items()
        {
            yield return StartGame();
            var storage = Bean<IStorageManager>();
            int events = 0;
            storage.AddListener<StorageChangeCountEvent>(e => events++, EventContextType.Global);

            // None of these three calls raises an event: a change by 0, a set of the gems to 5,
            // and a negative change on ammo that is not owned. The ammo stays not bought.
            storage.ChangeItemCount("Currency/Gems", 0);
            storage.SetItemCount("Currency/Gems", 5);
            storage.ChangeItemCount("Ammo/9mm", -3);
            Assert.AreEqual(0, events);
            Assert.IsFalse(storage.IsItemBought("Ammo/9mm"));

            // Adding 12 ammo is the first real change, so events becomes 1. GetAllItems then lists
            // owned items, here including the Bat but not the Knife.
            storage.ChangeItemCount("Ammo/9mm", 12);
            var owned = new List<IInfo>();
            storage.GetAllItems(ref owned);
            var names = owned.Select(i => i.GetName()).ToList();
            Assert.IsTrue(names.Contains("Ammo/9mm") && names.Contains("Weapon/Bat") && !names.Contains("Weapon/Knife"));
            Assert.AreEqual(1, events);
        }

        [UnityTest]
        public IEnumerator Slots_refuse_a_second_equip_keep_skills_and_preview_in_place_of_the_slot_holder()
        {
            yield return StartGame();
            var slots = Bean<ISlotsManager>();
            slots.EquipItem("Skill/MaxHP1");

            // The Bat is already equipped from the start, so equipping it again throws.
            Assert.Throws<Exception>(() => slots.EquipItem("Weapon/Bat"));
            // Unequip leaves skills equipped and ignores an item that is not equipped, so the
            // skill and the Bat both stay.
            slots.UnequipItem("Skill/MaxHP1");
            slots.UnequipItem("Weapon/Knife");
            Assert.IsTrue(slots.IsItemEquipped("Skill/MaxHP1") && slots.IsItemEquipped("Weapon/Bat"));

            var shown = new List<IInfo>();
            // Passing an item previews it: the jacket is listed last in place of DefaultBody,
            // which the slots still report as equipped.
            slots.GetAllEquippedItems(ref shown, "Cloth/Jacket");
            var names = shown.Select(i => i.GetName()).ToList();
            Assert.AreEqual("Cloth/Jacket", names.Last());
            Assert.IsFalse(names.Contains("Cloth/DefaultBody"));
            Assert.IsTrue(slots.IsItemEquipped("Cloth/DefaultBody"));
        }

        [UnityTest]
        public IEnumerator Skills_stop_at_too_few_points_and_at_the_last_level_and_stats_clamp_at_the_curve_end()
        {
            yield return StartGame();
            var storage = Bean<IStorageManager>();
            var stats = Bean<IStatsManager>();
            int recalculations = 0;
            stats.AddListener<StatsRecalculateEvent>(e => recalculations++, EventContextType.Global);
            // Equipping the jacket raises one recalculation and lifts MaxHP to 120.
            Bean<ISlotsManager>().EquipItem("Cloth/Jacket");
            Assert.AreEqual(120f, stats.GetStatValue(StatTypes.MaxHP), 1e-3f);
            Assert.AreEqual(1, recalculations);

            // With 2 points, the first buy costs 1. The second, at a level-2 cost of 2, is refused
            // and leaves 1 point.
            storage.SkillPoints = 2;
            Bean<MainUIView>().SkillsButtonClick();
            var buy = Bean<SkillView>().GetComponentInChildren<SkillInfoPanel>().GetComponentInChildren<Button>(true);
            buy.onClick.Invoke();
            buy.onClick.Invoke();
            Assert.AreEqual(1, storage.SkillPoints, "level 2 costs 2");

            // With 5 points, the level-2 buy takes 2 and leaves 3. The next click is refused at
            // the last level, and MaxHP reads 200.
            storage.SkillPoints = 5;
            buy.onClick.Invoke();
            buy.onClick.Invoke();
            Assert.AreEqual(3, storage.SkillPoints, "maxed");
            Assert.AreEqual(200f, stats.GetStatValue(StatTypes.MaxHP), 1e-3f);
        }

        [UnityTest]
        public IEnumerator Preferences_convert_stored_values_or_fall_back_to_the_default()
        {
            yield return StartGame();
            var prefs = Bean<IPreferenceManager>();
            // A float of 2.6 read as an int gives 3, before and after a restart, so the value was
            // saved.
            prefs.SaveValue("TestFloat", 2.6f);
            prefs.SaveValue("TestText", "abc");
            Assert.AreEqual(3, prefs.LoadValue("TestFloat", 0));

            yield return Restart();
            prefs = Bean<IPreferenceManager>();
            Assert.AreEqual(3, prefs.LoadValue("TestFloat", 0));
            // A string that does not convert to int gives the default 7. A missing key gives
            // whatever default is passed, here an enum.
            Assert.AreEqual(7, prefs.LoadValue("TestText", 7));
            Assert.AreEqual(LanguageType.Ru, prefs.LoadValue("TestMissing", LanguageType.Ru));
        }

        [UnityTest]
        public IEnumerator Remote_config_getters_give_their_fallback_for_a_value_of_another_type()
        {
            yield return StartGame();
            // Three frames pass before any value is read.
            yield return Frames(3);
            var config = Bean<IRemoteConfigManager>();

            // Reading a parameter through a getter of another type returns that getter's fallback
            // without throwing, such as an empty string or false.
            Assert.AreEqual(35.5, config.GetDoubleValue(RemoteConfigParameterName.MediumQualityFPSThreshold));
            Assert.AreEqual(1.0, config.GetDoubleValue(RemoteConfigParameterName.GameplayStatusUpdateTime));
            Assert.AreEqual(1L, config.GetLongValue(RemoteConfigParameterName.HighQualityFPSThreshold));
            Assert.AreEqual("", config.GetStringValue(RemoteConfigParameterName.AudienceNumber));
            Assert.IsFalse(config.GetBoolValue(RemoteConfigParameterName.MobHealth));
        }

        [UnityTest]
        public IEnumerator Translation_keeps_unknown_keys_and_refuses_languages_without_a_file()
        {
            yield return StartGame();
            var localization = Bean<ILocalizationManager>();

            // Each ~key~ is translated in place. An unknown key keeps the text between its marks,
            // so "~Nothing/Here~" becomes "Nothing/Here".
            Assert.AreEqual("PLAY Nothing/Here", localization.Translate("~Menu/Play~ ~Nothing/Here~"));
            // Only En, Ru and Fr are offered. Changing to De, or asking the name of None, throws.
            CollectionAssert.AreEquivalent(new[] { LanguageType.En, LanguageType.Ru, LanguageType.Fr }, localization.GetAvaibleLanguages());
            Assert.Throws<Exception>(() => localization.ChangeLanguage(LanguageType.De));
            Assert.Throws<Exception>(() => localization.GetLanguageName(LanguageType.None));
        }

        [UnityTest]
        public IEnumerator Channel_volumes_clamp_and_sound_off_mutes_playing_sounds_and_starts_none()
        {
            yield return StartGame();
            var sound = Bean<ISoundManager>();
            var music = ServiceJobTests.MenuMusic();

            // Volumes are clamped to 1, so 1.5 reads back as 1.
            sound.SetMusicVolume(1.5f);
            Assert.AreEqual(1f, sound.GetMusicVolume());
            // Sound off zeroes music that is already playing, and Play returns 0, so no sound
            // starts. Turning sound back on restores volume 1 and makes Play return a positive
            // value.
            sound.SetEnableSoundsStatus(false);
            Assert.AreEqual(0f, music.volume);
            Assert.AreEqual(0, sound.Play(SoundType.ButtonClick));

            sound.SetEnableSoundsStatus(true);
            Assert.AreEqual(1f, music.volume);
            Assert.Greater(sound.Play(SoundType.ButtonClick), 0);
        }
    }
}
