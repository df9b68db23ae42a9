/*
 * Drives the menu-level services through a running game and checks what they do: radio station
 * cycling, the no-ads offer at start, session and retention analytics, play-time reports, store
 * purchases, IAP screen tabs, bundle downloads and the sound channels. Each test starts the game
 * with StartGame and reaches services through Bean. Analytics checks take the count of
 * FirebaseAnalytics.Events before an action and let LoggedSince look only at entries after that
 * point, so events from earlier steps or tests are not counted. A purchase succeeds only for an id
 * passed to StandInStore.AllowNextPurchase, and the TearDown withdraws those allowances after
 * every test. Restart is used to check which values the services keep across a new start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.YesNo;
using Brarorix.Top.Global.Ads;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.IAP;
using Brarorix.Top.Global.Localization;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.MenuUIToolbar;
using Brarorix.Top.Global.NetworkResources;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Sound.Radio;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.UI.IAP;
using Firebase.Analytics;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.TestTools;
using UnityEngine.UI;

namespace Brarorix.Tests.Global
{
    /// <summary>The global services behind the menu: sound, radio, ads, analytics, play time, purchases, downloads.</summary>
    public class MenuServiceJobTests : GameTest
    {
        /// <summary>Every text the screens show has its translation.</summary>
        protected override string[] Unwanted => Untranslated;

        /// <summary>A serialized field's object: the scene builds it as a child named after the field.</summary>
        private static T Child<T>(Component owner, string field) where T : Component
        {
            // Transform.Find returns null when no child has that name, so a renamed child fails
            // here with a NullReferenceException rather than an assertion message.
            return owner.transform.Find(field).GetComponent<T>();
        }

        /// <summary>The name the Firebase stand-in records for an event type: its code and value name.</summary>
        private static string Code(AnalyticsEventType type)
        {
            // First throws if the game data lists no event of that type; an event named "x" is
            // looked up as "x_value".
            return Player.GameData.AnalyticsEvents().Events.First(e => e.Type == type).EventName + "_value";
        }

        private static List<FirebaseAnalytics.LoggedEvent> LoggedSince(int count, AnalyticsEventType type)
        {
            // Skip drops the entries logged before the caller's snapshot, so passing the current
            // count gives an empty list until new events of that type arrive.
            return FirebaseAnalytics.Events.Skip(count).Where(e => e.Name == Code(type)).ToList();
        }

        private static AudioSource MenuMusic()
        {
            // Single throws when no playing source, or more than one, has the menu music clip, so
            // each call also asserts that exactly one menu track is playing.
            return Bean<SoundManager>().GetComponentsInChildren<AudioSource>().Single(s => s.isPlaying && s.clip.name == SoundType.MenuMusic);
        }

        /// <summary>The names on the IAP screen's listed items.</summary>
        private static List<string> ListedIAPs()
        {
            // Names come from each item's nameText child, in the hierarchy order
            // GetComponentsInChildren returns, which is the order BuyListed indexes.
            return Child<RectTransform>(Bean<IAPView>(), "contentPlace").GetComponentsInChildren<IAPViewItem>()
                .Select(item => Child<Text>(item, "nameText").text).ToList();
        }

        /// <summary>Clicks an IAP item, then YES on the confirmation.</summary>
        private static void BuyListed(int index)
        {
            // The index counts in the same order as ListedIAPs, so BuyListed(0) acts on the first
            // name that list returns.
            var items = Child<RectTransform>(Bean<IAPView>(), "contentPlace").GetComponentsInChildren<IAPViewItem>();
            items[index].GetItemButton().onClick.Invoke();
            // The confirmation is answered in the same frame; callers yield a frame before
            // checking the wallet.
            Bean<YesNoView>().FirstButtonClick();
        }

        [UnityTest]
        public IEnumerator Next_station_shows_the_following_station_wraps_around_and_plays_its_track_at_radio_volume()
        {
            yield return StartGame();
            var radio = Bean<IRadioManager>();
            var icon = new GameObject("Icon").AddComponent<Image>();
            var label = new GameObject("Name").AddComponent<Text>();
            // Set before the radio starts, so the check after SetActiveRadio shows that the source
            // takes the stored radio volume.
            Bean<ISoundManager>().SetRadioVolume(0.3f);

            // From the initial state, one step forward shows Rock and a second shows Jazz; the
            // third step further down reaches the "Turn off" entry.
            radio.SwitchStation(true);
            radio.FillContentForRadioView(ref icon, ref label);
            Assert.AreEqual("Radio/Rock", label.text);
            radio.SwitchStation(true);
            radio.FillContentForRadioView(ref icon, ref label);
            Assert.AreEqual("Radio/Jazz", icon.sprite.name);

            // Activated while Jazz is chosen, so the first clip is expected to be Jazz1 at volume
            // 0.3, within a float tolerance of 1e-5.
            radio.SetActiveRadio(true);
            var source = Bean<RadioManager>().GetComponent<AudioSource>();
            Assert.IsTrue(source.isPlaying);
            Assert.AreEqual("Jazz1", source.clip.name);
            Assert.AreEqual(0.3f, source.volume, 1e-5f);

            // Stepping past Jazz shows "Turn off" and stops the source that was playing.
            radio.SwitchStation(true);
            radio.FillContentForRadioView(ref icon, ref label);
            Assert.AreEqual("Turn off", label.text);
            Assert.IsFalse(source.isPlaying);
        }

        [UnityTest]
        public IEnumerator The_no_ads_offer_opens_credits_at_start_until_ads_are_switched_off_for_seven_days()
        {
            yield return StartGame();
            // The key is saved and the game restarted, so the offer is checked on a start that
            // sees the privacy policy as accepted.
            Bean<IPreferenceManager>().SaveValue("PrivacyPolicyAcceptedKey", true);
            yield return Restart();
            var yesNo = Bean<YesNoView>();
            Assert.IsTrue(yesNo.gameObject.activeSelf);
            Assert.AreEqual(Bean<ILocalizationManager>().Translate("No Ads push"), Child<Text>(yesNo, "messageText").text);
            // YES on the offer opens the IAP screen on a tab that lists only the money pack.
            yesNo.FirstButtonClick();
            Assert.IsTrue(Bean<IAPView>().gameObject.activeSelf);
            CollectionAssert.AreEqual(new[] { "Money pack" }, ListedIAPs());

            // Snapshot before opening the shop: the click must log no full-screen ad start.
            int logged = FirebaseAnalytics.Events.Count;
            Bean<MainUIView>().ShopButtonClick();
            CollectionAssert.IsEmpty(LoggedSince(logged, AnalyticsEventType.AdsFSStart));

            // After MakeAdsFree the next start shows no offer.
            Bean<IAdsManager>().MakeAdsFree();
            yield return Restart();
            Assert.IsFalse(Bean<YesNoView>().gameObject.activeSelf);

            // A switch-off time eight days back lies beyond the seven-day window, so the offer is
            // expected again on the next start.
            Bean<IPreferenceManager>().SaveValue("FullScreenAdsSwitchOffTime", DateTime.Now.AddDays(-8));
            yield return Restart();
            Assert.IsTrue(Bean<YesNoView>().gameObject.activeSelf);
        }

        [UnityTest]
        public IEnumerator The_first_start_reports_session_and_day_zero_retention_a_second_start_the_session_only()
        {
            // The snapshot and the millisecond Unix time are both taken before the first start;
            // the top_open_time user property must be at or after startedAt.
            int logged = FirebaseAnalytics.Events.Count;
            long startedAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            yield return StartGame();
            Assert.AreEqual(1, LoggedSince(logged, AnalyticsEventType.SessionStart).Count);
            Assert.AreEqual(1, LoggedSince(logged, AnalyticsEventType.RetentionDay0).Count);
            Assert.That(long.Parse(FirebaseAnalytics.UserProperties["top_open_time"]), Is.GreaterThanOrEqualTo(startedAt));

            // A second start logs one more session start but no day-zero retention.
            logged = FirebaseAnalytics.Events.Count;
            yield return Restart();
            Assert.AreEqual(1, LoggedSince(logged, AnalyticsEventType.SessionStart).Count);
            CollectionAssert.IsEmpty(LoggedSince(logged, AnalyticsEventType.RetentionDay0));
        }

        [UnityTest]
        public IEnumerator Play_time_reports_status_and_milestones_in_the_mission_and_keeps_the_total_across_starts()
        {
            yield return StartGame();
            int logged = FirebaseAnalytics.Events.Count;
            // Continuing starts play, and the first status report is expected at once with a time
            // parameter of 0.
            Bean<MainUIView>().ContinueGameButtonClick();
            yield return Until(() => LoggedSince(logged, AnalyticsEventType.GamePlayStatus).Count > 0);
            Assert.AreEqual(0L, Parameter(LoggedSince(logged, AnalyticsEventType.GamePlayStatus)[0], "time"));

            // At a time scale of 100, one minute of game time passes in about 0.6 real seconds; by
            // the time the one-minute milestone is logged, the 20-second one has been logged
            // exactly once.
            Time.timeScale = 100f;
            yield return Until(() => LoggedSince(logged, AnalyticsEventType.TimeInGame1m).Count > 0);
            Assert.AreEqual(1, LoggedSince(logged, AnalyticsEventType.TimeInGame20s).Count);

            // The player stops, and the next start is a new run.
            var run = GlobalContext.Instance;
            // EndApplication ends the run, so the following StartGame must build a new
            // GlobalContext, which AreNotSame checks.
            EngineStandIn.EndApplication();
            yield return StartGame();
            Assert.AreNotSame(run, GlobalContext.Instance);
            // At least 60 seconds of play must have been saved under TotalPlayTime; in the new run
            // the 20-second milestone is logged again, and no one-minute milestone is logged
            // before it.
            Assert.That(Bean<IPreferenceManager>().LoadValue("TotalPlayTime", 0), Is.GreaterThanOrEqualTo(60));
            logged = FirebaseAnalytics.Events.Count;
            Bean<MainUIView>().ContinueGameButtonClick();
            yield return Until(() => LoggedSince(logged, AnalyticsEventType.GamePlayStatus).Count > 0);
            Time.timeScale = 100f;
            yield return Until(() => LoggedSince(logged, AnalyticsEventType.TimeInGame20s).Count > 0);
            CollectionAssert.IsEmpty(LoggedSince(logged, AnalyticsEventType.TimeInGame1m));
        }

        [UnityTest]
        public IEnumerator Credits_are_granted_only_for_a_paid_purchase_and_a_bought_offer_leaves_the_packages()
        {
            yield return StartGame();
            var storage = Bean<IStorageManager>();
            int money = storage.Money;
            Bean<MenuToolbarView>().AddMoneyButtonClick();
            // The declined payment logs an error; without this expectation the Unity test runner
            // fails the test on that log entry.
            LogAssert.Expect(LogType.Error, "PaymentDeclined");
            // No purchase is allowed yet, so the store declines: money is unchanged and IsAdsFree
            // stays false.
            BuyListed(0);
            yield return null;
            Assert.AreEqual(money, storage.Money);
            Assert.IsFalse(Bean<IPreferenceManager>().LoadValue("IsAdsFree", false));

            // With one Credits purchase allowed, money grows by 1000 and the purchase also sets
            // IsAdsFree.
            StandInStore.AllowNextPurchase("Credits");
            BuyListed(0);
            yield return null;
            Assert.AreEqual(money + 1000, storage.Money);
            Assert.IsTrue(Bean<IPreferenceManager>().LoadValue("IsAdsFree", false));

            // The Packages tab lists the starter pack; once it is bought and the screen reopened,
            // the tab lists nothing.
            Bean<IAPView>().Open(IAPViewTab.Packages);
            CollectionAssert.AreEqual(new[] { "Starter pack" }, ListedIAPs());
            StandInStore.AllowNextPurchase("StarterPack");
            BuyListed(0);
            yield return null;
            Bean<IAPView>().Close();
            Bean<IAPView>().Open(IAPViewTab.Packages);
            CollectionAssert.IsEmpty(ListedIAPs());

            // The restart after a paid purchase logs the paying-user event exactly once.
            int logged = FirebaseAnalytics.Events.Count;
            yield return Restart();
            Assert.AreEqual(1, LoggedSince(logged, AnalyticsEventType.PayingUser).Count);
        }

        [UnityTest]
        public IEnumerator Add_gems_opens_the_gems_tab_and_the_unready_ad_item_grants_nothing()
        {
            yield return StartGame();
            var toolbar = Bean<MenuToolbarView>();
            // Add gems opens the IAP screen on the gems tab: only the gem pack is listed, the gems
            // image shows the opened sprite and the money image the closed one.
            toolbar.AddGemsButtonClick();
            yield return null;
            CollectionAssert.AreEqual(new[] { "Gem pack" }, ListedIAPs());
            Assert.AreEqual("openedIAPViewSprite", Child<Image>(toolbar, "gemsIAPImage").sprite.name);
            Assert.AreEqual("closedIAPViewSprite", Child<Image>(toolbar, "moneyIAPImage").sprite.name);

            var view = Bean<IAPView>();
            // No reward ad is ready, so the button is not interactable; invoking onClick directly
            // bypasses that, and the test expects gems unchanged two frames after confirming.
            Assert.IsFalse(view.transform.Find("AdsItem/AdsButton").GetComponent<Button>().interactable);
            int gems = Bean<IStorageManager>().Gems;
            view.transform.Find("AdsItem/AdsButton").GetComponent<Button>().onClick.Invoke();
            Bean<YesNoView>().FirstButtonClick();
            yield return Frames(2);
            Assert.AreEqual(gems, Bean<IStorageManager>().Gems);
        }

        [UnityTest]
        public IEnumerator The_iap_screen_reopened_on_its_last_tab_marks_that_toolbar_button_again()
        {
            yield return StartGame();
            var toolbar = Bean<MenuToolbarView>();
            toolbar.AddGemsButtonClick();
            // Going to the menu closes the screen and resets the gems sprite; opening the money
            // tab afterwards moves the opened sprite from gems to money.
            toolbar.GoToMenuButtonClick();
            Assert.AreEqual("closedIAPViewSprite", Child<Image>(toolbar, "gemsIAPImage").sprite.name);

            toolbar.AddGemsButtonClick();
            Assert.AreEqual("openedIAPViewSprite", Child<Image>(toolbar, "gemsIAPImage").sprite.name);
            toolbar.AddMoneyButtonClick();
            Assert.AreEqual("closedIAPViewSprite", Child<Image>(toolbar, "gemsIAPImage").sprite.name);
            Assert.AreEqual("openedIAPViewSprite", Child<Image>(toolbar, "moneyIAPImage").sprite.name);
        }

        [UnityTest]
        public IEnumerator A_failed_download_is_reported_once_then_retried_and_a_bundle_on_disk_counts_until_cleared()
        {
            yield return StartGame();
            // Deleting the bundles on disk first makes the first status query return false for
            // Test.
            NetworkResourcesManager.ClearDownloadedBundles();
            var resources = Bean<INetworkResourcesManager>();
            Assert.IsFalse(resources.GetContentBundleDownloadedStatus("Test"));
            // Two frames later the failed download surfaces once as a DownloadErrorException; the
            // next query returns false again, and two frames after that the failure is reported
            // again.
            yield return Frames(2);
            Assert.Throws<DownloadErrorException>(() => resources.GetContentBundleDownloadedStatus("Test"));
            Assert.IsFalse(resources.GetContentBundleDownloadedStatus("Test"));
            yield return Frames(2);
            Assert.Throws<DownloadErrorException>(() => resources.GetContentBundleDownloadedStatus("Test"));

            // A file under Bundles/Test in the persistent data path counts as downloaded even with
            // one byte; clearing removes it.
            File.WriteAllBytes(Application.persistentDataPath + "/Bundles/Test", new byte[] { 1 });
            Assert.IsTrue(resources.GetContentBundleDownloadedStatus("Test"));
            NetworkResourcesManager.ClearDownloadedBundles();
            // The false argument queries the status without starting a download.
            Assert.IsFalse(resources.GetContentBundleDownloadedStatus("Test", false));
        }

        [TearDown]
        public void WithdrawAllowedPurchases()
        {
            // TearDown runs after each test, failed ones included, so no purchase allowance
            // carries into the next test.
            StandInStore.ClearAllowedPurchases();
        }

        private static object Parameter(FirebaseAnalytics.LoggedEvent logged, string name)
        {
            // First throws if the event carries no parameter of that name.
            return logged.Parameters.First(p => p.Name == name).Value;
        }

        [UnityTest]
        public IEnumerator Switched_off_sound_mutes_the_music_and_plays_no_click_and_a_pause_holds_clicks_but_not_music()
        {
            yield return StartGame();
            var sound = Bean<ISoundManager>();
            // The toolbar click plays ButtonClick, whose source must take the effect volume of
            // 0.5.
            sound.SetEffectVolume(0.5f);
            Bean<MenuToolbarView>().transform.Find("GoToMenuButtonClick").GetComponent<Button>().onClick.Invoke();
            var click = Bean<SoundManager>().GetComponentsInChildren<AudioSource>().Single(s => s.isPlaying && s.clip.name == SoundType.ButtonClick);
            Assert.AreEqual(0.5f, click.volume, 1e-5f);

            // Pause stops the click but not the menu music; unpausing plays the click again.
            sound.SetPause(true);
            Assert.IsFalse(click.isPlaying);
            Assert.IsTrue(MenuMusic().isPlaying);
            sound.SetPause(false);
            Assert.IsTrue(click.isPlaying);

            // With sounds off, the music volume drops to 0 and Play is expected to return 0 for a
            // click; switching sounds back on restores music volume 1.
            sound.SetEnableSoundsStatus(false);
            Assert.AreEqual(0f, MenuMusic().volume);
            Assert.AreEqual(0, sound.Play(SoundType.ButtonClick));
            sound.SetEnableSoundsStatus(true);
            Assert.AreEqual(1f, MenuMusic().volume);
        }

        [UnityTest]
        public IEnumerator The_radio_steps_back_past_the_first_station_moves_on_after_a_track_and_follows_the_sound_switch()
        {
            yield return StartGame();
            var radio = Bean<IRadioManager>();
            var icon = new GameObject("Icon").AddComponent<Image>();
            var label = new GameObject("Name").AddComponent<Text>();
            // From the initial state, one step back shows Jazz, and a second step back reaches
            // Rock.
            radio.SwitchStation(false);
            radio.FillContentForRadioView(ref icon, ref label);
            Assert.AreEqual("Radio/Jazz", label.text);
            radio.SwitchStation(false);

            radio.SetActiveRadio(true);
            var source = Bean<RadioManager>().GetComponent<AudioSource>();
            var first = source.clip;
            StringAssert.StartsWith("Rock", first.name);
            // After 61 real seconds, unaffected by time scale, the source is expected to be
            // playing a different clip than the first one.
            yield return new WaitForSecondsRealtime(61f);
            Assert.IsTrue(source.isPlaying);
            Assert.AreNotEqual(first, source.clip);

            // Sounds off reaches the radio within a frame, setting its volume to 0; deactivating
            // the radio then stops it.
            Bean<ISoundManager>().SetEnableSoundsStatus(false);
            yield return null;
            Assert.AreEqual(0f, source.volume);
            radio.SetActiveRadio(false);
            Assert.IsFalse(source.isPlaying);
        }

        [UnityTest]
        public IEnumerator Retention_sends_day_one_and_a_return_once_and_an_unlisted_day_only_the_return()
        {
            yield return StartGame();
            // With the first open one day back, the next start logs day-one retention and a user
            // return once each.
            Bean<IPreferenceManager>().SaveValue("FirstOpenDateTime", DateTime.Now.AddDays(-1));
            int logged = FirebaseAnalytics.Events.Count;
            yield return Restart();
            Assert.AreEqual(1, LoggedSince(logged, AnalyticsEventType.RetentionDay1).Count);
            Assert.AreEqual(1, LoggedSince(logged, AnalyticsEventType.RetentionUserReturn).Count);

            logged = FirebaseAnalytics.Events.Count;
            // A further start with the same first-open date logs no return.
            yield return Restart();
            CollectionAssert.IsEmpty(LoggedSince(logged, AnalyticsEventType.RetentionUserReturn));

            // Three days back logs a return but no day-one retention, so only the listed retention
            // days get their own event.
            Bean<IPreferenceManager>().SaveValue("FirstOpenDateTime", DateTime.Now.AddDays(-3));
            logged = FirebaseAnalytics.Events.Count;
            yield return Restart();
            Assert.AreEqual(1, LoggedSince(logged, AnalyticsEventType.RetentionUserReturn).Count);
            CollectionAssert.IsEmpty(LoggedSince(logged, AnalyticsEventType.RetentionDay1));
        }

        [UnityTest]
        public IEnumerator The_status_report_repeats_each_period_with_the_grown_total_and_saves_it()
        {
            yield return StartGame();
            int logged = FirebaseAnalytics.Events.Count;
            Bean<MainUIView>().ContinueGameButtonClick();
            // The first report carries time 0; at time scale 100 the second is expected with a
            // total of 179 to 182 seconds, the range allowing for frame steps, and the same total
            // is saved under TotalPlayTime.
            yield return Until(() => LoggedSince(logged, AnalyticsEventType.GamePlayStatus).Count > 0);
            Time.timeScale = 100f;
            yield return Until(() => LoggedSince(logged, AnalyticsEventType.GamePlayStatus).Count > 1);
            Assert.That(Parameter(LoggedSince(logged, AnalyticsEventType.GamePlayStatus)[1], "time"), Is.InRange(179L, 182L));
            Assert.That(Bean<IPreferenceManager>().LoadValue("TotalPlayTime", 0), Is.InRange(179, 182));
        }

        [UnityTest]
        public IEnumerator A_bought_one_time_offer_is_refused_a_second_time_while_a_consumable_can_be_bought_again()
        {
            yield return StartGame();
            var iap = Bean<IIAPManager>();
            var storage = Bean<IStorageManager>();
            // Each purchase is allowed right before Buy and given a frame for its callback; the
            // second StarterPack is expected to fail despite being allowed, giving true, false,
            // true, true.
            int gems = storage.Gems, money = storage.Money;
            var results = new List<bool>();
            foreach (var id in new[] { "StarterPack", "StarterPack", "Credits", "Credits" })
            {
                StandInStore.AllowNextPurchase(id);
                iap.Buy(id, result => results.Add(result.Success));
                yield return null;
            }
            CollectionAssert.AreEqual(new[] { true, false, true, true }, results);
            // Gems grow by 100 from the one starter pack, and money by 2000 from two Credits
            // purchases at 1000 each.
            Assert.AreEqual(gems + 100, storage.Gems);
            Assert.AreEqual(money + 2000, storage.Money);
        }

        [UnityTest]
        public IEnumerator Downloads_start_only_when_asked_an_unknown_bundle_throws_and_a_scene_bundle_counts_its_parts()
        {
            yield return StartGame();
            NetworkResourcesManager.ClearDownloadedBundles();
            var resources = Bean<INetworkResourcesManager>();
            // Assert.Throws requires the exact type, so only a plain Exception for an unknown
            // bundle passes.
            Assert.Throws<Exception>(() => resources.GetContentBundleDownloadedStatus("Nowhere"));
            // With false no download starts, so two frames later the status is still false and no
            // DownloadErrorException is thrown.
            Assert.IsFalse(resources.GetContentBundleDownloadedStatus("Test", false));
            yield return Frames(2);
            Assert.IsFalse(resources.GetContentBundleDownloadedStatus("Test", false));

            // With only the Test bundle on disk, the scene bundle is expected to report not
            // downloaded and a progress of 0.5.
            File.WriteAllBytes(Application.persistentDataPath + "/Bundles/Test", new byte[] { 1 });
            Assert.IsFalse(resources.GetSceneBundleDownloadedStatus("TestSceneBundle", out float progress, false));
            Assert.AreEqual(0.5f, progress);
        }
    }
}
